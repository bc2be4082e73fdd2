// Stand-in for Unity's Bounds: an axis-aligned box kept as centre and extents.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 _center, _extents;

        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        /// <summary>
        /// These are read-only here, whereas Unity's Bounds also lets center, extents, size, min
        /// and max be set.
        /// </summary>
        public Vector3 center { get => _center; }
        public Vector3 extents { get => _extents; }
        public Vector3 size { get => _extents * 2f; }
        public Vector3 min => _center - _extents;
        public Vector3 max => _center + _extents;

        void SetMinMax(Vector3 lo, Vector3 hi) { _extents = (hi - lo) * 0.5f; _center = lo + _extents; }

        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z)),
                new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z)));
        }

        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public void Expand(float amount) { _extents += new Vector3(amount, amount, amount) * 0.5f; }

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Math.Max(lo.x, Math.Min(p.x, hi.x)), Math.Max(lo.y, Math.Min(p.y, hi.y)), Math.Max(lo.z, Math.Min(p.z, hi.z)));
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            float[] los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z }, os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f)
                {
                    if (os[i] < los[i] || os[i] > his[i]) tmax = float.NegativeInfinity;
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = tmin;
            return tmax >= tmin && tmax >= 0f;
        }
    }
}
