// Stand-in for the math types of the XNA Framework 4.0 (see README.md): only what Minesweeper3D
// uses, computed for real since aiming at a cell rests on it.
using System;
using Numerics = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Gives XNA's vector, matrix, colour, box and ray types with real arithmetic. Matrix wraps
    /// System.Numerics.Matrix4x4 and multiplies in its row-vector order, so world * view *
    /// projection applies world first. Ray.Intersects clips the ray against the box's slab on each
    /// axis, and aiming at a cell depends on it together with Viewport.Unproject.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = Pi / 2;
        public const float PiOver4 = Pi / 4;

        public static float ToRadians(float degrees) { return degrees * Pi / 180; }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) : this(value, value, value) { }

        public static Vector3 One { get { return new Vector3(1); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Down { get { return new Vector3(0, -1, 0); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }

        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 v) { return v * (1 / v.Length()); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
    }

    /// <summary>Row-vector matrices, as System.Numerics.Matrix4x4 has them, which does the work.</summary>
    public struct Matrix
    {
        internal Numerics.Matrix4x4 m;

        Matrix(Numerics.Matrix4x4 m) { this.m = m; }

        public static Matrix Identity { get { return new Matrix(Numerics.Matrix4x4.Identity); } }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.m * b.m); }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return new Matrix(Numerics.Matrix4x4.CreateTranslation(position.X, position.Y, position.Z));
        }

        public static Matrix CreateRotationX(float radians) { return new Matrix(Numerics.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return new Matrix(Numerics.Matrix4x4.CreateRotationY(radians)); }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return new Matrix(Numerics.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }
    }

    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
    }

    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public static Color FromNonPremultiplied(int r, int g, int b, int a)
        {
            // Keeps r, g and b as given and wraps values outside 0 to 255 through the byte cast,
            // unlike XNA, which clamps them and multiplies each colour by a/255.
            return new Color { R = (byte)r, G = (byte)g, B = (byte)b, A = (byte)a };
        }

        public static Color White { get { return FromNonPremultiplied(255, 255, 255, 255); } }
        public static Color Red { get { return FromNonPremultiplied(255, 0, 0, 255); } }
        public static Color DarkSlateBlue { get { return FromNonPremultiplied(72, 61, 139, 255); } }

        internal System.Drawing.Color ToDrawing() { return System.Drawing.Color.FromArgb(A, R, G, B); }
    }

    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }
    }

    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        /// <summary>
        /// The distance along the ray to the nearest point of the box, 0 from inside it, or null
        /// when it misses; the box's corners may come in either order.
        /// </summary>
        public float? Intersects(BoundingBox box)
        {
            float near = 0, far = float.MaxValue;
            float[] origin = { Position.X, Position.Y, Position.Z };
            float[] direction = { Direction.X, Direction.Y, Direction.Z };
            float[] a = { box.Min.X, box.Min.Y, box.Min.Z };
            float[] b = { box.Max.X, box.Max.Y, box.Max.Z };
            for (int axis = 0; axis < 3; axis++)
            {
                float low = Math.Min(a[axis], b[axis]), high = Math.Max(a[axis], b[axis]);
                if (direction[axis] == 0)
                {
                    if (origin[axis] < low || origin[axis] > high)
                        return null;
                    continue;
                }
                float t1 = (low - origin[axis]) / direction[axis];
                float t2 = (high - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return null;
            }
            return near;
        }
    }
}
