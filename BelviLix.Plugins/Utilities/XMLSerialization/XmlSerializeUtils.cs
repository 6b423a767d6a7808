using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Utilities.XMLSerialization
{
    public static class XmlSerializeUtils
    {
        /// <summary>
        /// The object as XML of its own class, whose name is the root element.
        /// </summary>
        public static string SerializeObject<T>(T obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
