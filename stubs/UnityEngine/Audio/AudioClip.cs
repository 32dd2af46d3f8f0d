// Stand-in for UnityEngine.AudioClip (Unity's engine is not available here): a named clip's
// length, made by AudioClip.Create; it holds no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }
}
