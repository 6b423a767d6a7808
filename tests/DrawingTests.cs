using Autodesk.AutoCAD.ApplicationServices;
using BelviLix.Interop;

namespace BelviLix.Plugins.Tests
{
    /// <summary>
    /// Each test starts on a new drawing with a BelviLix project of two heating systems.
    /// </summary>
    public abstract class DrawingTests
    {
        protected readonly BelviLixInterface host = new BelviLixInterface();

        protected DrawingTests()
        {
            DocumentCollection documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            documents.MdiActiveDocument = documents.Add(null);
            Project.Current = new Project { Version = 20174100 };
            Project.Current.Heating.Add(new ProjectSystem { Id = "H1", Name = "Radiators", Type = 2, Temp1 = 70, Temp2 = 40 });
            Project.Current.Heating.Add(new ProjectSystem { Id = "H2", Name = "Floor heating", Type = 2, Temp1 = 35, Temp2 = 28 });
        }
    }
}
