// Stand-in for the BelviLix host (see Project.cs): loaded into the AutoCAD stand-in before the
// plug-ins, it opens the sample project that lies beside it, so that the plug-ins' commands have
// a project to work on.
using System;
using System.IO;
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
        }

        public void Terminate()
        {
        }
    }
}
