/*
 * Runs a set of helpers once and prints what each returns. Input comes from the arguments, or else
 * from one line of standard input. It is split into numbers, which become a rect plus a grid size,
 * and into words, which become the text to compress. Engine.guiDraws is a shared log of drawing
 * calls: the Panel's frame fills it, and it is cleared before the gizmo pass, so each printout
 * shows only its own draws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ExitGames.Client.GUI;
using SevenZip.Compression.LZMA;
using UnityEngine;

/// <summary>
/// Calls the helpers that no script calls and prints what they give. Input, from the arguments or
/// else one line of standard input: up to six numbers (x y width height columns rows) and words,
/// the text to compress.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 0 && Console.IsInputRedirected)
        {
            // Standard input is read only when there are no arguments and input is redirected. A
            // null from ReadLine at end of input becomes an empty line, so every default applies.
            args = (Console.In.ReadLine() ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }
        List<float> numbers = new List<float>();
        List<string> words = new List<string>();
        foreach (string arg in args)
        {
            float value;
            // The invariant culture makes "1.5" parse the same on every machine. Anything that is
            // not a float, such as "stone", counts as a word.
            if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                numbers.Add(value);
            }
            else
            {
                words.Add(arg);
            }
        }
        float[] defaults = { 10f, 20f, 120f, 60f, 3f, 2f };
        // Filling starts at the first missing index, so the input "5 5" keeps x = 5, y = 5 and
        // takes 120, 60, 3 and 2. Numbers past the sixth are kept but never read.
        for (int i = numbers.Count; i < defaults.Length; i++)
        {
            numbers.Add(defaults[i]);
        }
        // Tabs and repeated spaces in the input come out as single spaces, because the split
        // dropped the empty entries.
        string text = words.Count > 0 ? string.Join(" ", words.ToArray()) : "stone steam space stone steam space";
        // Mathf.Abs makes a negative width or height positive; x and y stay as given.
        Rect rect = new Rect(numbers[0], numbers[1], Mathf.Abs(numbers[2]), Mathf.Abs(numbers[3]));

        byte[] bytes = Encoding.UTF8.GetBytes(text);
        byte[] packed = SevenZipHelper.Compress(bytes);
        string back = Encoding.UTF8.GetString(SevenZipHelper.Decompress(packed));
        Console.WriteLine("LZMA: \"" + text + "\" " + bytes.Length + " bytes -> " + packed.Length + " compressed -> \"" + back + "\"");

        Engine.Reset();
        Panel panel = new GameObject("Panel").AddComponent<Panel>();
        panel.area = rect;
        // Mouse button 0 goes down in the next frame: OnGUI gets a Repaint and a MouseDown pass.
        Input.SetMouseButton(0, true);
        Engine.Step();
        Console.WriteLine("IMGUI scopes and FillRect, drawn in the Repaint pass:");
        Print(Engine.guiDraws);
        Console.WriteLine("EventExtensions per pass:");
        Print(panel.events);
        Console.WriteLine("GUIUtils.GetStateObject: " + panel.state);

        // The cast truncates, so 2.7 columns becomes 2, and Max turns zero or a negative count
        // into 1.
        int columns = Mathf.Max(1, (int)numbers[4]), rows = Mathf.Max(1, (int)numbers[5]);
        Console.WriteLine("GUIUtils.Separate " + rect + " into " + columns + " x " + rows + ":");
        foreach (Rect cell in GUIUtils.Separate(rect, columns, rows))
        {
            Console.WriteLine("  " + cell);
        }

        // With the default rect (10, 20, 120, 60), min is (10, 20, 0) and max is (130, 80, 1); z
        // runs from 0 to 1 so the box has depth.
        Vector3 min = new Vector3(rect.xMin, rect.yMin, 0f), max = new Vector3(rect.xMax, rect.yMax, 1f);
        Box box = Box.MinMax(min, max);
        Box moved = Box.CenterSize(box.center, box.size);
        moved.Add(Vector3.one);
        Console.WriteLine("Box.MinMax(" + min + ", " + max + "): center " + box.center + " size " + box.size);
        Console.WriteLine("Box.CenterSize(" + box.center + ", " + box.size + ") then Add(1, 1, 1): min " + moved.min + " max " + moved.max);

        Matrix4x4 matrix = MatrixUtils.Create(rect.x, rect.y, 2f, 0.5f);
        Console.WriteLine("MatrixUtils.Create(" + rect.x + ", " + rect.y + ", 2, 0.5): (1, 1) -> " + matrix.MultiplyPoint(Vector3.one));
        Console.WriteLine("RectUtils.ResizeAroundCenter(+10, +10): " + RectUtils.ResizeAroundCenter(rect, 10, 10));
        Console.WriteLine("RectUtils.Mul(that matrix): " + RectUtils.Mul(rect, matrix));
        Console.WriteLine("RectUtils.Scale(2, 0.5): " + RectUtils.Scale(rect, new Vector2(2f, 0.5f)));

        // Clearing here keeps the Panel's draws out of the gizmo listing.
        Engine.guiDraws.Clear();
        foreach (GizmoType type in Enum.GetValues(typeof(GizmoType)))
        {
            GizmoTypeDrawer.Draw(box.center, type, Color.green, rect.height);
        }
        Console.WriteLine("GizmoTypeDrawer, one of each GizmoType:");
        Print(Engine.guiDraws);

        Engine.Reset();
        TracerBehaviour tracers = new GameObject("Tracers").AddComponent<TracerBehaviour>();
        tracers.material = new Material(Shader.Find("Diffuse"));
        // The component gets a frame before FireTracer is called on it.
        Engine.Step();
        // The tracer starts at the new object's transform, which is at the origin, hence "from (0,
        // 0, 0)" below.
        tracers.FireTracer(tracers.transform, max);
        Console.WriteLine("TracerBehaviour fires at " + max + " from (0, 0, 0):");
        // GameObject.Find sees only active objects. So the loop prints every tenth frame, and also
        // the first frame on which no active "Tracer" is left, and then stops; at most 40 frames
        // run.
        for (int frame = 1; frame <= 40; frame++)
        {
            Engine.Step();
            GameObject tracer = GameObject.Find("Tracer");
            if (frame % 10 == 0 || tracer == null)
            {
                Console.WriteLine("  frame " + frame + ": " + (tracer == null ? "inactive" : "at " + tracer.transform.position));
            }
            if (tracer == null)
            {
                break;
            }
        }
    }

    static void Print(IEnumerable<string> lines)
    {
        foreach (string line in lines)
        {
            Console.WriteLine("  " + line);
        }
    }
}

/// <summary>Nested IMGUI scopes around one FillRect; notes what EventExtensions say of each pass.</summary>
public class Panel : MonoBehaviour
{
    public Rect area;
    public List<string> events = new List<string>();
    public string state;
    Vector2 scroll;

    void OnGUI()
    {
        Event e = Event.current;
        // first and again use the same id, so again's contents show whether the entry just added
        // through first landed in one shared object; other's count shows that id 2 is kept apart.
        List<string> first = GUIUtils.GetStateObject<List<string>>(1), again = GUIUtils.GetStateObject<List<string>>(1), other = GUIUtils.GetStateObject<List<string>>(2);
        first.Add(e.type.ToString());
        // The state is rewritten on each pass, so it holds the text from the last pass of the
        // frame.
        state = "id 1 keeps one object across calls and passes (" + string.Join(", ", again.ToArray()) + "), id 2 has its own (" + other.Count + " entries)";
        events.Add(e.type + ": IsMouseDown " + e.IsMouseDown() + ", IsMouseDown(1) " + e.IsMouseDown(1) + ", IsMouseUp " + e.IsMouseUp() + ", IsMouseDrag " + e.IsMouseDrag() + ", IsScrollWheel " + e.IsScrollWheel());
        // The scopes close in reverse order, innermost first. The Group is inset 5 px on each
        // side, so the default 120 x 60 area gives a 110 x 50 group.
        using (new AreaLayout(area))
        using (new Group(new Rect(5f, 5f, area.width - 10f, area.height - 10f)))
        using (new ScrollView(ref scroll))
        using (new HorizontalLayout(1, 1))
        using (new VerticalLayout(0, 1))
        {
            // With the default area, the fill is 60 x 10 at the top left of the innermost layout.
            GUIUtils.FillRect(new Rect(0f, 0f, area.width / 2f, 10f), Color.red);
        }
    }
}
