// Stand-in for AutoCAD's geometry types (Autodesk.AutoCAD.Geometry): only the members the
// project and the other stand-ins call, computed for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public struct Point3d
    {
        private const double Tolerance = 1e-9;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public bool IsEqualTo(Point3d point)
        {
            return (this - point).Length <= Tolerance;
        }

        public Point3d TransformBy(Matrix3d matrix)
        {
            return matrix.Apply(X, Y, Z, 1);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3d operator +(Point3d point, Vector3d vector)
        {
            return new Point3d(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d TransformBy(Matrix3d matrix)
        {
            Point3d p = matrix.Apply(X, Y, Z, 0);
            return new Vector3d(p.X, p.Y, p.Z);
        }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        public double DotProduct(Vector3d v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public static Vector3d operator *(double factor, Vector3d v)
        {
            return new Vector3d(factor * v.X, factor * v.Y, factor * v.Z);
        }
    }

    /// <summary>
    /// A 4x4 affine transformation, row-major.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] m;

        private Matrix3d(double[] elements)
        {
            m = elements;
        }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        internal Point3d Apply(double x, double y, double z, double w)
        {
            double[] e = m ?? Identity.m;
            return new Point3d(e[0] * x + e[1] * y + e[2] * z + e[3] * w, e[4] * x + e[5] * y + e[6] * z + e[7] * w, e[8] * x + e[9] * y + e[10] * z + e[11] * w);
        }
    }

    public class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> points = new List<Point3d>();

        public int Count => points.Count;

        public void Add(Point3d point)
        {
            points.Add(point);
        }

        public void Clear()
        {
            points.Clear();
        }

        public IEnumerator<Point3d> GetEnumerator()
        {
            return points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return points.GetEnumerator();
        }
    }
}
