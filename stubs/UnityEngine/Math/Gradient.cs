// Stand-in for the Unity engine: Gradient with GradientColorKey and GradientAlphaKey (linear blend).
using System.Linq;

namespace UnityEngine
{
    [System.Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [System.Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [System.Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain fields in this stub, so writing into an element of either array changes
        /// the gradient at once, unlike Unity, whose colorKeys and alphaKeys properties return
        /// copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                var keys = colorKeys.OrderBy(k => k.time).ToArray();
                int i = Segment(keys.Length, k => keys[k].time, time, out float f);
                c = i < 0 ? keys[0].color : i >= keys.Length - 1 ? keys[keys.Length - 1].color : Color.LerpUnclamped(keys[i].color, keys[i + 1].color, f);
            }
            float a = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                var keys = alphaKeys.OrderBy(k => k.time).ToArray();
                int i = Segment(keys.Length, k => keys[k].time, time, out float f);
                a = i < 0 ? keys[0].alpha : i >= keys.Length - 1 ? keys[keys.Length - 1].alpha : Mathf.LerpUnclamped(keys[i].alpha, keys[i + 1].alpha, f);
            }
            c.a = a;
            return c;
        }

        // Index of the key segment holding time (-1 before the first key, n-1 after the last) and the blend factor in it.
        static int Segment(int n, System.Func<int, float> timeOf, float time, out float f)
        {
            f = 0f;
            if (time <= timeOf(0)) return -1;
            for (int i = 0; i < n - 1; i++)
            {
                float t0 = timeOf(i), t1 = timeOf(i + 1);
                if (time <= t1)
                {
                    f = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
                    return i;
                }
            }
            return n - 1;
        }
    }
}
