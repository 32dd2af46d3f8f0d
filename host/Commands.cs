/*
 * Runs one typed line at a time: it splits the line into words, lowercases the first word and
 * dispatches on it. Commands that change UI or input run at least one Engine frame afterwards, so
 * the game reacts before the next line. Any name the switch does not handle is passed on to
 * OnlineCommands. Exceptions end up as lines starting with "!" and never escape Run, so a script
 * keeps going after a bad line. UI lookups go through Find and OnScreen, and Show and Inspect
 * format their values through Value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the start. Input commands (click, type, key ...) act, then run one frame,
/// as Unity handles input within a frame.
/// </summary>
public static class Commands
{
    const string Help = @"Commands:
  frames [N]                run N frames (default 1) of 1/60 s
  wait S                    run frames for S seconds
  show                      the scene, time and the active UI (texts, buttons, toggles, sliders, inputs, IMGUI)
  inspect NAME              an object's components and their public values (a mixer group with its mixer's parameters)
  block X Y Z               a map cell: block id, energy, direction and light
  click NAME                click a button (NAME#2: the second one of that name)
  press NAME | release NAME press or release a touch button (fire, jump, reload ...)
  type NAME TEXT            type into an input field and end the edit
  toggle NAME on|off        set a toggle
  slide NAME VALUE          set a slider
  key NAME down|up|tap      press or release a key (Unity key names: w, space, escape, mouse 0 ...)
  axis NAME VALUE           set an input axis (Horizontal, Vertical) from -1 to 1
  mouse X Y | mouse down|up move the mouse (pixels, from the bottom left) or press button 0
  touch ID PHASE X Y        set a touch (phases Began, Moved, Stationary, Ended); 'touch none' clears
  touchscreen on|off        whether the device has a touch screen (read when a scene wakes)
  ads on|off|incomplete     the ads stand-in: ads available, no ads, reward videos left incomplete
  pause | resume            pause or resume the application
  quit                      quit the application";

    public static void Run(string line)
    {
        // Only spaces separate words; a tab stays inside a word. Empty lines and lines whose first
        // word starts with "#" are ignored.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        try
        {
            // Only the command word is lowercased. The whole trimmed line is also passed on, so
            // Rest can recover names and text that contain spaces.
            Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), line.Trim());
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine("! '" + words[0] + "' needs more arguments; type 'help'");
        }
        catch (Exception e)
        {
            Console.WriteLine("! " + e.Message);
        }
    }

    static void Execute(string command, string[] args, string line)
    {
        switch (command)
        {
            case "help":
                Console.WriteLine(Help);
                Console.WriteLine(OnlineCommands.Help);
                break;
            case "frames":
                Engine.Run(args.Length > 0 ? int.Parse(args[0]) : 1);
                break;
            case "wait":
                Engine.RunSeconds(Float(args[0]));
                break;
            case "show":
                Show();
                break;
            case "inspect":
                Inspect(Rest(line, 1));
                break;
            case "block":
                Block(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]));
                break;
            case "click":
                // A locked button is refused; otherwise its onClick listeners are invoked
                // directly, without any pointer event.
                Button button = Find<Button>(Rest(line, 1));
                if (!button.interactable)
                {
                    throw new InvalidOperationException(button.name + " is not interactable");
                }
                button.onClick.Invoke();
                Engine.Step();
                break;
            case "press":
            case "release":
                HostInput.Touch(Find<Button>(Rest(line, 1)), command == "press");
                Engine.Step();
                break;
            case "type":
                // The field name is the second word and cannot hold spaces. The text is everything
                // after it with inner spaces kept: "type Name hello world" types "hello world".
                InputField field = Find<InputField>(args[0]);
                field.text = Rest(line, 2);
                field.onEndEdit.Invoke(field.text);
                Engine.Step();
                break;
            case "toggle":
                Find<Toggle>(args[0]).isOn = OnOff(args[1]);
                Engine.Step();
                break;
            case "slide":
                Find<Slider>(args[0]).value = Float(args[1]);
                Engine.Step();
                break;
            case "key":
                // The state is the last word and the key name is every word before it, so "key
                // mouse 0 down" sets key "mouse 0".
                string state = args[args.Length - 1];
                string key = string.Join(" ", args.Take(args.Length - 1).ToArray());
                if (key.Length == 0 || (state != "tap" && state != "down" && state != "up"))
                {
                    throw new ArgumentException("usage: key NAME down|up|tap");
                }
                // A tap holds the key for one frame, releases it, and then runs the shared step
                // below, so it spans two frames.
                if (state == "tap")
                {
                    Input.SetKey(key, true);
                    Engine.Step();
                    Input.SetKey(key, false);
                }
                else
                {
                    Input.SetKey(key, state == "down");
                }
                Engine.Step();
                break;
            case "axis":
                Input.SetAxis(args[0], Float(args[1]));
                Engine.Step();
                break;
            case "mouse":
                if (args[0] == "down" || args[0] == "up")
                {
                    Input.SetMouseButton(0, args[0] == "down");
                }
                else
                {
                    Input.mousePosition = new Vector3(Float(args[0]), Float(args[1]), 0f);
                }
                Engine.Step();
                break;
            case "touch":
                // The whole touch array is replaced by a single touch, so an earlier finger is
                // dropped. The phase name is matched ignoring case.
                Input.touches = args[0] == "none" ? new Touch[0] : new[] { new Touch { fingerId = int.Parse(args[0]), phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), args[1], true), position = new Vector2(Float(args[2]), Float(args[3])) } };
                Engine.Step();
                break;
            case "touchscreen":
                // Unlike the other input commands, no frame runs here.
                Input.touchSupported = OnOff(args[0]);
                break;
            case "ads":
                // OnOff is called only to reject a bad word and its result is not used. "on"
                // leaves both flags false.
                if (args[0] != "incomplete")
                {
                    OnOff(args[0]);
                }
                Heyzap.HeyzapStandIn.noAds = args[0] == "off";
                Heyzap.HeyzapStandIn.incompleteRewardedVideo = args[0] == "incomplete";
                break;
            case "pause":
            case "resume":
                // Every object gets OnApplicationPause with true for pause and false for resume.
                Engine.SendToAll("OnApplicationPause", command == "pause");
                Engine.Step();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                if (!OnlineCommands.Execute(command, args, line))
                {
                    Console.WriteLine("Unknown command '" + command + "'; type 'help'.");
                }
                break;
        }
    }

    /// <summary>
    /// Only lowercase "on" and "off" are accepted.
    /// </summary>
    internal static bool OnOff(string word)
    {
        if (word != "on" && word != "off")
        {
            throw new ArgumentException("say on or off");
        }
        return word == "on";
    }

    internal static float Float(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Words are dropped from the front one space at a time. Rest("type Name  hi there", 2) first
    /// gives "Name  hi there", then "hi there", because TrimStart removes the extra space. If there
    /// are fewer words than skipWords, the result is empty.
    /// </summary>
    internal static string Rest(string line, int skipWords)
    {
        string rest = line;
        for (int i = 0; i < skipWords; i++)
        {
            int space = rest.IndexOf(' ');
            rest = space < 0 ? string.Empty : rest.Substring(space + 1).TrimStart();
        }
        return rest;
    }

    /// <summary>The component T on the active object of that name (case-insensitive); NAME#2 is the second of that name.</summary>
    public static T Find<T>(string name) where T : Component
    {
        // The part before "#" is matched ignoring case; "Play#2" gives index 1. FindObjectsOfType
        // returns only active objects, and "second" means second in the order it returns. A count
        // larger than the number of matches throws.
        string[] parts = name.Split('#');
        T[] found = UnityEngine.Object.FindObjectsOfType<T>().Where(c => OnScreen(c) && string.Equals(c.name, parts[0], StringComparison.OrdinalIgnoreCase)).ToArray();
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        if (index >= found.Length)
        {
            throw new ArgumentException("no active " + typeof(T).Name + " named '" + name + "'");
        }
        return found[index];
    }

    /// <summary>False under a disabled Canvas, which draws nothing and takes no clicks.</summary>
    static bool OnScreen(Component c)
    {
        // The walk starts at the object itself and goes up through every ancestor. A disabled
        // Canvas anywhere above hides the object, even if a nearer Canvas is enabled.
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return true;
    }

    static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + "  time: " + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture) + " s  frame: " + Time.frameCount);
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>().Where(OnScreen))
        {
            if (c is Button)
            {
                // A button's label is the first Text beneath it. It is marked as a reward video
                // when a WeaponStartManager above it is locked.
                Text label = c.GetComponentInChildren<Text>();
                WeaponStartManager tile = c.GetComponentInParent<WeaponStartManager>();
                Console.WriteLine("  [button] " + c.name + (label != null ? " \"" + label.text.Replace("\n", " ") + "\"" : "") + (((Button)c).interactable ? "" : " (locked)") + (tile != null && tile.locked ? " (reward video)" : ""));
            }
            else if (c is Text && c.GetComponentInParent<Button>() == null)
            {
                Console.WriteLine("  [text] " + c.transform.parent.name + "/" + c.name + ": " + ((Text)c).text.Replace("\n", " "));
            }
            else if (c is Toggle)
            {
                Console.WriteLine("  [toggle] " + c.name + " " + (((Toggle)c).isOn ? "on" : "off"));
            }
            else if (c is Slider)
            {
                Slider s = (Slider)c;
                Console.WriteLine("  [slider] " + c.name + " " + Value(s.value) + " (" + Value(s.minValue) + ".." + Value(s.maxValue) + ")");
            }
            else if (c is InputField)
            {
                Console.WriteLine("  [input] " + c.name + " \"" + ((InputField)c).text + "\"");
            }
        }
        // IMGUI draws are not components, so they come from the log that Engine.guiDraws keeps.
        foreach (string draw in Engine.guiDraws)
        {
            Console.WriteLine("  [gui] " + draw);
        }
    }

    static void Inspect(string name)
    {
        // GameObject.Find returns only active objects, so FindAny is used to reach inactive
        // children too. It searches the hierarchies of active transforms, so a hierarchy with an
        // inactive root is not reached.
        GameObject go = GameObject.Find(name) ?? FindAny(name);
        if (go == null)
        {
            throw new ArgumentException("no object named '" + name + "'");
        }
        Console.WriteLine(go.name + (go.activeInHierarchy ? "" : " (inactive)") + " tag " + go.tag + " layer " + go.layer + " at " + go.transform.position + " rotation " + go.transform.eulerAngles + (go.transform.parent != null ? " parent " + go.transform.parent.name : ""));
        foreach (Component c in go.GetComponents<Component>())
        {
            Console.WriteLine("  " + c.GetType().Name);
            // The header line already gives the transform's place.
            for (Type t = c.GetType(); !(c is Transform) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MemberInfo m in t.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    FieldInfo f = m as FieldInfo;
                    PropertyInfo p = m as PropertyInfo;
                    // Only fields and readable, non-indexed properties are kept, and obsolete
                    // members are skipped.
                    if ((f == null && (p == null || !p.CanRead || p.GetIndexParameters().Length > 0)) || m.IsDefined(typeof(ObsoleteAttribute), true))
                    {
                        continue;
                    }
                    object value;
                    // A getter that throws loses only its own line, not the rest of the listing.
                    try
                    {
                        value = f != null ? f.GetValue(c) : p.GetValue(c, null);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    Console.WriteLine("    " + m.Name + " = " + Value(value));
                }
            }
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            Console.WriteLine("  child " + child.name + (child.gameObject.activeSelf ? "" : " (inactive)"));
        }
    }

    static GameObject FindAny(string name)
    {
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            Transform root = t.root;
            foreach (Transform c in root.GetComponentsInChildren<Transform>(true))
            {
                if (c.name == name)
                {
                    return c.gameObject;
                }
            }
        }
        return null;
    }

    internal static string Value(object value)
    {
        // The UnityEngine.Object comparison also catches destroyed objects, which are not C# null
        // but compare equal to null.
        if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
        {
            return "null";
        }
        if (value is AudioMixerGroup)
        {
            return "'" + ((AudioMixerGroup)value).name + "' of " + ((AudioMixerGroup)value).audioMixer;
        }
        if (value is UnityEngine.Object)
        {
            return "'" + ((UnityEngine.Object)value).name + "'";
        }
        if (value is string)
        {
            return "\"" + value + "\"";
        }
        if (value is float)
        {
            // Floats show up to three decimals: 0.12345 gives "0.123" and 2 gives "2".
            return ((float)value).ToString("0.###", CultureInfo.InvariantCulture);
        }
        if (value is IEnumerable && !(value is string))
        {
            // Only the first 12 items are shown, each formatted through Value again, so nested
            // collections and objects print the same way.
            List<string> items = ((IEnumerable)value).Cast<object>().Take(12).Select(Value).ToList();
            return "[" + string.Join(", ", items.ToArray()) + "]";
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    static void Block(int x, int y, int z)
    {
        // There is no map outside the game scene, so this command needs a loaded map.
        if (Map.instance == null)
        {
            throw new InvalidOperationException("no map is loaded");
        }
        Vector3i pos = new Vector3i(x, y, z);
        DataBlock block = Map.instance.GetBlock(pos);
        Console.WriteLine("block (" + x + ", " + y + ", " + z + "): id " + block.blockID + " " + block + " energy " + block.energy + "/" + block.maxEnergy + " direction " + block.direction + " light " + LightComputerUtils.ComputeLight(pos, SunLightmap.instance, Map.instance));
    }
}
