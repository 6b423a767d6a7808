using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Helpers on the active AutoCAD document; those that write lock it.
    /// </summary>
    public static class ACADUtils
    {
        /// <summary>
        /// Read anew on each use, so every helper acts on whichever document is active at the
        /// moment of the call.
        /// </summary>
        internal static Document ActiveDocument => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// A point given in the current UCS, in world coordinates.
        /// </summary>
        public static Point3D TransformByUCS(Point3D point)
        {
            Point3d wcs = new Point3d(point.X, point.Y, point.Z).TransformBy(ActiveDocument.Editor.CurrentUserCoordinateSystem);
            return new Point3D(wcs.X, wcs.Y, wcs.Z);
        }

        /// <summary>
        /// A direction given in the current UCS, in world coordinates.
        /// </summary>
        public static Vector3D TransformByUCS(Vector3D vector)
        {
            // A vector is turned by the UCS axes but not moved by the UCS origin; with the origin
            // at (10,0,0) and unturned axes, (1,0,0) stays (1,0,0).
            Vector3d wcs = new Vector3d(vector.X, vector.Y, vector.Z).TransformBy(ActiveDocument.Editor.CurrentUserCoordinateSystem);
            return new Vector3D(wcs.X, wcs.Y, wcs.Z);
        }

        /// <summary>
        /// Asks the user to select objects and gives their handles.
        /// </summary>
        public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal returnValue)
        {
            AcadHandlesList handles = new AcadHandlesList();
            PromptSelectionResult result = ActiveDocument.Editor.GetSelection(new PromptSelectionOptions { MessageForAdding = prompt });
            switch (result.Status)
            {
                case PromptStatus.OK:
                    foreach (ObjectId id in result.Value.GetObjectIds())
                    {
                        // Handles are written as hexadecimal text, the form GetObjectId parses
                        // back.
                        handles.Add(id.Handle.ToString());
                    }
                    returnValue = SelectObjectsRetVal.SUCCESS;
                    break;
                case PromptStatus.Cancel:
                    returnValue = SelectObjectsRetVal.CANCELED;
                    break;
                // Any other status, such as an error, counts as failure; the list is then empty,
                // as it is on cancel.
                default:
                    returnValue = SelectObjectsRetVal.FAILED;
                    break;
            }
            return handles;
        }

        /// <summary>
        /// All entities are erased in one transaction. Any failure leaves it uncommitted, so none
        /// is erased and false is returned. An empty list commits nothing and gives true.
        /// </summary>
        public static bool DeleteEntities(List<Entity> entities)
        {
            try
            {
                using (ActiveDocument.LockDocument())
                using (Transaction tr = ActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (Entity entity in entities)
                    {
                        tr.GetObject(entity.ObjectId, OpenMode.ForWrite).Erase();
                    }
                    tr.Commit();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeleteObject(string handle)
        {
            try
            {
                using (ActiveDocument.LockDocument())
                using (Transaction tr = ActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // A handle that is not hexadecimal text throws here, which gives false.
                    tr.GetObject(GetObjectId(handle), OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The entity drawn last, or a null id in an empty drawing.
        /// </summary>
        public static ObjectId GetLastObjectId()
        {
            PromptSelectionResult result = ActiveDocument.Editor.SelectLast();
            // SelectLast gives at most the one newest entity, so only the first id is taken.
            return result.Status == PromptStatus.OK ? result.Value.GetObjectIds()[0] : ObjectId.Null;
        }

        internal static ObjectId GetObjectId(string handle)
        {
            // The handle is read as hexadecimal, e.g. "2F" is 47; any other text throws
            // FormatException.
            return ActiveDocument.Database.GetObjectId(false, new Handle(long.Parse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture)), 0);
        }
    }
}
