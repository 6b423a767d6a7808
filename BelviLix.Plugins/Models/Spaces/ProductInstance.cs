using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// One placed product: the drawing object (Id), its product family and variant, and its place.
    /// </summary>
    public class ProductInstance
    {
        public enum OperationType
        {
            None
        }

        public string Id { get; set; }

        public string UserCode { get; set; }

        public string FamilyId { get; set; }

        public string VariantId { get; set; }

        public string SystemId { get; set; }

        public OperationType Operation { get; set; }

        public bool Deleted { get; set; }

        public Point3D Position { get; set; }

        public Point3D Direction { get; set; }

        public Point3D Normal { get; set; }
    }
}
