// Stand-in for the Unity engine: Ray (origin, normalized direction).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Ray that renormalizes its direction on construction and on every set.
    /// </summary>
    [System.Serializable]
    public struct Ray
    {
        public Vector3 origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }

        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", origin, m_Direction);
    }
}
