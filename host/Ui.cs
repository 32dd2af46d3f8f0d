using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes' UI objects, their listeners wired as Unity's persistent listeners would be.
/// </summary>
public static class Ui
{
    public static GameObject Object(Transform parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    public static Canvas Canvas(string name)
    {
        return Object(null, name).AddComponent<Canvas>();
    }

    /// <summary>
    /// A panel kept active but off screen until its Canvas is enabled, as a slid-out panel is:
    /// MenuManager reads the map carousels on the online panels whenever an era changes.
    /// </summary>
    public static Canvas Panel(Transform parent, string name)
    {
        Canvas panel = Object(parent, name).AddComponent<Canvas>();
        panel.enabled = false;
        return panel;
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        Text t = Object(parent, name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(Transform parent, string name, Sprite sprite = null)
    {
        Image image = Object(parent, name).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    public static Button Button(Transform parent, string name, string label, params UnityAction[] onClick)
    {
        GameObject go = Object(parent, name);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        Text(go.transform, "Text", label);
        foreach (UnityAction action in onClick)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    public static Toggle Toggle(Transform parent, string name, params UnityAction<bool>[] onChanged)
    {
        Toggle toggle = Object(parent, name).AddComponent<Toggle>();
        foreach (UnityAction<bool> action in onChanged)
        {
            toggle.onValueChanged.AddListener(action);
        }
        return toggle;
    }

    public static Slider Slider(Transform parent, string name, float min, float max, params UnityAction<float>[] onChanged)
    {
        Slider slider = Object(parent, name).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        foreach (UnityAction<float> action in onChanged)
        {
            slider.onValueChanged.AddListener(action);
        }
        return slider;
    }

    public static InputField Input(Transform parent, string name, params UnityAction<string>[] onEndEdit)
    {
        InputField field = Object(parent, name).AddComponent<InputField>();
        foreach (UnityAction<string> action in onEndEdit)
        {
            field.onEndEdit.AddListener(action);
        }
        return field;
    }

    /// <summary>
    /// A panel that slides in and out: its container's Animator shows it on "slideInFromDown"
    /// and hides it on "slideOutToUp", as the slide animations do; it starts hidden.
    /// </summary>
    public static GameObject SlidingPanel(Transform parent, string name, out Animator animator)
    {
        GameObject container = Object(parent, name + "Slide");
        GameObject panel = Object(container.transform, name, false);
        animator = Animator(container, "slideInFromDown", "slideOutToUp");
        animator.AddStateBehaviour("slideInFromDown", Slide.Create(panel, true));
        animator.AddStateBehaviour("slideOutToUp", Slide.Create(panel, false));
        return panel;
    }

    /// <summary>An Animator with the triggers the scripts set.</summary>
    public static Animator Animator(GameObject go, params string[] triggers)
    {
        Animator animator = go.AddComponent<Animator>();
        foreach (string trigger in triggers)
        {
            animator.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
        }
        return animator;
    }
}

/// <summary>The end state of a slide animation: its panel shown or hidden.</summary>
public class Slide : StateMachineBehaviour
{
    public GameObject panel;
    public bool show;

    public static Slide Create(GameObject panel, bool show)
    {
        Slide slide = CreateInstance<Slide>();
        slide.panel = panel;
        slide.show = show;
        return slide;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        panel.SetActive(show);
    }
}

/// <summary>
/// Blank placeholders for the game's art: named sprites, sound clips, materials and textures; and
/// the game's one mixer.
/// </summary>
public static class Art
{
    /// <summary>The mixer asset's Music and Sound groups, shared by the scenes and prefabs.</summary>
    public static AudioMixerGroup music, sound;

    public static void Mixer()
    {
        AudioMixer mixer = new AudioMixer { name = "Mixer" };
        music = new AudioMixerGroup { name = "Music", audioMixer = mixer };
        sound = new AudioMixerGroup { name = "Sound", audioMixer = mixer };
    }

    /// <summary>An AudioSource that goes out through a group of the mixer.</summary>
    public static AudioSource Source(GameObject go, AudioMixerGroup group)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = group;
        return source;
    }

    public static Sprite Sprite(string name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static Sprite[] Sprites(string prefix, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = Sprite(prefix + "_" + (i + 1));
        }
        return sprites;
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static AudioClip[] Clips(string prefix, int count, float seconds = 1f)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = Clip(prefix + "_" + (i + 1), seconds);
        }
        return clips;
    }

    public static Material Material(string name)
    {
        Material material = new Material(Shader.Find("Standard"));
        material.name = name;
        return material;
    }

    public static Texture2D Texture(string name)
    {
        Texture2D texture = new Texture2D(4, 4);
        texture.name = name;
        return texture;
    }

    public static AnimationClip AnimationClip(string name, float length = 1f)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    /// <summary>An Animation holding blank clips of those names.</summary>
    public static Animation Animation(GameObject go, params string[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            animation.AddClip(AnimationClip(clip), clip);
        }
        return animation;
    }
}
