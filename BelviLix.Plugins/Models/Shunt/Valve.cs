/*
 * One shunt valve's kv values and pressure limits, with pressures in Pa.
 */
namespace BelviLix.Plugins.Models.Shunt
{
    public class Valve
    {
        public enum Types
        {
            ControlAndBalancing,
            Adjustable,
            PressureIndependent
        }

        /// <summary>
        /// Stored as an int, not as Types; the enum's members are 0, 1 and 2 in order.
        /// </summary>
        public int Type { get; set; }

        public double KV { get; set; }

        public double KVSMax { get; set; }

        public double KVSMin { get; set; }

        public double DPMin_Pa { get; set; }

        public double DPMax_Pa { get; set; }

        public double KvForMinDp { get; set; }

        public double KvForMaxDp { get; set; }
    }
}
