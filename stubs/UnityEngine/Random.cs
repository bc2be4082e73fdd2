// Stand-in for Unity's Random: a seedable generator (the host calls InitState) behind Unity's random helpers.
namespace UnityEngine
{
    /// <summary>
    /// Every helper draws from a single System.Random, which InitState replaces, so a given seed
    /// repeats its own sequence here but not the numbers Unity's generator yields for that seed.
    /// </summary>
    public static class Random
    {
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) { _rng = new System.Random(seed); }

        public static float value => (float)(_rng.Next() / (double)(int.MaxValue - 1));

        public static int Range(int min, int max) => min < max ? _rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do v = new Vector2(value * 2 - 1, value * 2 - 1); while (v.x * v.x + v.y * v.y > 1);
                return v;
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(value * 2 - 1, value * 2 - 1, value * 2 - 1); while (v.sqrMagnitude > 1);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f);
                return v.normalized;
            }
        }

        public static Quaternion rotation
        {
            get
            {
                double u1 = value, a = 2 * System.Math.PI * value, b = 2 * System.Math.PI * value;
                double s1 = System.Math.Sqrt(1 - u1), s2 = System.Math.Sqrt(u1);
                return new Quaternion((float)(s1 * System.Math.Sin(a)), (float)(s1 * System.Math.Cos(a)),
                    (float)(s2 * System.Math.Sin(b)), (float)(s2 * System.Math.Cos(b)));
            }
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value), s = Mathf.Lerp(saturationMin, saturationMax, value), v = Mathf.Lerp(valueMin, valueMax, value);
            float h6 = h * 6f % 6f;
            int i = (int)h6;
            float f = h6 - i, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            switch (i)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }
    }
}
