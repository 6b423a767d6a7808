/*
 * Holds a start and an end point as WPF Point3D values.
 */
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Models.Spaces
{
    public class SpaceCurve
    {
        public Point3D StartPoint { get; set; }

        public Point3D EndPoint { get; set; }
    }
}
