// Stand-in for UnityEngine.Rect, RectOffset, Bounds, Ray, Ray2D and Plane: plain geometry as Unity defines it.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public Vector2 position { get => new Vector2(m_XMin, m_YMin); set { m_XMin = value.x; m_YMin = value.y; } }
        public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }

        public Vector2 center
        {
            get => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
            set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
        }

        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        public float xMin
        {
            get => m_XMin;
            set { float oldMax = xMax; m_XMin = value; m_Width = oldMax - m_XMin; }
        }
        public float yMin
        {
            get => m_YMin;
            set { float oldMax = yMax; m_YMin = value; m_Height = oldMax - m_YMin; }
        }
        public float xMax { get => m_XMin + m_Width; set => m_Width = value - m_XMin; }
        public float yMax { get => m_YMin + m_Height; set => m_Height = value - m_YMin; }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);
        public bool Contains(Vector3 point, bool allowInverse) => allowInverse ? Positive(this).Contains(point) : Contains(point);

        public bool Overlaps(Rect other)
            => other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        public bool Overlaps(Rect other, bool allowInverse) => allowInverse ? Positive(this).Overlaps(Positive(other)) : Overlaps(other);

        private static Rect Positive(Rect r) => MinMaxRect(Math.Min(r.xMin, r.xMax), Math.Min(r.yMin, r.yMax), Math.Max(r.xMin, r.xMax), Math.Max(r.yMin, r.yMax));

        public static Vector2 NormalizedToPoint(Rect r, Vector2 n)
            => new Vector2(Mathf.Lerp(r.x, r.xMax, n.x), Mathf.Lerp(r.y, r.yMax, n.y));
        public static Vector2 PointToNormalized(Rect r, Vector2 p)
            => new Vector2(Mathf.InverseLerp(r.x, r.xMax, p.x), Mathf.InverseLerp(r.y, r.yMax, p.y));

        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public bool Equals(Rect o) => m_XMin.Equals(o.m_XMin) && m_YMin.Equals(o.m_YMin) && m_Width.Equals(o.m_Width) && m_Height.Equals(o.m_Height);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(m_XMin, m_YMin, m_Width, m_Height);

        public override string ToString() => ToString("F2");
        public string ToString(string format)
        {
            var c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString(format, c) + ", y:" + y.ToString(format, c) + ", width:" + width.ToString(format, c) + ", height:" + height.ToString(format, c) + ")";
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;
        public int vertical => top + bottom;

        public Rect Add(Rect rect) => new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
        public Rect Remove(Rect rect) => new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);

        public override string ToString() => "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
    }

    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public void Expand(float amount) { m_Extents += new Vector3(amount, amount, amount) * 0.5f; }
        public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

        public bool Intersects(Bounds b)
        {
            Vector3 aMin = min, aMax = max, bMin = b.min, bMax = b.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        public Vector3 ClosestPoint(Vector3 point) => Vector3.Max(min, Vector3.Min(max, point));
        public float SqrDistance(Vector3 point) => (ClosestPoint(point) - point).sqrMagnitude;

        public static bool operator ==(Bounds a, Bounds b) => a.m_Center == b.m_Center && a.m_Extents == b.m_Extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);

        public override string ToString() => "Center: " + m_Center.ToString() + ", Extents: " + m_Extents.ToString();
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct Ray2D
    {
        private Vector2 m_Origin;
        private Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector2 origin { get => m_Origin; set => m_Origin = value; }
        public Vector2 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector2 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { this = new Plane(inNormal, inPoint); }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
        public bool SameSide(Vector3 a, Vector3 b) => GetSide(a) == GetSide(b);
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() => "(normal:" + m_Normal + ", distance:" + m_Distance.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }
}
