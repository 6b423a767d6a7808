using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Lets the user place drawn objects.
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
            Autodesk.AutoCAD.ApplicationServices.Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptPointResult result = document.Editor.GetPoint(new PromptPointOptions("\nSpecify the insertion point")
            {
                BasePoint = new Point3d(basePoint.X, basePoint.Y, basePoint.Z),
                UseBasePoint = true
            });
            if (result.Status != PromptStatus.OK)
            {
                return JigglingResult.CANCEL;
            }
            Matrix3d move = Matrix3d.Displacement(new Vector3d(result.Value.X - basePoint.X, result.Value.Y - basePoint.Y, 0));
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
    }
}
