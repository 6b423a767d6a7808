// Stand-in for the BelviLix host, the AutoCAD add-on whose project the plug-ins work on: the
// open project (its version, its heating, cooling and ventilation systems, the products added
// to it and the parts its file holds) and its parts, kept as objects of the AutoCAD stand-in's
// drawing. It computes no flows or pressures: a part's values are the attributes written to
// it (see Part.cs).
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Interop
{
    public class ProjectSystem
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Type { get; set; }

        [XmlAttribute]
        public double Temp1 { get; set; }

        [XmlAttribute]
        public double Temp2 { get; set; }
    }

    /// <summary>
    /// A product added to the project from a QPD file, with its variants.
    /// </summary>
    public class Product
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string ClassName { get; set; }

        public List<string> Variants { get; set; } = new List<string>();

        /// <summary>
        /// The variant that the product was last added for, when it was added for a variant.
        /// </summary>
        public string RequestedVariant { get; set; }
    }

    public class PartAttribute
    {
        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// A part that the project file holds, such as a pipe, drawn when the project opens.
    /// </summary>
    public class ProjectPart
    {
        [XmlAttribute]
        public string TypeDefine { get; set; }

        [XmlAttribute]
        public string ClassName { get; set; }

        [XmlAttribute]
        public double X { get; set; }

        [XmlAttribute]
        public double Y { get; set; }

        [XmlElement("Attribute")]
        public List<PartAttribute> Attributes { get; set; } = new List<PartAttribute>();
    }

    public class Project
    {
        /// <summary>
        /// The open project; null when none is open.
        /// </summary>
        public static Project Current { get; set; }

        [XmlAttribute]
        public int Version { get; set; }

        [XmlArrayItem("System")]
        public List<ProjectSystem> Heating { get; set; } = new List<ProjectSystem>();

        [XmlArrayItem("System")]
        public List<ProjectSystem> Cooling { get; set; } = new List<ProjectSystem>();

        [XmlArrayItem("System")]
        public List<ProjectSystem> Ventilation { get; set; } = new List<ProjectSystem>();

        public List<Product> Products { get; set; } = new List<Product>();

        [XmlArrayItem("Part")]
        public List<ProjectPart> Parts { get; set; } = new List<ProjectPart>();

        public static Project Open(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
            {
                return Current = (Project)new XmlSerializer(typeof(Project)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The systems of a kind: "heating", "cooling" or "ventilation".
        /// </summary>
        public List<ProjectSystem> GetSystems(string kind)
        {
            switch (kind.ToLowerInvariant())
            {
                case "heating":
                    return Heating;
                case "cooling":
                    return Cooling;
                case "ventilation":
                    return Ventilation;
                default:
                    throw new KeyNotFoundException("No system kind " + kind);
            }
        }
    }
}
