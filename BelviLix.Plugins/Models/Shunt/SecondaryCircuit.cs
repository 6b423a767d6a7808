/*
 * Secondary side of a shunt; Shunt.DeltaT parses its text temperatures, and flow is in l/s.
 */
namespace BelviLix.Plugins.Models.Shunt
{
    public class SecondaryCircuit
    {
        public string SystemId1 { get; set; }

        public string TempSupply { get; set; }

        public string TempReturn { get; set; }

        public double Flow_ls { get; set; }

        public double PressureDrop_pa { get; set; }
    }
}
