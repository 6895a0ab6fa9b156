// Stand-in for Unity's UnityEngine.Bounds (engine host, not rebuilt): an axis-aligned box by centre and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { extents = size * 0.5f; }
        public Vector3 size => extents * 2f;
    }
}
