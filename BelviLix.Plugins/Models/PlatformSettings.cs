namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// Settings of the platform the plugin runs on, handed to the product views.
    /// </summary>
    public class PlatformSettings
    {
    }
}
