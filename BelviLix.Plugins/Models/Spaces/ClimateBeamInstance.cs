/*
 * A placed climate beam, adding cooling and heating power and the project systems that supply
 * them.
 */
namespace BelviLix.Plugins.Models.Spaces
{
    public class ClimateBeamInstance : AirDeviceInstance
    {
        public double CoolingPower { get; set; }

        public double HeatingPower { get; set; }

        public BelviLixProjectSystem CoolingSystem { get; set; }

        public BelviLixProjectSystem HeatingSystem { get; set; }
    }
}
