namespace BelviLix.Plugins
{
    /// <summary>
    /// A system of the BelviLix project (heating, cooling or ventilation) with its two temperatures.
    /// </summary>
    public class BelviLixProjectSystem
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public int SystemTypeID { get; set; }

        public double Temp1 { get; set; }

        public double Temp2 { get; set; }
    }
}
