using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.AutoCAD.Ventilation
{
    /// <summary>
    /// Air devices as BelviLix parts in the AutoCAD drawing.
    /// </summary>
    public class VentilationACADService : VentilationService
    {
        private readonly MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();

        /// <summary>
        /// The device's variant that the part names; a variant the device does not have yet is
        /// added to it.
        /// </summary>
        public AirDeviceVariant GetActiveVariant(ref AirDevice airDevice, string handle)
        {
            string variantId = magiCom.GetPartAttribute<string>(handle, "/part/variant/id");
            AirDeviceVariant variant = airDevice.Variants.Find(v => v.ID == variantId);
            if (variant == null)
            {
                variant = new AirDeviceVariant { ID = variantId };
                airDevice.Variants.Add(variant);
            }
            return variant;
        }

        /// <summary>
        /// The air device of a part placed from a product database, without stored XML: of the
        /// class the part's product class tells, with the part's variant. Null when the part is no
        /// air device.
        /// </summary>
        public AirDevice HandleMcDatabaseProduct(string handle)
        {
            string className = magiCom.GetPartAttribute<string>(handle, "/part/class");
            AirDevice device;
            switch (MagiDefines.GetTypeDefineByQPDClassName(className))
            {
                case null:
                    return null;
                case "EWAPART_CHILLED_BEAM":
                    device = new ClimateBeam();
                    break;
                case "EWAPART_FLOW_DAMPER":
                    device = new FlowDamper();
                    break;
                case "EWAPART_FIRE_DAMPER":
                    device = new FireDamper();
                    break;
                default:
                    device = new AirDevice();
                    break;
            }
            device.ID = magiCom.GetPartAttribute<string>(handle, "/part/product/id");
            device.Class = className;
            GetActiveVariant(ref device, handle);
            return device;
        }

        /// <summary>
        /// The handle of the newest object drawn after the given one that has the user code, or
        /// an empty text when there is none.
        /// </summary>
        public string GetHandleOfInsertedProduct(ObjectId lastObjectId, AirDevice airDevice, string userCode)
        {
            Database db = ACADUtils.ActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId id in space.Reverse().TakeWhile(id => lastObjectId.IsNull || id.Handle.Value > lastObjectId.Handle.Value))
                {
                    try
                    {
                        if (magiCom.GetPartAttribute<string>(id.Handle.ToString(), "/part/usercode") == userCode)
                        {
                            return id.Handle.ToString();
                        }
                    }
                    catch (Exception)
                    {
                        // Not a part, or a part without a user code.
                    }
                }
            }
            return string.Empty;
        }
    }
}
