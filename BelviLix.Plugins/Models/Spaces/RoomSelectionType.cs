/*
 * Three selection kinds with implicit values 0, 1 and 2.
 */
namespace BelviLix.Plugins.Models.Spaces
{
    public enum RoomSelectionType
    {
        RoomSelection,
        AreaSelection,
        PolygonSelection
    }
}
