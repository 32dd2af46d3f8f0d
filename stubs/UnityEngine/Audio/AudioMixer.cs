// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity's engine is not available
// here): a mixer's exposed parameters by name, and the group that points at its mixer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [Serializable]
        class Parameter
        {
            public string name;
            public float value;
        }

        [SerializeField]
        List<Parameter> parameters = new List<Parameter>();

        public bool SetFloat(string name, float value)
        {
            Parameter p = parameters.Find(x => x.name == name);
            if (p == null)
            {
                parameters.Add(new Parameter { name = name, value = value });
            }
            else
            {
                p.value = value;
            }
            return true;
        }

        // The mixer's name and its parameters, e.g. "Mixer (MusicVolume -80, SoundVolume 0)".
        public override string ToString()
        {
            return name + " (" + string.Join(", ", parameters.ConvertAll(p => p.name + " " + p.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray()) + ")";
        }

        public bool GetFloat(string name, out float value)
        {
            Parameter p = parameters.Find(x => x.name == name);
            value = p == null ? 0f : p.value;
            return p != null;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
