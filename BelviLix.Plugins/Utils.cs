/*
 * Rebuilds an AirDevice of the right subclass from XmlSerializeUtils output, choosing by the root
 * element's local name, which that serializer takes from the runtime class.
 */
using System.Xml.Linq;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Utilities.XMLSerialization;

namespace BelviLix.Plugins
{
    public static class Utils
    {
        /// <summary>
        /// The air device in the XML, of the class that its root element names.
        /// </summary>
        public static AirDevice DeserializeToProduct(string xml)
        {
            switch (XDocument.Parse(xml).Root.Name.LocalName)
            {
                case nameof(ClimateBeam):
                    return XmlSerializeUtils.DeserializeObject<ClimateBeam>(xml);
                case nameof(FlowDamper):
                    return XmlSerializeUtils.DeserializeObject<FlowDamper>(xml);
                case nameof(FireDamper):
                    return XmlSerializeUtils.DeserializeObject<FireDamper>(xml);
                // Other roots, AirDevice included, go to the base type; an unexpected root makes
                // XmlSerializer throw.
                default:
                    return XmlSerializeUtils.DeserializeObject<AirDevice>(xml);
            }
        }
    }
}
