namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// The room's settings, stored beside each device placed in it.
    /// </summary>
    public class RoomSettings
    {
    }
}
