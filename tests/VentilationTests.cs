/*
 * Tests VentilationACADService, Utils and QPDManager with MagiComUtils on drawn device parts.
 * DrawDevice adds a product of the given class to the current project and draws a device part that
 * carries a variant ID. The service turns that part back into an AirDevice of the matching
 * subclass. The last test builds a temporary database from a device and checks what the host adds
 * to the project.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Interop;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Utilities.XMLSerialization;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    public class VentilationTests : DrawingTests
    {
        private readonly VentilationACADService service = new VentilationACADService();

        private string DrawDevice(string className, string productId, string variantId)
        {
            // Every call adds a product, so a test that draws several parts adds one product per
            // part.
            Project.Current.Products.Add(new Product { Id = productId, ClassName = className });
            return host.CreatePart("EWAPART_DEVICE", className, productId, new Dictionary<string, string> { { "/part/variant/id", variantId } }, new string[0],
                Point3d.Origin, new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
        }

        [Fact]
        public void GetActiveVariantGivesThePartsVariantAndAddsItWhenMissing()
        {
            AirDeviceVariant known = new AirDeviceVariant { ID = "V1" };
            AirDevice device = new AirDevice { ID = "F1", Class = "dSupplyType", Variants = { known } };

            // V1 is already in Variants, so the same object comes back; V2 is not, so a new
            // variant is created and appended after V1.
            Assert.Same(known, service.GetActiveVariant(ref device, DrawDevice("dSupplyType", "F1", "V1")));
            AirDeviceVariant added = service.GetActiveVariant(ref device, DrawDevice("dSupplyType", "F1", "V2"));

            Assert.Equal("V2", added.ID);
            Assert.Equal(new[] { known, added }, device.Variants);
        }

        [Fact]
        public void HandleMcDatabaseProductBuildsTheDeviceOfThePartsClassAndNullForNoAirDevice()
        {
            // The part's class CoolingbeamType gives a ClimateBeam that carries the part's product
            // ID, class and single variant.
            AirDevice device = service.HandleMcDatabaseProduct(DrawDevice("CoolingbeamType", "F7", "V7"));

            Assert.IsType<ClimateBeam>(device);
            Assert.Equal("F7", device.ID);
            Assert.Equal("CoolingbeamType", device.Class);
            Assert.Equal("V7", Assert.Single(device.Variants).ID);
            Assert.IsType<FireDamper>(service.HandleMcDatabaseProduct(DrawDevice("dFireDamperType", "F8", "V8")));
            // A part of class Pipe with no product ID gives null.
            Assert.Null(service.HandleMcDatabaseProduct(DrawDevice("Pipe", null, "")));
        }

        [Theory]
        [InlineData(typeof(ClimateBeam))]
        [InlineData(typeof(FlowDamper))]
        [InlineData(typeof(FireDamper))]
        [InlineData(typeof(AirDevice))]
        public void DeserializeToProductGivesTheClassTheXmlNames(System.Type deviceType)
        {
            AirDevice device = (AirDevice)System.Activator.CreateInstance(deviceType);
            device.ID = "F3";
            // The object is serialized as its runtime subclass, and DeserializeToProduct must
            // recover that subclass from the XML alone.
            string xml = XmlSerializeUtils.SerializeObject(device);

            AirDevice product = Utils.DeserializeToProduct(xml);

            Assert.IsType(deviceType, product);
            Assert.Equal("F3", product.ID);
        }

        [Fact]
        public void HostAddsTheAirDeviceFromTheTemporaryDatabase()
        {
            AirDevice device = new ClimateBeam { ID = "F5", Class = "CoolingBeamType", Variants = { new AirDeviceVariant { ID = "V51" }, new AirDeviceVariant { ID = "V52" } } };
            QPDManager.CreateTempDatabase(ref device);
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();

            // V59 is not in the database and gives 1; V52 is in it and gives 0. Afterwards the
            // project holds a single product F5 that lists both database variants, V51 and V52.
            Assert.Equal(1, magiCom.AddDeviceToBelviLixProject(device.QpdTempFileName, "CoolingBeamType", "CB-1", "F5", "V59"));
            Assert.Equal(0, magiCom.AddDeviceToBelviLixProject(device.QpdTempFileName, "CoolingBeamType", "CB-1", "F5", "V52"));
            // The temporary database is deleted before the checks, and the last assert confirms
            // the file is gone.
            QPDManager.DeleteTempDatabase(device.QpdTempFileName);

            Product product = Assert.Single(Project.Current.Products);
            Assert.Equal("F5", product.Id);
            Assert.Equal(new[] { "V51", "V52" }, product.Variants);
            Assert.False(File.Exists(device.QpdTempFileName));
        }
    }
}
