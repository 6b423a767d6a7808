using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Lets the user place drawn objects. The points the user gives are in the current UCS; the
    /// drawing is written with the document locked.
    /// </summary>
    public static class JigglerUtils
    {
        public enum JigglingResult
        {
            SUCCESS,
            CANCEL
        }

        /// <summary>
        /// Asks for the new place of the base point and moves the objects there in the XY plane,
        /// keeping their elevation.
        /// </summary>
        public static JigglingResult Jigg(AcadHandlesList handles, Point3D basePoint)
        {
            Autodesk.AutoCAD.ApplicationServices.Document document = ACADUtils.ActiveDocument;
            PromptPointResult result = document.Editor.GetPoint(new PromptPointOptions("\nSpecify the insertion point")
            {
                BasePoint = new Point3d(basePoint.X, basePoint.Y, basePoint.Z),
                UseBasePoint = true
            });
            if (result.Status != PromptStatus.OK)
            {
                return JigglingResult.CANCEL;
            }
            Point3d target = result.Value.TransformBy(document.Editor.CurrentUserCoordinateSystem);
            Matrix3d move = Matrix3d.Displacement(new Vector3d(target.X - basePoint.X, target.Y - basePoint.Y, 0));
            using (document.LockDocument())
            using (Transaction tr = document.Database.TransactionManager.StartTransaction())
            {
                foreach (string handle in handles)
                {
                    ((Entity)tr.GetObject(ACADUtils.GetObjectId(handle), OpenMode.ForWrite)).TransformBy(move);
                }
                tr.Commit();
            }
            return JigglingResult.SUCCESS;
        }

        /// <summary>
        /// Asks for two opposite corners of a rectangle and gives its four corners in world
        /// coordinates, or null when the user cancels. The rectangle is drawn as a closed
        /// polyline when drawRectangle is set.
        /// </summary>
        public static List<Point3D> StartRectangularJig(string firstCornerPrompt, string secondCornerPrompt, bool drawRectangle, ref Polyline rectangle)
        {
            Autodesk.AutoCAD.ApplicationServices.Document document = ACADUtils.ActiveDocument;
            PromptPointResult first = document.Editor.GetPoint(new PromptPointOptions("\n" + firstCornerPrompt));
            if (first.Status != PromptStatus.OK)
            {
                return null;
            }
            PromptPointResult second = document.Editor.GetPoint(new PromptPointOptions("\n" + secondCornerPrompt) { BasePoint = first.Value, UseBasePoint = true });
            if (second.Status != PromptStatus.OK)
            {
                return null;
            }
            // The rectangle's sides follow the axes of the UCS in which the corners are given.
            Matrix3d ucs = document.Editor.CurrentUserCoordinateSystem;
            Point3d a = first.Value;
            Point3d c = second.Value;
            Point3d[] ucsCorners = { a, new Point3d(c.X, a.Y, a.Z), new Point3d(c.X, c.Y, a.Z), new Point3d(a.X, c.Y, a.Z) };
            List<Point3D> corners = new List<Point3D>();

            rectangle = new Polyline { Closed = true, Elevation = a.Z };
            for (int i = 0; i < ucsCorners.Length; i++)
            {
                rectangle.AddVertexAt(i, new Point2d(ucsCorners[i].X, ucsCorners[i].Y), 0, 0, 0);
                Point3d corner = ucsCorners[i].TransformBy(ucs);
                corners.Add(new Point3D(corner.X, corner.Y, corner.Z));
            }
            rectangle.TransformBy(ucs);
            if (drawRectangle)
            {
                using (document.LockDocument())
                using (Transaction tr = document.Database.TransactionManager.StartTransaction())
                {
                    ((BlockTableRecord)tr.GetObject(document.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(rectangle);
                    tr.AddNewlyCreatedDBObject(rectangle, true);
                    tr.Commit();
                }
            }
            return corners;
        }
    }
}
