// Stand-in for the Unity engine's math types (namespace UnityEngine): vectors, rotations, colours
// and random numbers, with System.Numerics doing the rotation work (its yaw/pitch/roll order and
// signs match the engine's Euler angles).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 numerics => new N.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float magnitude => numerics.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(N.Vector3.Lerp(a.numerics, b.numerics, Math.Clamp(t, 0f, 1f)));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        /// <summary>
        /// This constructor is private here, while Unity's four-value constructor is public.
        /// </summary>
        Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }
        N.Quaternion numerics => new N.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Degrees about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        }

        public Vector3 eulerAngles {
            get {
                float _pitch = MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f));
                float _yaw = MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                float _roll = MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3(degrees(_pitch), degrees(_yaw), degrees(_roll));
            }
        }

        static float degrees(float radians)
        {
            float _degrees = radians * Mathf.Rad2Deg % 360f;
            return _degrees < 0f ? _degrees + 360f : _degrees;
        }

        /// <summary>
        /// Faces <paramref name="forward"/> with the world's up kept up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 _direction = forward.normalized;
            // A zero direction gives identity with no message. Unity also logs that the viewing
            // vector is zero.
            if (_direction.magnitude == 0f) return identity;
            return Euler(-MathF.Asin(Math.Clamp(_direction.y, -1f, 1f)) * Mathf.Rad2Deg, MathF.Atan2(_direction.x, _direction.z) * Mathf.Rad2Deg, 0f);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            N.Vector3 _from = N.Vector3.Normalize(fromDirection.numerics), _to = N.Vector3.Normalize(toDirection.numerics);
            N.Vector3 _axis = N.Vector3.Cross(_from, _to);
            if (_axis.LengthSquared() < 1e-10f) _axis = N.Vector3.Cross(_from, MathF.Abs(_from.X) < 0.9f ? N.Vector3.UnitX : N.Vector3.UnitY);
            float _angle = MathF.Acos(Math.Clamp(N.Vector3.Dot(_from, _to), -1f, 1f));
            return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(_axis), _angle));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.numerics, b.numerics, Math.Clamp(t, 0f, 1f)));
        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.numerics));

        /// <summary>
        /// <paramref name="rhs"/> first, then <paramref name="lhs"/>.
        /// </summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(lhs.numerics * rhs.numerics);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(N.Vector3.Transform(point.numerics, rotation.numerics));
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => MathF.Sin(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    /// <summary>
    /// Seeded once, so a run repeats itself.
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// Seed 0 gives the same numbers on every run. Unity seeds its generator differently each
        /// run.
        /// </summary>
        static readonly System.Random _random = new System.Random(0);

        /// <summary>
        /// <paramref name="max"/> is exclusive.
        /// </summary>
        public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;
    }
}
