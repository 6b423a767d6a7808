/*
 * Abstract platform operations on rooms and the air devices in them. SpaceSelection gathers rooms
 * into a SpaceProject, with options for a single room only, a selection type and a room height.
 * Placing, updating and replacing return a string and receive the VentilationService for product
 * work. Deleting and showing the insert products view return a bool, and the view's extra
 * arguments default to null.
 */
using System.Collections.Generic;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// The platform's side of the space commands: selecting rooms and placing, updating,
    /// replacing and deleting the devices in them.
    /// </summary>
    public abstract class SpaceService
    {
        public abstract SpaceProject SpaceSelection(string prompt, bool singleOnly = false, RoomSelectionType selType = RoomSelectionType.RoomSelection, double roomHeight = 0);

        public abstract string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService);

        public abstract string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService, Space space);

        public abstract string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService);

        public abstract bool DeleteDevice(Space space, ProductInstance productInstance);

        public abstract bool ShowInsertProductsView(SpaceProject customerSpaceProject, object viewConfig = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null);
    }
}
