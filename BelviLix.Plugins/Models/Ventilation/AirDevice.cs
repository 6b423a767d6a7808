using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// An air device product (family) with its variants, as stored in the drawing and in the QPD file.
    /// </summary>
    public class AirDevice
    {
        public string ID { get; set; }

        public string Class { get; set; }

        public string QpdTempFileName { get; set; }

        public List<AirDeviceVariant> Variants { get; set; } = new List<AirDeviceVariant>();
    }
}
