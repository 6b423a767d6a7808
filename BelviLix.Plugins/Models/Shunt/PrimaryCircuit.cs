/*
 * Primary side of a shunt: the chosen system, supply and return temperatures as text, pressures in
 * Pa and flow in l/s.
 */
namespace BelviLix.Plugins.Models.Shunt
{
    public class PrimaryCircuit
    {
        public string SystemId1 { get; set; }

        public string TempSupply { get; set; }

        public string TempReturn { get; set; }

        public double DrivingPressure_Pa { get; set; }

        public double Flow_ls { get; set; }

        public double PressureReq_Pa { get; set; }
    }
}
