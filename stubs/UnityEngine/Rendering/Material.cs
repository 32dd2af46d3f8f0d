// Stand-in for UnityEngine.Material and Shader (Unity's engine is not available here): named
// shaders and materials holding their property values by name; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader(string name)
        {
            this.name = name;
        }

        // There are no shader files here: every name gives its one Shader.
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity's Shader.Find gives null for a name it has no shader for; here even an unknown
            // name gets one, made once and then reused.
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        [Serializable]
        class ColorProperty
        {
            public string name;
            public Color value;
        }

        [Serializable]
        class FloatProperty
        {
            public string name;
            public float value;
        }

        [Serializable]
        class TextureProperty
        {
            public string name;
            public Texture value;
            public Vector2 offset = Vector2.zero;
            public Vector2 scale = Vector2.one;
        }

        [SerializeField]
        Shader shaderValue;
        [SerializeField]
        List<ColorProperty> colors = new List<ColorProperty>();
        [SerializeField]
        List<FloatProperty> floats = new List<FloatProperty>();
        [SerializeField]
        List<TextureProperty> textures = new List<TextureProperty>();
        // The renderer whose own copy this is (Renderer.material).
        internal Renderer owner;

        public Material(Shader shader)
        {
            shaderValue = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shaderValue = source.shaderValue;
            foreach (ColorProperty p in source.colors)
            {
                colors.Add(new ColorProperty { name = p.name, value = p.value });
            }
            foreach (FloatProperty p in source.floats)
            {
                floats.Add(new FloatProperty { name = p.name, value = p.value });
            }
            foreach (TextureProperty p in source.textures)
            {
                textures.Add(new TextureProperty { name = p.name, value = p.value, offset = p.offset, scale = p.scale });
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return TextureSlot("_MainTex").value; }
            set { TextureSlot("_MainTex").value = value; }
        }

        public Vector2 mainTextureOffset
        {
            get { return TextureSlot("_MainTex").offset; }
            set { TextureSlot("_MainTex").offset = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return TextureSlot("_MainTex").scale; }
            set { TextureSlot("_MainTex").scale = value; }
        }

        public void SetColor(string name, Color value)
        {
            ColorProperty p = colors.Find(c => c.name == name);
            if (p == null)
            {
                colors.Add(new ColorProperty { name = name, value = value });
            }
            else
            {
                p.value = value;
            }
        }

        public Color GetColor(string name)
        {
            ColorProperty p = colors.Find(c => c.name == name);
            return p == null ? default(Color) : p.value;
        }

        public void SetFloat(string name, float value)
        {
            FloatProperty p = floats.Find(f => f.name == name);
            if (p == null)
            {
                floats.Add(new FloatProperty { name = name, value = value });
            }
            else
            {
                p.value = value;
            }
        }

        TextureProperty TextureSlot(string name)
        {
            TextureProperty p = textures.Find(t => t.name == name);
            if (p == null)
            {
                p = new TextureProperty { name = name };
                textures.Add(p);
            }
            return p;
        }
    }
}
