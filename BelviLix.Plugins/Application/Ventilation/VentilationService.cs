namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// The platform's ventilation product services, handed to the space service's device operations.
    /// </summary>
    public abstract class VentilationService
    {
    }
}
