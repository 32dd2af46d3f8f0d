// Stand-in for UnityEngine.AudioSource and AudioListener (Unity's engine is not available here):
// what plays and for how long in game time, with the volume settings and the mixer group it goes
// out through; no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip clipValue;
        [SerializeField]
        float volumeValue = 1f;
        [SerializeField]
        float spatialBlendValue;
        [SerializeField]
        AudioMixerGroup outputValue;
        // Game times of the clip's play and of the end of the last one-shot; a clone doesn't play.
        float playStart = -1f;
        float playEnd = -1f;
        float oneShotEnd = -1f;

        public AudioClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        public float spatialBlend
        {
            get { return spatialBlendValue; }
            set { spatialBlendValue = Mathf.Clamp01(value); }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return outputValue; }
            set { outputValue = value; }
        }

        public bool isPlaying
        {
            get
            {
                float t = Time.time;
                return isActiveAndEnabled && ((t >= playStart && t < playEnd) || t < oneShotEnd);
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (!CanPlay() || clipValue == null)
            {
                return;
            }
            playStart = Time.time + Mathf.Max(0f, delay);
            playEnd = playStart + clipValue.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("AudioSource.PlayOneShot: no clip given");
                return;
            }
            if (CanPlay())
            {
                oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
            }
        }

        bool CanPlay()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("AudioSource: '" + name + "' is disabled or inactive, so it does not play");
                return false;
            }
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            Engine.Resetting += () =>
            {
                pause = false;
                volume = 1f;
            };
        }

        public static bool pause { get; set; }

        public static float volume { get; set; } = 1f;
    }
}
