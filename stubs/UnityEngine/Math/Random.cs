// Stand-in for the Unity engine: Random, the static pseudo-random generator (seedable).
namespace UnityEngine
{
    public static class Random
    {
        static readonly object Gate = new object();
        static int s_Seed = System.Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        public static int seed
        {
            get { lock (Gate) return s_Seed; }
            // Setting the seed builds a new System.Random, so a given seed yields a different
            // sequence of values here than Unity's own generator gives for that seed.
            set { lock (Gate) { s_Seed = value; s_Rng = new System.Random(value); } }
        }

        static double Next01() { lock (Gate) return s_Rng.Next() / (double)(int.MaxValue - 1); }

        // Inclusive of both ends, as Unity.
        public static float value => (float)Next01();

        public static float Range(float min, float max) => min + (float)Next01() * (max - min);

        // Exclusive max; min is returned when max equals min; (max, min] when max is below min.
        public static int Range(int min, int max)
        {
            lock (Gate)
            {
                if (min < max) return s_Rng.Next(min, max);
                if (min == max) return min;
                return max + 1 + s_Rng.Next(min - max);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f) return p / Mathf.Sqrt(sq);
                }
            }
        }
    }
}
