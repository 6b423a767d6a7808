using System.Collections.Generic;

namespace BelviLix.Plugins.Utilities.Input
{
    /// <summary>
    /// The shunt units sent to the calculation program in one recalculation.
    /// </summary>
    public class Shunts : List<Models.Shunt.Shunt>
    {
    }
}
