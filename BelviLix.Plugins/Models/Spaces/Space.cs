using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// A room: its outline, its height and the products inside it.
    /// </summary>
    public class Space
    {
        public double Height { get; set; }

        public List<SpaceCurve> Curves { get; set; } = new List<SpaceCurve>();

        public List<ProductInstance> ProductInstances { get; set; } = new List<ProductInstance>();

        public RoomSettings RoomSettings { get; set; } = new RoomSettings();
    }
}
