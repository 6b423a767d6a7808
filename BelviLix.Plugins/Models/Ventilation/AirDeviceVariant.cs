/*
 * One entry of AirDevice.Variants; QPDManager writes its ID as a VariantId.
 */
namespace BelviLix.Plugins.Models.Ventilation
{
    public class AirDeviceVariant
    {
        public string ID { get; set; }
    }
}
