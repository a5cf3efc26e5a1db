// Stand-in for UnityEngine's math types: Vector2/3/4, Quaternion, Mathf, Color, Random, Rect, Bounds, Ray.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float _x, float _y) { x = _x; y = _y; }
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }
        public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
        public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
        public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
        public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
        public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
        public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
        public static Vector2 operator *(float _d, Vector2 _a) { return _a * _d; }
        public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
        public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude < 1e-5f; }
        public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
        public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
        public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }
        public override bool Equals(object _other) { return _other is Vector2 v && x == v.x && y == v.y; }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return "(" + Mathf.Format(x) + ", " + Mathf.Format(y) + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
        public Vector3(float _x, float _y) { x = _x; y = _y; z = 0f; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { return Normalize(this); } }
        public static Vector3 Normalize(Vector3 _v) { float m = _v.magnitude; return m > 1e-5f ? _v / m : zero; }
        public void Normalize() { this = Normalize(this); }
        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
        public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDelta)
        {
            Vector3 d = _target - _current;
            float m = d.magnitude;
            return m <= _maxDelta || m == 0f ? _target : _current + d / m * _maxDelta;
        }
        public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
        public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
        public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
        public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
        public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
        public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator *(float _d, Vector3 _a) { return _a * _d; }
        public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
        public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }
        public override bool Equals(object _other) { return _other is Vector3 v && x == v.x && y == v.y && z == v.z; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return "(" + Mathf.Format(x) + ", " + Mathf.Format(y) + ", " + Mathf.Format(z) + ")"; }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
        public static implicit operator Vector4(Vector2 _v) { return new Vector4(_v.x, _v.y, 0f, 0f); }
        public static Vector4 Lerp(Vector4 _a, Vector4 _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            return new Vector4(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t, _a.w + (_b.w - _a.w) * _t);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion AngleAxis(float _angle, Vector3 _axis)
        {
            Vector3 n = _axis.normalized;
            float h = _angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(h));
        }
        public static Quaternion Euler(float _x, float _y, float _z) { return AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward); }
        public static Quaternion Euler(Vector3 _euler) { return Euler(_euler.x, _euler.y, _euler.z); }
        public Vector3 eulerAngles
        {
            get
            {
                float sx = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f), ex, ey, ez;
                ex = MathF.Asin(sx);
                if (MathF.Abs(sx) < 0.99999f)
                {
                    ey = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    ez = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                else
                {
                    ey = MathF.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
                    ez = 0f;
                }
                return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360f), Mathf.Repeat(ey * Mathf.Rad2Deg, 360f), Mathf.Repeat(ez * Mathf.Rad2Deg, 360f));
            }
            set { this = Euler(value); }
        }

        public static Quaternion LookRotation(Vector3 _forward) { return LookRotation(_forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 _forward, Vector3 _up)
        {
            Vector3 f = _forward.normalized;
            if (f == Vector3.zero) return identity;
            Vector3 r = Vector3.Cross(_up, f).normalized;
            if (r == Vector3.zero) r = Vector3.Cross(MathF.Abs(f.y) < 0.9f ? Vector3.up : Vector3.right, f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z, s;
            if (trace > 0f)
            {
                s = MathF.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
            return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
        }

        public Quaternion normalized
        {
            get
            {
                float m = MathF.Sqrt(Dot(this, this));
                return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
            }
        }
        public static Quaternion Inverse(Quaternion _q) { return new Quaternion(-_q.x, -_q.y, -_q.z, _q.w); }
        public static float Dot(Quaternion _a, Quaternion _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w; }
        public static float Angle(Quaternion _a, Quaternion _b) { return MathF.Acos(MathF.Min(MathF.Abs(Dot(_a, _b)), 1f)) * 2f * Mathf.Rad2Deg; }
        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            float s = Dot(_a, _b) < 0f ? -1f : 1f;
            Quaternion q = new Quaternion(_a.x + (s * _b.x - _a.x) * _t, _a.y + (s * _b.y - _a.y) * _t, _a.z + (s * _b.z - _a.z) * _t, _a.w + (s * _b.w - _a.w) * _t);
            return q.normalized;
        }
        /// <summary>
        /// Unity exposes a public Quaternion.Slerp that clamps t to 0..1; here it is private,
        /// reached only through RotateTowards, and _t is used unclamped.
        /// </summary>
        static Quaternion Slerp(Quaternion _a, Quaternion _b, float _t)
        {
            float d = Dot(_a, _b), s = 1f;
            if (d < 0f) { d = -d; s = -1f; }
            if (d > 0.9995f) return Lerp(_a, _b, _t);
            float th = MathF.Acos(d), wa = MathF.Sin((1f - _t) * th) / MathF.Sin(th), wb = s * MathF.Sin(_t * th) / MathF.Sin(th);
            return new Quaternion(wa * _a.x + wb * _b.x, wa * _a.y + wb * _b.y, wa * _a.z + wb * _b.z, wa * _a.w + wb * _b.w);
        }
        public static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegreesDelta)
        {
            float angle = Angle(_from, _to);
            return angle == 0f ? _to : Slerp(_from, _to, MathF.Min(1f, _maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion _a, Quaternion _b)
        {
            return new Quaternion(_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y, _a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
                _a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x, _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
        }
        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            Vector3 u = new Vector3(_q.x, _q.y, _q.z);
            Vector3 t = 2f * Vector3.Cross(u, _v);
            return _v + _q.w * t + Vector3.Cross(u, t);
        }
        public static bool operator ==(Quaternion _a, Quaternion _b) { return Dot(_a, _b) > 0.999999f; }
        public static bool operator !=(Quaternion _a, Quaternion _b) { return !(_a == _b); }
        public override bool Equals(object _other) { return _other is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return "(" + Mathf.Format(x) + ", " + Mathf.Format(y) + ", " + Mathf.Format(z) + ", " + Mathf.Format(w) + ")"; }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI, Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;
        public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
        public static float Clamp(float _value, float _min, float _max) { return _value < _min ? _min : _value > _max ? _max : _value; }
        public static int Clamp(int _value, int _min, int _max) { return _value < _min ? _min : _value > _max ? _max : _value; }
        public static float Clamp01(float _value) { return Clamp(_value, 0f, 1f); }
        public static float Round(float _f) { return MathF.Round(_f); }
        public static float Repeat(float _t, float _length) { return Clamp(_t - MathF.Floor(_t / _length) * _length, 0f, _length); }
        public static float Sqrt(float _f) { return MathF.Sqrt(_f); }
        public static float Log10(float _f) { return MathF.Log10(_f); }
        public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
        public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
        public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
        public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
        internal static string Format(float _f) { return _f.ToString("F2", CultureInfo.InvariantCulture); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }
        public Color(float _r, float _g, float _b) : this(_r, _g, _b, 1f) { }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color Lerp(Color _a, Color _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
        }
        public static Color operator +(Color _a, Color _b) { return new Color(_a.r + _b.r, _a.g + _b.g, _a.b + _b.b, _a.a + _b.a); }
        public static Color operator /(Color _a, float _d) { return new Color(_a.r / _d, _a.g / _d, _a.b / _d, _a.a / _d); }
        /// <summary>
        /// Channels are compared exactly, whereas Unity's Color equality goes through Vector4 and
        /// counts colours within a tiny tolerance as equal, so 0.5f and 0.5000001f are equal there
        /// but differ here.
        /// </summary>
        public static bool operator ==(Color _a, Color _b) { return _a.r == _b.r && _a.g == _b.g && _a.b == _b.b && _a.a == _b.a; }
        public static bool operator !=(Color _a, Color _b) { return !(_a == _b); }
        public override bool Equals(object _other) { return _other is Color c && this == c; }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return "RGBA(" + Mathf.Format(r) + ", " + Mathf.Format(g) + ", " + Mathf.Format(b) + ", " + Mathf.Format(a) + ")"; }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed 0 makes every run draw the same sequence until InitState is called; Unity
        /// seeds its generator differently at startup, so unseeded runs vary there.
        /// </summary>
        static System.Random myRandom = new System.Random(0);
        public static void InitState(int _seed) { myRandom = new System.Random(_seed); }
        public static int Range(int _min, int _max) { return _max <= _min ? _min : myRandom.Next(_min, _max); }
        /// <summary>
        /// NextDouble stays below 1, so the result never reaches _max, whereas Unity's float Range
        /// can return _max.
        /// </summary>
        public static float Range(float _min, float _max) { return _min + (float)myRandom.NextDouble() * (_max - _min); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float _x, float _y, float _width, float _height) { x = _x; y = _y; width = _width; height = _height; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 _center, Vector3 _size) { center = _center; size = _size; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 _origin, Vector3 _direction) { origin = _origin; direction = _direction.normalized; }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Unity returns -1 for a name that is not a defined layer; this stub instead appends any
        /// unknown name and returns its new index, so with the eight entries here the first unknown
        /// name gets 8, and asking for it again returns 8 again.
        /// </summary>
        static readonly System.Collections.Generic.List<string> allNames = new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public static int NameToLayer(string _name)
        {
            if (!allNames.Contains(_name)) allNames.Add(_name);
            return allNames.IndexOf(_name);
        }
    }
}
