// Stand-in for the BelviLix host's damper commands (see Project.cs): FLOWDAMPERX and FIREDAMPERX
// ask for the product ID, the user code and the insertion point, and insert a damper of that
// product, which must have been added to the project, with the variant it was last added for
// (else its first variant) and an empty system ID, as the stand-in has no ducts.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace BelviLix.Interop
{
    public class Commands
    {
        [CommandMethod("FLOWDAMPERX")]
        public void InsertFlowDamper()
        {
            InsertDamper("dFlowDamperType", "EWAPART_FLOW_DAMPER");
        }

        [CommandMethod("FIREDAMPERX")]
        public void InsertFireDamper()
        {
            InsertDamper("dFireDamperType", "EWAPART_FIRE_DAMPER");
        }

        private static void InsertDamper(string className, string typeDefine)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult productId = editor.GetString("\nProduct ID");
            PromptResult userCode = productId.Status == PromptStatus.OK ? editor.GetString("\nUser code") : productId;
            PromptPointResult point = userCode.Status == PromptStatus.OK ? editor.GetPoint("\nInsertion point") : null;
            if (point?.Status != PromptStatus.OK)
            {
                return;
            }
            Product product = Project.Current?.Products.Find(p => p.Id == productId.StringResult && string.Equals(p.ClassName, className, StringComparison.OrdinalIgnoreCase));
            if (product == null)
            {
                editor.WriteMessage("\nThe product " + productId.StringResult + " is not in the project.");
                return;
            }
            Dictionary<string, string> attributes = new Dictionary<string, string>
            {
                { "/part/usercode", userCode.StringResult },
                { "/part/variant/id", product.RequestedVariant ?? product.Variants.FirstOrDefault() ?? product.Id },
                { "/part/system/id", string.Empty }
            };
            new BelviLixInterface().CreatePart(typeDefine, product.ClassName, product.Id, attributes, new string[0], point.Value.TransformBy(editor.CurrentUserCoordinateSystem),
                new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
        }
    }
}
