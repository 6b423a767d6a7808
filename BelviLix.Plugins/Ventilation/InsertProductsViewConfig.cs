namespace BelviLix.Plugins.Ventilation
{
    /// <summary>
    /// How a customer's plugin configures the insert products view.
    /// </summary>
    public class InsertProductsViewConfig
    {
    }
}
