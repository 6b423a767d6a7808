namespace BelviLix.Plugins.Utilities.Model
{
    /// <summary>
    /// Calculation statuses the calculation program returns with a shunt; 0 means none was set.
    /// </summary>
    public enum ShuntCalcProgStatuses
    {
        DataValid = 1,
        DataValidationSkipped = 2
    }
}
