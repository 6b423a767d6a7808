// Stand-in for the BelviLix host (see Project.cs): loaded into the AutoCAD stand-in before the
// plug-ins, it opens the sample project that lies beside it and draws the parts the project
// holds, printing their handles, so that the plug-ins' commands have a project to work on.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace BelviLix.Interop
{
    public class HostApplication : IExtensionApplication
    {
        private const string SampleProjectFileName = "BelviLixSampleProject.xml";

        public void Initialize()
        {
            string fileName = Path.Combine(Path.GetDirectoryName(typeof(HostApplication).Assembly.Location), SampleProjectFileName);
            Project project = Project.Open(fileName);
            Console.WriteLine("BelviLix project " + fileName + " opened, version " + project.Version + ".");
            foreach (ProjectPart part in project.Parts)
            {
                string handle = new BelviLixInterface().CreatePart(part.TypeDefine, part.ClassName, null, part.Attributes.ToDictionary(a => a.Path, a => a.Value), new string[0],
                    new Point3d(part.X, part.Y, 0), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
                Console.WriteLine("Part " + part.ClassName + " drawn, handle " + handle + ": " + string.Join(", ", part.Attributes.Select(a => a.Path + " = " + a.Value)));
            }
        }

        public void Terminate()
        {
        }
    }
}
