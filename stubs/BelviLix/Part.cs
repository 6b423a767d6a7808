// Stand-in for a BelviLix part (see Project.cs): a drawing entity with a type define, a class,
// attributes by path and the parts of its package. A value that BelviLix computes from a set
// value is, as the stand-in balances nothing, the set value where that is written, and a shunt's
// secondary pressure drop is 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace BelviLix.Interop
{
    public class Part : Entity
    {
        private static readonly Dictionary<string, string> SetValueOfComputed = new Dictionary<string, string>
        {
            { "/part/qv_sizingflow/ls", "/part/qv_set/ls" },
            { "/part/shunt/drivingpressure/pa", "/part/shunt/drivingpressure/min/pa" },
            { "/part/shunt/primary/qv/ls", "/part/shunt/qv_sizing/ls" },
            { "/part/shunt/secondary/qv/ls", "/part/shunt/qv_sizing/ls" }
        };

        public Part(string typeDefine, string className, Point3d position, Vector3d direction, Vector3d normal)
        {
            TypeDefine = typeDefine;
            ClassName = className;
            Position = position;
            Direction = direction;
            Normal = normal;
        }

        public string TypeDefine { get; }

        public string ClassName { get; }

        public Point3d Position { get; private set; }

        public Vector3d Direction { get; private set; }

        public Vector3d Normal { get; private set; }

        /// <summary>
        /// Attribute texts by path, such as "/part/usercode".
        /// </summary>
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public List<ObjectId> PackageParts { get; } = new List<ObjectId>();

        /// <summary>
        /// Dampers are pathway components; all other products are pathway devices.
        /// </summary>
        public string Category => ClassName.IndexOf("damper", StringComparison.OrdinalIgnoreCase) >= 0 ? "MAGIPathwayComponent" : "MAGIPathwayDevice";

        public string GetAttribute(string path)
        {
            switch (path)
            {
                case "/part/type/define":
                    return TypeDefine;
                case "/part/class":
                    return ClassName;
                case "/part/position/wcs":
                    return Format(Position.X, Position.Y, Position.Z);
                case "/part/direction/wcs":
                    return Format(Direction.X, Direction.Y, Direction.Z);
                case "/part/normal/wcs":
                    return Format(Normal.X, Normal.Y, Normal.Z);
            }
            if (SetValueOfComputed.TryGetValue(path, out string setPath) && Attributes.TryGetValue(setPath, out string setValue))
            {
                return setValue;
            }
            if (!Attributes.TryGetValue(path, out string value))
            {
                if (path == "/part/shunt/secondary/dp/pa")
                {
                    return "0";
                }
                throw new KeyNotFoundException("The part has no attribute " + path);
            }
            return value;
        }

        public override void TransformBy(Matrix3d transform)
        {
            Position = Position.TransformBy(transform);
            Direction = Direction.TransformBy(transform);
            Normal = Normal.TransformBy(transform);
        }

        private static string Format(double x, double y, double z)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
        }
    }
}
