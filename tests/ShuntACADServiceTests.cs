/*
 * Tests ShuntACADService and ShuntACADApplication on a new drawing set up by DrawingTests. A shunt
 * is drawn as a part linked to systems H1 and H2, and the service writes to it or reads from it.
 * The test checks the part's attributes through the host and the shunt XML kept in an xrecord
 * under the plugin name. System lists come from MagiComUtils, and the expected temperatures are
 * those of the two heating systems the base class puts in the project.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Interop;
using BelviLix.Plugins.AutoCAD.Shunt;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Utilities.XMLSerialization;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    public class ShuntACADServiceTests : DrawingTests
    {
        /// <summary>
        /// The service is built with this name, and the xrecord is written and read back under the
        /// same name.
        /// </summary>
        private const string PluginName = "Test plugin";
        private readonly ShuntACADService service = new ShuntACADService(PluginName);

        private string DrawShunt(Dictionary<string, string> attributes)
        {
            // Draws a shunt-station part with no product ID at the origin, linked to both heating
            // systems. The returned handle identifies the part in every later call.
            return host.CreatePart("EWAPART_SHUNT", "hShuntStationType", null, attributes, new[] { "H1", "H2" }, Point3d.Origin, new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
        }

        /// <summary>
        /// Each case gives the existing unit's valve type, one path that must stay unwritten, and
        /// path=value pairs that must be written. The updated type differs from the existing one in
        /// every case. So the written set follows the existing type: ControlAndBalancing writes KV
        /// 1.6 and the balancing valve's 2.1 and 2.2, while PressureIndependent writes DPMin_Pa and
        /// DPMax_Pa.
        /// </summary>
        [Theory]
        [InlineData(Valve.Types.ControlAndBalancing, Valve.Types.Adjustable, "/part/shunt/controlvalve/kv/dpmin", "/part/shunt/controlvalve/kv=1.6", "/part/shunt/balancingvalve/kv/dpmin=2.1", "/part/shunt/balancingvalve/kv/dpmax=2.2")]
        [InlineData(Valve.Types.Adjustable, Valve.Types.PressureIndependent, "/part/shunt/controlvalve/dpmin/pa", "/part/shunt/controlvalve/kv/dpmin=4.1", "/part/shunt/controlvalve/kv/dpmax=0.9")]
        [InlineData(Valve.Types.PressureIndependent, Valve.Types.ControlAndBalancing, "/part/shunt/controlvalve/kv", "/part/shunt/controlvalve/dpmin/pa=15000", "/part/shunt/controlvalve/dpmax/pa=400000")]
        public void UpdateShuntUnitWritesTheValveAttributesOfTheExistingUnitsTypeAndReplacesItsXml(Valve.Types existingType, Valve.Types updatedType, string notWritten, params string[] written)
        {
            // The part starts with no attributes, so a KeyNotFoundException from GetAttribute
            // shows that a path was never written.
            string handle = DrawShunt(new Dictionary<string, string>());
            // An old XML record is stored first, so the final check shows it was replaced.
            XDataUtils.SetXrecord(handle, PluginName, "shuntAsXML", "<old />");
            Shunt existing = new Shunt { Handle = handle, CValve = new Valve { Type = (int)existingType } };
            Shunt updated = new Shunt
            {
                UserCode = "SH-02",
                PrimCircuit = new PrimaryCircuit { DrivingPressure_Pa = 25000, Flow_ls = 0.35 },
                SecCircuit = new SecondaryCircuit { TempSupply = "45", TempReturn = "35.5" },
                CValve = new Valve { Type = (int)updatedType, KV = 1.6, KVSMax = 4.1, KVSMin = 0.9, DPMin_Pa = 15000, DPMax_Pa = 400000 },
                BValve = new Valve { KvForMinDp = 2.1, KvForMaxDp = 2.2 }
            };

            Assert.True(service.UpdateShuntUnit(existing, updated));

            Assert.Equal("SH-02", host.GetAttribute(handle, "/part/usercode"));
            Assert.Equal("25000", host.GetAttribute(handle, "/part/shunt/drivingpressure/min/pa"));
            Assert.Equal("0.35", host.GetAttribute(handle, "/part/shunt/qv_sizing/ls"));
            Assert.Equal("Sizing", host.GetAttribute(handle, "/part/shunt/deltaTmode/id"));
            // This is the secondary supply minus return, 45 − 35.5 = 9.5, written as text.
            Assert.Equal("9.5", host.GetAttribute(handle, "/part/shunt/deltat/c"));
            foreach (string attribute in written)
            {
                // Splitting on '=' gives the path and the expected text; no path or value in the
                // cases contains another '='.
                string[] pathAndValue = attribute.Split('=');
                Assert.Equal(pathAndValue[1], host.GetAttribute(handle, pathAndValue[0]));
            }
            Assert.Throws<KeyNotFoundException>(() => host.GetAttribute(handle, notWritten));
            // The xrecord now deserializes to the updated shunt, with user code SH-02 rather than
            // the old empty element.
            Assert.Equal("SH-02", XmlSerializeUtils.DeserializeObject<Shunt>(XDataUtils.GetXrecord(handle, PluginName, "shuntAsXML")).UserCode);
        }

        [Fact]
        public void ReadPrimaryCircuitDataFromSystemTakesTheFirstChosenSystemsTemperatures()
        {
            List<BelviLixProjectSystem> systems = MagiComUtils.GetMagiComUtilsInstance().GetSystems("heating");

            // The IDs come in the order H2, H1. The circuit takes H2, the first one, with its
            // temperatures 35 and 28 as text, not H1's 70 and 40.
            PrimaryCircuit circuit = service.ReadPrimaryCircuitDataFromSystem(systems, null, new List<string> { "H2", "H1" });

            Assert.Equal("H2", circuit.SystemId1);
            Assert.Equal("35", circuit.TempSupply);
            Assert.Equal("28", circuit.TempReturn);
            // An ID that matches no system gives null rather than a circuit.
            Assert.Null(service.ReadPrimaryCircuitDataFromSystem(systems, null, new List<string> { "H9" }));
        }

        [Fact]
        public void UpdateShuntDataReadsTheValuesBelviLixComputesForTheUnitAndItsSystemsTemperaturesByIndex()
        {
            // The unit's set values are written as an update writes them through MagiComUtils.
            string handle = DrawShunt(new Dictionary<string, string>());
            // The update stores a driving pressure of 31000 and a flow of 0.42 on the part, which
            // UpdateShuntData reads back below.
            Assert.True(service.UpdateShuntUnit(new Shunt { Handle = handle, CValve = new Valve() }, new Shunt
            {
                PrimCircuit = new PrimaryCircuit { DrivingPressure_Pa = 31000, Flow_ls = 0.42 },
                SecCircuit = new SecondaryCircuit { TempSupply = "70", TempReturn = "40" },
                CValve = new Valve(),
                BValve = new Valve()
            }));
            // Only the handle and the system IDs are set. The asserts show pressure and flow
            // coming back from the part, primary temperatures from H2 (35/28), secondary
            // temperatures from H1 (70/40), the secondary flow equal to the primary 0.42, and a
            // pressure drop of 0.
            Shunt shunt = new Shunt { Handle = handle, PrimCircuit = new PrimaryCircuit { SystemId1 = "H2" }, SecCircuit = new SecondaryCircuit { SystemId1 = "H1" } };

            service.UpdateShuntData(ref shunt, MagiComUtils.GetMagiComUtilsInstance().GetSystems("heating"), null);

            Assert.Equal(31000, shunt.PrimCircuit.DrivingPressure_Pa);
            Assert.Equal(0.42, shunt.PrimCircuit.Flow_ls);
            Assert.Equal("35", shunt.PrimCircuit.TempSupply);
            Assert.Equal("28", shunt.PrimCircuit.TempReturn);
            Assert.Equal(0.42, shunt.SecCircuit.Flow_ls);
            Assert.Equal(0, shunt.SecCircuit.PressureDrop_pa);
            Assert.Equal("70", shunt.SecCircuit.TempSupply);
            Assert.Equal("40", shunt.SecCircuit.TempReturn);
        }

        [Fact]
        public void GetHeatingAndCoolingSystemsGivesTheHeatingSystemsAndNull()
        {
            List<BelviLixProjectSystem> systems1 = null;
            List<BelviLixProjectSystem> systems2 = new List<BelviLixProjectSystem>();

            // systems2 goes in as an empty list and comes out null, so the method replaces the
            // caller's value rather than leaving it.
            new ShuntACADApplication(PluginName, "none.log4net").GetHeatingAndCoolingSystems(ref systems1, ref systems2);

            Assert.Equal(new[] { "H1", "H2" }, systems1.ConvertAll(system => system.ID));
            // Index 1 holds H2's 35, which confirms the project order H1, H2.
            Assert.Equal(35, systems1[1].Temp1);
            Assert.Null(systems2);
        }
    }
}
