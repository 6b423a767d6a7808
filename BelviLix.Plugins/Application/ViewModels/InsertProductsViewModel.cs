using System.Collections.Generic;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Ventilation;

namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// What the insert products view shows: the selected spaces with their product instances.
    /// </summary>
    public class InsertProductsViewModel
    {
        public InsertProductsViewModel(SpaceProject project, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> coolingAndHeatingSystems,
            InsertProductsViewConfig config, List<BelviLixProjectSystem> selectedSystems, PlatformSettings settings)
        {
            Spaces = project.SpaceList;
        }

        public List<Space> Spaces { get; }
    }
}
