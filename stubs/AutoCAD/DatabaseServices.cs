// Stand-in for AutoCAD's drawing database (Autodesk.AutoCAD.DatabaseServices): a database that
// keeps its objects by handle, with transactions, extension dictionaries and Xrecords, and
// entities that can be erased and moved. Changes take effect at once; a transaction that is not
// committed is not rolled back. Opening an object for write needs its document locked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        Text = 1
    }

    public enum Intersect
    {
        OnBothOperands
    }

    public struct Handle
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public override string ToString()
        {
            return Value.ToString("X", CultureInfo.InvariantCulture);
        }
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(Database database, long handle)
        {
            Database = database;
            Handle = new Handle(handle);
        }

        public static ObjectId Null => default(ObjectId);

        public Database Database { get; }

        public Handle Handle { get; }

        public bool IsNull => Database == null;

        public bool IsErased => !IsNull && Database.Find(Handle.Value).IsErased;

        /// <summary>
        /// Only Equals is defined here; AutoCAD's ObjectId also has == and != operators and its own
        /// GetHashCode.
        /// </summary>
        public bool Equals(ObjectId other)
        {
            return Database == other.Database && Handle.Value == other.Handle.Value;
        }
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 0x100;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            CurrentSpaceId = Add(new BlockTableRecord());
        }

        public TransactionManager TransactionManager { get; }

        /// <summary>
        /// The locks held on the database's document.
        /// </summary>
        internal int LockCount { get; set; }

        /// <summary>
        /// The model space, where entities are drawn.
        /// </summary>
        public ObjectId CurrentSpaceId { get; }

        /// <summary>
        /// The object that has the handle; an unknown handle throws, as in AutoCAD.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            Find(objHandle.Value);
            return new ObjectId(this, objHandle.Value);
        }

        internal DBObject Find(long handle)
        {
            if (!objects.TryGetValue(handle, out DBObject obj))
            {
                // Failures here throw InvalidOperationException with the status name as message;
                // AutoCAD throws Autodesk.AutoCAD.Runtime.Exception carrying an ErrorStatus.
                throw new InvalidOperationException("eUnknownHandle");
            }
            return obj;
        }

        internal ObjectId Add(DBObject obj)
        {
            if (obj.ObjectId.IsNull)
            {
                obj.ObjectId = new ObjectId(this, nextHandle++);
                objects.Add(obj.ObjectId.Handle.Value, obj);
            }
            return obj.ObjectId;
        }
    }

    public class TransactionManager
    {
        private readonly Database database;

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Transaction StartTransaction()
        {
            return new Transaction(database);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Database database;

        internal Transaction(Database database)
        {
            this.database = database;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = id.Database.Find(id.Handle.Value);
            if (obj.IsErased)
            {
                throw new InvalidOperationException("eWasErased");
            }
            if (mode == OpenMode.ForWrite && id.Database.LockCount == 0)
            {
                throw new InvalidOperationException("eLockViolation");
            }
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            database.Add(obj);
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }

        public Handle Handle => ObjectId.Handle;

        public Database Database => ObjectId.Database;

        public ObjectId ExtensionDictionary { get; private set; }

        public bool IsErased { get; private set; }

        public void CreateExtensionDictionary()
        {
            if (ExtensionDictionary.IsNull)
            {
                ExtensionDictionary = Database.Add(new DBDictionary());
            }
        }

        /// <summary>
        /// Nothing here checks the open mode, so an object opened only for read can be erased;
        /// AutoCAD throws eNotOpenForWrite.
        /// </summary>
        public void Erase()
        {
            IsErased = true;
        }
    }

    public abstract class Entity : DBObject
    {
        public virtual void TransformBy(Matrix3d transform)
        {
            // Only Polyline overrides this, so other entities, Line included, throw here, while
            // AutoCAD transforms any entity.
            throw new NotSupportedException(GetType().Name + " is not moved here.");
        }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(Database.Add(entity));
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return entities.Where(id => !id.IsErased).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key)
        {
            return entries.ContainsKey(key);
        }

        public ObjectId GetAt(string key)
        {
            return entries[key];
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            entries[key] = Database.Add(value);
            return value.ObjectId;
        }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct TypedValue
    {
        /// <summary>
        /// The type code is dropped and there is no TypeCode property, unlike AutoCAD's TypedValue.
        /// </summary>
        public TypedValue(int typeCode, object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class ResultBuffer
    {
        private readonly TypedValue[] values;

        public ResultBuffer(params TypedValue[] values)
        {
            this.values = values;
        }

        public TypedValue[] AsArray()
        {
            return (TypedValue[])values.Clone();
        }
    }

    public class Line : Entity
    {
        private const double Tolerance = 1e-9;

        public Line(Point3d startPoint, Point3d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        /// <summary>
        /// Adds the points where this line and another line meet within both of their lengths.
        /// </summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // Only a Line with a Line is handled here, and the intersect type and markers are
            // ignored; AutoCAD intersects other entity types too and uses the intersect type to
            // extend operands.
            Line other = entityPointer as Line ?? throw new NotSupportedException("Only lines are intersected here.");
            Vector3d d1 = EndPoint - StartPoint;
            Vector3d d2 = other.EndPoint - other.StartPoint;
            Vector3d r = other.StartPoint - StartPoint;
            Vector3d cross = d1.CrossProduct(d2);
            double denominator = cross.DotProduct(cross);
            if (denominator <= Tolerance * Tolerance)
            {
                // Parallel lines meet only where an end point of one lies on the other.
                foreach (Point3d p in new[] { other.StartPoint, other.EndPoint })
                {
                    if (Contains(p))
                    {
                        points.Add(p);
                    }
                }
                return;
            }
            if (Math.Abs(r.DotProduct(cross)) > Tolerance * Math.Sqrt(denominator))
            {
                return; // skew lines
            }
            double t = r.CrossProduct(d2).DotProduct(cross) / denominator;
            double u = r.CrossProduct(d1).DotProduct(cross) / denominator;
            if (t >= -Tolerance && t <= 1 + Tolerance && u >= -Tolerance && u <= 1 + Tolerance)
            {
                points.Add(StartPoint + t * d1);
            }
        }

        private bool Contains(Point3d p)
        {
            Vector3d d = EndPoint - StartPoint;
            Vector3d v = p - StartPoint;
            double t = v.DotProduct(d) / d.DotProduct(d);
            return t >= -Tolerance && t <= 1 + Tolerance && (StartPoint + t * d).IsEqualTo(p);
        }
    }

    public class Polyline : Entity
    {
        private readonly List<Point2d> vertices = new List<Point2d>();

        public bool Closed { get; set; }

        public double Elevation { get; set; }

        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            // Bulge and widths are ignored, so every segment stays straight; AutoCAD stores them,
            // and a nonzero bulge makes an arc.
            vertices.Insert(index, point);
        }

        /// <summary>
        /// Moves the vertices. Here a polyline stays parallel to the XY plane, at the elevation
        /// that its vertices reach.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            double elevation = Elevation;
            for (int i = 0; i < vertices.Count; i++)
            {
                Point3d p = new Point3d(vertices[i].X, vertices[i].Y, elevation).TransformBy(transform);
                vertices[i] = new Point2d(p.X, p.Y);
                Elevation = p.Z;
            }
        }
    }
}
