/*
 * An AirDevice subtype; Utils.DeserializeToProduct picks it by its XML root name.
 */
namespace BelviLix.Plugins.Models.Ventilation
{
    public class ClimateBeam : AirDevice
    {
    }
}
