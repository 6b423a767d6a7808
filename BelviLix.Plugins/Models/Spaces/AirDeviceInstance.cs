/*
 * A placed air device with its air flow and pressure drop.
 */
namespace BelviLix.Plugins.Models.Spaces
{
    public class AirDeviceInstance : ProductInstance
    {
        public double AirFlow { get; set; }

        public double PressureDrop { get; set; }
    }
}
