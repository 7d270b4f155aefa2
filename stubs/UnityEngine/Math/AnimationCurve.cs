// Stand-in for the Unity engine: AnimationCurve, Keyframe and WrapMode (Hermite curves over keyframes).
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Keys is a plain field in this stub, so writing into an element of it changes the curve
        /// at once, unlike Unity, whose keys property returns a copy, so that element edits take
        /// effect only after keys is assigned again.
        /// </summary>
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangents(index, 0f);
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < keys.Length && keys[index].time < key.time) index++;
            if (index < keys.Length && keys[index].time == key.time) return -1;
            var list = new System.Collections.Generic.List<Keyframe>(keys);
            list.Insert(index, key);
            keys = list.ToArray();
            return index;
        }

        // Unity's RecalculateSplineSlope: weight 0 averages the slopes to both neighbours.
        public void SmoothTangents(int index, float weight)
        {
            int n = keys.Length;
            if (n < 2 || index < 0 || index >= n) return;
            float m;
            if (index == 0) m = SafeSlope(keys[1].value - keys[0].value, keys[1].time - keys[0].time);
            else if (index == n - 1) m = SafeSlope(keys[n - 1].value - keys[n - 2].value, keys[n - 1].time - keys[n - 2].time);
            else
            {
                float m1 = SafeSlope(keys[index].value - keys[index - 1].value, keys[index].time - keys[index - 1].time);
                float m2 = SafeSlope(keys[index + 1].value - keys[index].value, keys[index + 1].time - keys[index].time);
                m = (1f + weight) * 0.5f * m1 + (1f - weight) * 0.5f * m2;
            }
            keys[index].inTangent = m;
            keys[index].outTangent = m;
        }

        static float SafeSlope(float dy, float dx) => Mathf.Abs(dx) > 1e-5f ? dy / dx : 0f;

        public float Evaluate(float time)
        {
            int n = keys.Length;
            if (n == 0) return 0f;
            if (n == 1) return keys[0].value;
            float start = keys[0].time, end = keys[n - 1].time, span = end - start;
            if (time < start) time = Wrap(time, start, span, preWrapMode);
            else if (time > end) time = Wrap(time, start, span, postWrapMode);
            if (time <= start) return keys[0].value;
            if (time >= end) return keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && time >= keys[i + 1].time) i++;
            return Hermite(keys[i], keys[i + 1], time);
        }

        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }
    }
}
