/*
 * Shunt unit data. A new shunt starts with empty circuit and valve objects, so it can be filled
 * field by field.
 */
using System.Globalization;

namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// A shunt unit as exchanged with the calculation program and stored in the drawing.
    /// </summary>
    public class Shunt
    {
        public enum DeltaTMode
        {
            Sizing
        }

        public string ProductID { get; set; }

        public string UserCode { get; set; }

        public string Handle { get; set; }

        public string QpdFileName { get; set; }

        public string PluginVersion { get; set; }

        public int CalcStatus { get; set; }

        public PrimaryCircuit PrimCircuit { get; set; } = new PrimaryCircuit();

        public SecondaryCircuit SecCircuit { get; set; } = new SecondaryCircuit();

        public Valve CValve { get; set; } = new Valve();

        public Valve BValve { get; set; } = new Valve();

        /// <summary>
        /// Secondary supply temperature minus secondary return temperature.
        /// </summary>
        public double DeltaT()
        {
            // Parses with the invariant culture, so the decimal separator is always a dot whatever
            // the system locale. Supply "60" and return "40" give 20, and a null temperature
            // throws.
            return double.Parse(SecCircuit.TempSupply, CultureInfo.InvariantCulture) - double.Parse(SecCircuit.TempReturn, CultureInfo.InvariantCulture);
        }

        public string LengthLimitedProductID(int maxLength)
        {
            // Cuts to the first maxLength characters: "ABCDEFG" with 4 gives "ABCD"; null or
            // shorter IDs come back unchanged.
            return ProductID != null && ProductID.Length > maxLength ? ProductID.Substring(0, maxLength) : ProductID;
        }
    }
}
