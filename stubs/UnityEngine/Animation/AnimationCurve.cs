// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity's engine is not available here): keys
// with tangents, evaluated as Hermite segments and clamped outside the keys.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }

        public float value { get; set; }

        public float inTangent { get; set; }

        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        Keyframe[] keyList = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])keyList.Clone(); }
            set
            {
                keyList = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(keyList, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public float Evaluate(float time)
        {
            if (keyList.Length == 0)
            {
                return 0f;
            }
            if (time <= keyList[0].time)
            {
                return keyList[0].value;
            }
            int i = 1;
            while (i < keyList.Length && keyList[i].time < time)
            {
                i++;
            }
            if (i == keyList.Length)
            {
                return keyList[i - 1].value;
            }
            Keyframe a = keyList[i - 1], b = keyList[i];
            float dt = b.time - a.time;
            // An infinite tangent makes the segment a step, as in Unity.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return time < b.time ? a.value : b.value;
            }
            // Each segment is a plain cubic Hermite of the two tangents; Unity's weighted
            // tangents, which can reshape a segment, are not modelled by this stub.
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (3f * s2 - 2f * s3) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
