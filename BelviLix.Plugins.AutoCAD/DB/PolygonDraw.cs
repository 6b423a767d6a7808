using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.AutoCAD.Utils;

namespace BelviLix.Plugins.AutoCAD.DB
{
    /// <summary>
    /// Lets the user draw a polygon point by point.
    /// </summary>
    public class PolygonDraw
    {
        /// <summary>
        /// The lines drawn between neighbouring points, the closing line last.
        /// </summary>
        public List<Entity> LineEntities { get; } = new List<Entity>();

        /// <summary>
        /// Asks for points in the current UCS until the user ends, drawing a line from each point
        /// to the next and, for three points or more, from the last back to the first. Gives the
        /// points in world coordinates; when the user cancels, the lines drawn so far are erased
        /// and no points are given.
        /// </summary>
        public List<Point3D> StartPolygonDraw(string prompt)
        {
            Document document = ACADUtils.ActiveDocument;
            List<Point3d> points = new List<Point3d>();
            PromptPointOptions options = new PromptPointOptions("\n" + prompt) { AllowNone = true };
            while (true)
            {
                PromptPointResult result = document.Editor.GetPoint(options);
                if (result.Status == PromptStatus.Cancel)
                {
                    ACADUtils.DeleteEntities(LineEntities);
                    LineEntities.Clear();
                    return new List<Point3D>();
                }
                if (result.Status != PromptStatus.OK)
                {
                    break;
                }
                Point3d point = result.Value.TransformBy(document.Editor.CurrentUserCoordinateSystem);
                if (points.Count > 0)
                {
                    DrawLine(document, points[points.Count - 1], point);
                }
                points.Add(point);
                // The next point is asked from this one, given as the user gave it, in the UCS.
                options.BasePoint = result.Value;
                options.UseBasePoint = true;
            }
            if (points.Count > 2)
            {
                DrawLine(document, points[points.Count - 1], points[0]);
            }
            return points.ConvertAll(p => new Point3D(p.X, p.Y, p.Z));
        }

        private void DrawLine(Document document, Point3d start, Point3d end)
        {
            Database database = document.Database;
            using (document.LockDocument())
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                Line line = new Line(start, end);
                ((BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                LineEntities.Add(line);
            }
        }
    }
}
