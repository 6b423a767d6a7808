using System.Collections.Generic;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// The selected spaces and the air devices whose instances they hold.
    /// </summary>
    public class SpaceProject
    {
        public List<Space> SpaceList { get; set; } = new List<Space>();

        public List<AirDevice> AirDevices { get; set; } = new List<AirDevice>();
    }
}
