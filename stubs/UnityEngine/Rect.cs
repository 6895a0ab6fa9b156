// Stand-in for Unity's UnityEngine.Rect (engine host, not rebuilt).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        float mx, my, mw, mh;
        public Rect(float x, float y, float width, float height) { mx = x; my = y; mw = width; mh = height; }
        public Rect(Rect source) : this(source.mx, source.my, source.mw, source.mh) { }
        public float x { get => mx; set => mx = value; }
        public float y { get => my; set => my = value; }
        public float width { get => mw; set => mw = value; }
        public float height { get => mh; set => mh = value; }
        public Vector2 size => new Vector2(mw, mh);
        /// <summary>
        /// With a negative width, these getters order the edges, unlike Unity, where xMin is x and
        /// xMax is x + width.
        /// </summary>
        public float xMin { get => Math.Min(mx, mx + mw); set { float old = xMax; mx = value; mw = old - mx; } }
        public float yMin { get => Math.Min(my, my + mh); set { float old = yMax; my = value; mh = old - my; } }
        public float xMax { get => Math.Max(mx, mx + mw); set => mw = value - mx; }
        public float yMax { get => Math.Max(my, my + mh); set => mh = value - my; }
        public override string ToString() => $"(x:{mx:F2}, y:{my:F2}, width:{mw:F2}, height:{mh:F2})";
    }
}
