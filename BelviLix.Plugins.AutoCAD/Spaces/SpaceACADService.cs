/*
 * Lets the user outline a room in AutoCAD, either as a rectangle drawn with a jig or as a polygon
 * drawn line by line, and turns the corner points into a Space whose closed outline runs through
 * those points. It then gathers the ventilation products inside that outline via MagiCOM. Products
 * at or below the room height become instances, rebuilt from the device XML stored in an Xrecord
 * or, when enabled, from the MC database path. The same service places, updates, replaces and
 * deletes air devices in the drawing, storing each device's XML and the room settings as Xrecords
 * on the created object. All of these operations share the MagiCOM singleton and the ventilation
 * service given to the constructor.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Utilities.XMLSerialization;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.Ventilation;
using static BelviLix.Plugins.Models.Spaces.ProductInstance;
using BelviLix.Plugins.AutoCAD.DB;

namespace BelviLix.Plugins.AutoCAD.Spaces
{
    public class SpaceACADService : SpaceService
    {
        /// <summary>
        /// MagiCOM helper obtained once in the constructor and used for part selection, attribute
        /// reads and writes, package part lists and system lookups.
        /// </summary>
        MagiComUtils magiCom;
        /// <summary>
        /// Read by FetchProductsWithinArea and HandleMcDatabaseProduct. PlaceAirDevice and
        /// UpdateDevice take a parameter with the same name, which hides this field inside those
        /// methods.
        /// </summary>
        VentilationACADService ventilationService;


        public SpaceACADService(VentilationACADService ventAcadService)
        {
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
            ventilationService = ventAcadService;
        }

        /// <summary>
        /// Returns a project holding one new space for area or polygon selection. It returns null
        /// when the selection yields no points, the polygon crosses itself, RoomSelection is
        /// requested or any exception occurs. Any other selection type returns an empty project.
        /// </summary>
        public override SpaceProject SpaceSelection(string prompt, bool singleOnly = false, RoomSelectionType selType = RoomSelectionType.RoomSelection, double roomHeight = 0)
        {
            SpaceProject projectSpaces = new SpaceProject();

            try
            {
                switch (selType)
                {
                    case RoomSelectionType.AreaSelection:

                        Polyline poly = null;
                        // The jig hands back the drawn rectangle through the ref parameter so that
                        // this outline can be deleted once the products have been fetched.
                        List<Point3D> ptWorldCoords = JigglerUtils.StartRectangularJig(BelviLix.Plugins.AutoCAD.Properties.Resources.FirstCornerSelectText, BelviLix.Plugins.AutoCAD.Properties.Resources.SecondCornerSelectText, true, ref poly);
                        List<Entity> entities = new List<Entity>();
                        // The outline entities travel with the points so that AddSpaceObject can
                        // remove them from the drawing after a successful fetch.
                        entities.Add(poly);

                        if (!AddSpaceObject(ptWorldCoords, entities, ref projectSpaces, roomHeight))
                        {
                            return null;
                        }
                        break;
                    case RoomSelectionType.PolygonSelection:

                        PolygonDraw polyDraw = new PolygonDraw();

                        List<Point3D> polygonPoints = polyDraw.StartPolygonDraw(BelviLix.Plugins.AutoCAD.Properties.Resources.RoomBorderSelectionText);
                        // A self-crossing outline is rejected. The drawn lines are erased before
                        // returning, so nothing temporary is left in the drawing.
                        if (!ValidatePolygonForIntersections(polyDraw.LineEntities))
                        {
                            MessageBox.Show(BelviLix.Plugins.AutoCAD.Properties.Resources.InvalidRoomShapeText, CustomerData.CustomerSpecificData.ApplicationName);
                            ACADUtils.DeleteEntities(polyDraw.LineEntities);
                            return null;
                        }
                        if (!AddSpaceObject(polygonPoints, polyDraw.LineEntities, ref projectSpaces, roomHeight))
                        {
                            return null;
                        }
                        break;
                    // Selecting an existing room is not handled by this service and yields null.
                    case RoomSelectionType.RoomSelection:
                        return null;

                    default:
                        break;
                }

                return projectSpaces;
            }
            catch (Exception ex)
            {
                // Catches every exception raised inside the try block, including the one
                // AddSpaceObject throws when the outline cannot be erased, and reports it in a
                // message box.
                MessageBox.Show(ex.Message, CustomerData.CustomerSpecificData.ApplicationName);
                return null;
            }
        }

        /// <summary>
        /// Creates a temporary QPD database for the device and registers the device in the project.
        /// It then creates the drawing object in one of three ways depending on the device type.
        /// When a handle comes back, the device XML and the room settings XML are attached to that
        /// object, and the temporary database is deleted. The method returns an empty string in
        /// every path.
        /// </summary>
        public override string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // An explicit cast: vs is null only when the argument is null, while an argument of
            // another service type makes the cast throw.
            VentilationACADService vs = (VentilationACADService)ventilationService;

            if(vs != null)
            {
                // Passed by ref so the call can update the device, including the QpdTempFileName
                // used in the next line and again in the cleanup at the end.
                QPDManager.CreateTempDatabase(ref airDevice);

                magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId);

                string airDeviceAsXml = string.Empty;
                string airDeviceObject = string.Empty;

                if (airDevice is ClimateBeam)
                {
                    var instance = (ClimateBeamInstance)productInstance;
                    // "-1" is passed as the system ID when the beam has no cooling or heating
                    // system attached.
                    airDeviceObject = magiCom.CreateClimateBeam(airDevice.Class, instance.UserCode, instance.FamilyId, instance.VariantId, instance.SystemId, instance.Position,
                        new Vector3D(instance.Direction.X, instance.Direction.Y, instance.Direction.Z), new Vector3D(instance.Normal.X, instance.Normal.Y, instance.Normal.Z),
                        instance.AirFlow, instance.CoolingSystem != null ? instance.CoolingSystem.ID : "-1", instance.CoolingPower, instance.HeatingSystem != null ? instance.HeatingSystem.ID : "-1", instance.HeatingPower);

                    airDeviceAsXml = XmlSerializeUtils.SerializeObject(airDevice);
                }
                else if (airDevice is FlowDamper || airDevice is FireDamper)
                {
                    // The last object ID is captured before the command runs, so
                    // GetHandleOfInsertedProduct can find the entity the command inserts after it.
                    var lastEntId = ACADUtils.GetLastObjectId();
                    var damperInstance = (AirDeviceInstance)productInstance;
                    if (airDevice is FlowDamper)
                    {
                        airDeviceAsXml = XmlSerializeUtils.SerializeObject(airDevice);
                        ed.Command("FLOWDAMPERX", airDevice.ID, damperInstance.UserCode);
                    }
                    else
                    {
                        airDeviceAsXml = XmlSerializeUtils.SerializeObject(airDevice);
                        ed.Command("FIREDAMPERX", airDevice.ID, damperInstance.UserCode);
                    }
                    airDeviceObject = vs.GetHandleOfInsertedProduct(lastEntId, airDevice, damperInstance.UserCode);
                }
                else
                {
                    var instance = (AirDeviceInstance)productInstance;

                    // The MagiCOM type define is looked up from the QPD class name. The last two
                    // arguments are passed as zero.
                    airDeviceObject = magiCom.CreateAirTerminalDevice(airDevice.Class, productInstance.UserCode, instance.FamilyId, instance.VariantId,
                        MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class), productInstance.SystemId, instance.Position,
                        new Vector3D(instance.Direction.X, instance.Direction.Y, instance.Direction.Z), new Vector3D(instance.Normal.X, instance.Normal.Y, instance.Normal.Z),
                        instance.AirFlow, 0, 0);

                    airDeviceAsXml = XmlSerializeUtils.SerializeObject(airDevice);
                }

                // Xrecords are written only when a handle was obtained. FetchProductsWithinArea
                // later reads the first of these records back to rebuild the device.
                if(!string.IsNullOrEmpty(airDeviceObject))
                {
                    var customerData = CustomerData.CustomerSpecificData;
                    XDataUtils.SetXrecord(airDeviceObject, customerData.XRecordApplicationName, customerData.XRecordVariableName, airDeviceAsXml);

                    var roomSettingsAsXml = XmlSerializeUtils.SerializeObject(space.RoomSettings);
                    XDataUtils.SetXrecord(airDeviceObject, customerData.XRecordApplicationName, customerData.XRecordVariableName + "_roomSettings", roomSettingsAsXml);
                }

                // Runs whether or not an object was created, but is skipped if any earlier call
                // throws.
                QPDManager.DeleteTempDatabase(airDevice.QpdTempFileName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps the original drawing object by copying its ID into the new instance, then writes
        /// the new values and overwrites both Xrecords. For a climate beam, each package part is
        /// handled separately: a part on a heating-and-cooling system gets HeatingPower when Temp1
        /// &gt; Temp2 and CoolingPower when Temp1 &lt; Temp2, written to its /part/p_heating/w
        /// attribute. When the two temperatures are equal nothing is written, and a part on any
        /// other system gets the air flow instead.
        /// </summary>
        public override string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService, Space space)
        {
            string serializedDevice = string.Empty;
            newInst.Id = origInst.Id;

            if (newInst is ClimateBeamInstance)
            {
                serializedDevice = XmlSerializeUtils.SerializeObject((ClimateBeam)newDevice);
                var parts = magiCom.GetPackagePartList(newInst.Id);
                foreach (var part in parts)
                {
                    var systemId = magiCom.GetPartAttribute<string>(part, "/part/system/id");

                    // The combined ventilation plus cooling/heating system list is fetched again
                    // for every part. A part whose system ID matches nothing takes the air-flow
                    // branch.
                    var systems = magiCom.GetVentilationSystems();
                    systems.AddRange(magiCom.GetCoolingAndHeatingSystems());
                    var system = systems.Find((BelviLixProjectSystem sys) => sys.ID == systemId);
                    if(system?.SystemTypeID == MagiDefines.EWA_SystemType.H_AND_C)
                    {
                        if (system.Temp1 > system.Temp2)
                        {
                            magiCom.SetPartAttribute<double>(part, "/part/p_heating/w", ((ClimateBeamInstance)newInst).HeatingPower);
                        }
                        else if (system.Temp1 < system.Temp2)
                        {
                            magiCom.SetPartAttribute<double>(part, "/part/p_heating/w", ((ClimateBeamInstance)newInst).CoolingPower);
                        }
                    }
                    else
                    {
                        magiCom.SetPartAttribute<double>(part, "/part/qv_set/ls", newInst.AirFlow);
                    }
                }
            }
            else
            {
                // Devices other than climate beams carry the flow setting on the object itself
                // rather than on package parts.
                magiCom.SetPartAttribute<double>(newInst.Id, "/part/qv_set/ls", newInst.AirFlow);
                serializedDevice = XmlSerializeUtils.SerializeObject(newDevice);
            }

            var customerData = CustomerData.CustomerSpecificData;

            XDataUtils.SetXrecord(newInst.Id, customerData.XRecordApplicationName, customerData.XRecordVariableName, serializedDevice);

            var roomSettingsAsXml = XmlSerializeUtils.SerializeObject(space.RoomSettings);
            XDataUtils.SetXrecord(newInst.Id, customerData.XRecordApplicationName, customerData.XRecordVariableName + "_roomSettings", roomSettingsAsXml);

            return string.Empty;
        }

        /// <summary>
        /// Replaces a device by deletion followed by placement. If deletion fails, no new device is
        /// placed and an empty string is returned.
        /// </summary>
        public override string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService)
        {
            if (DeleteDevice(space, origInstance))
            {
                return PlaceAirDevice(space, newDevice, newInstance, ventilationService);
            }
            return string.Empty;
        }

        /// <summary>
        /// For a climate beam, every package part is deleted before the beam itself. The first part
        /// that fails to delete stops the method with false, which leaves the beam and the
        /// remaining parts in place.
        /// </summary>
        public override bool DeleteDevice(Space space, ProductInstance productInstance)
        {
            if (productInstance is ClimateBeamInstance)
            {
                var parts = magiCom.GetPackagePartList(productInstance.Id);
                foreach (var part in parts)
                {
                    if (!ACADUtils.DeleteObject(part))
                    {
                        return false;
                    }
                }
            }
            return ACADUtils.DeleteObject(productInstance.Id);
        }

        /// <summary>
        /// Returns false without touching the project when there are no points. Otherwise the new
        /// space is appended, so its index is Count - 1, and products are fetched into it.
        /// </summary>
        bool AddSpaceObject(List<Point3D> polygonPoints, List<Entity> entities, ref SpaceProject project, double roomHeight)
        {
            if (polygonPoints != null && polygonPoints.Count > 0)
            {
                Space room = CreateSpaceObject(polygonPoints, roomHeight);
                project.SpaceList.Add(room);

                if (FetchProductsWithinArea(polygonPoints, ref project, project.SpaceList.Count - 1))
                {                    
                    // Fetching returns true for any non-empty point list, so the outline is always
                    // erased here. A failed erase throws, and SpaceSelection turns that into a
                    // null result.
                    if(!ACADUtils.DeleteEntities(entities))
                    {
                        throw new Exception("Failed to delete the area selection entities.");
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests every ordered pair of lines, so each pair is checked from both sides. An
        /// intersection that is not an endpoint of the current line means the outline crosses
        /// itself. Example: in a square, adjacent edges meet only at shared corners, so the check
        /// passes, whereas a bow-tie whose segments cross mid-span fails. Each entity is cast to
        /// Line, so any other entity type throws.
        /// </summary>
        bool ValidatePolygonForIntersections(List<Entity> entities)
        {
            Point3dCollection intersectionPointCollection = new Point3dCollection();

            for (int i = 0; i < entities.Count; i++)
            {
                Line currentLine = (Line)entities[i];
                for (int j = 0; j < entities.Count; j++)
                {
                    if (i != j)
                    {
                        currentLine.IntersectWith(entities[j], Intersect.OnBothOperands, intersectionPointCollection, IntPtr.Zero, IntPtr.Zero);
                        if (intersectionPointCollection.Count > 0)
                        {
                            foreach (Point3d point in intersectionPointCollection)
                            {
                                if (!currentLine.StartPoint.IsEqualTo(point) && !currentLine.EndPoint.IsEqualTo(point))
                                {
                                    return false;
                                }
                            }
                            // Cleared after each pair that produced points, so the next pair's
                            // intersections are not mixed with these.
                            intersectionPointCollection.Clear();
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a closed outline: N points give N curves, with the last curve joining the final
        /// point back to the first. Example: corners A, B, C, D give AB, BC, CD and DA, while a
        /// single point gives one curve from the point to itself.
        /// </summary>
        Space CreateSpaceObject(List<Point3D> areaPoints, double heightLevel)
        {
            Space space = new Space();
            space.Height = heightLevel;
            for (int i = 0; i < areaPoints.Count; i++)
            {
                if (i == areaPoints.Count - 1)
                {
                    var curve = new SpaceCurve()
                    {
                        StartPoint = areaPoints[i],
                        EndPoint = areaPoints[0]
                    };
                    space.Curves.Add(curve);
                }
                else
                {
                    var curve = new SpaceCurve()
                    {
                        StartPoint = areaPoints[i],
                        EndPoint = areaPoints[i + 1]
                    };
                    space.Curves.Add(curve);
                }
            }
            return space;
        }

        bool FetchProductsWithinArea(List<Point3D> points, ref SpaceProject project, int activeSpaceIndex)
        {
            if (points != null && points.Count > 0)
            {
                // The device and component selections use the same polygon and " CP " mode. Their
                // handles are merged into one list before subparts are filtered out.
                AcadHandlesList deviceHandles = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayDevice", " CP "));
                AcadHandlesList componentHandles = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayComponent", " CP "));
                deviceHandles.Add(componentHandles);
               
                
                // Gather all product handles
                List<string> handles = new List<string>();
                handles.AddRange(deviceHandles);

                // Filter out products that are subparts of other products
                handles = FilterOutSubPartHandles(handles);

                var customerData = CustomerData.CustomerSpecificData;

                // Only products at or below the room height are taken into account
                foreach (var handle in handles)
                {
                    // Compares the product's world Z with the active space's height. With the
                    // default roomHeight of 0, only products at Z ≤ 0 are taken.
                    if (magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs").Z <= project.SpaceList[activeSpaceIndex].Height)
                    {
                        string airDeviceAsSerializedXml = XDataUtils.GetXrecord(handle, customerData.XRecordApplicationName, customerData.XRecordVariableName);
                        
                        if(!string.IsNullOrEmpty(airDeviceAsSerializedXml))
                        {
                            // Every product with stored XML adds a device to the project, even
                            // when the same device was already added for another handle.
                            var airDevice = BelviLix.Plugins.Utils.DeserializeToProduct(airDeviceAsSerializedXml);

                            project.AirDevices.Add(airDevice);

                            // The active variant is read for this handle, and the call may also
                            // update the device passed by ref. Products whose class is not
                            // recognised give a null instance and are skipped.
                            var variant = ventilationService.GetActiveVariant(ref airDevice, handle);
                            var productInstance = CreateProductInstance(handle, airDevice, variant);
                            if (productInstance != null)
                            {
                                project.SpaceList[activeSpaceIndex].ProductInstances.Add(productInstance);
                            }
                        }
                        else if (customerData.SupportMcDatabaseProducts)
                        {
                            HandleMcDatabaseProduct(handle, ref project, activeSpaceIndex);
                        }
                    }
                }
                // Returns true for any non-empty point list, even when no product was found.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a device for a product without stored XML. If a device with the same ID is already
        /// in the project, its first variant is merged into the existing device's variant list when
        /// missing; otherwise the new device is added. The instance always uses Variants[0], so a
        /// device with no variants throws here.
        /// </summary>
        void HandleMcDatabaseProduct(string handle, ref SpaceProject project, int activeSpaceIndex)
        {
            AirDevice device = ventilationService.HandleMcDatabaseProduct(handle);
            if (device != null)
            {
                ProductInstance productInstance = null;
                AirDevice existingDevice = project.AirDevices.Find((AirDevice airDevice) => airDevice.ID == device.ID);

                if (existingDevice == null)
                {
                    project.AirDevices.Add(device);
                    productInstance = CreateProductInstance(handle, device, device.Variants[0]);
                }
                else
                {
                    var newVariant = device.Variants[0];
                    if (!existingDevice.Variants.Exists((AirDeviceVariant variant) => variant.ID == newVariant.ID))
                    {
                        existingDevice.Variants.Add(newVariant);
                    }
                    productInstance = CreateProductInstance(handle, device, newVariant);
                }

                if (productInstance != null)
                {
                    project.SpaceList[activeSpaceIndex].ProductInstances.Add(productInstance);
                }
            }
        }

        /// <summary>
        /// Chooses the instance type from the device class, accepting both capitalisations of the
        /// damper and cooling beam class names. Any other class returns null.
        /// </summary>
        AirDeviceInstance CreateProductInstance(string handle, AirDevice airDevice, AirDeviceVariant variant)
        {
            AirDeviceInstance instance = null;

            switch (airDevice.Class)
            {                
                case "dSupplyType":
                case "dExtractType":
                case "dExhaustType":
                case "dOutdoorType":
                case "dFlowDamperType":
                case "dFlowdamperType":
                case "dFireDamperType":
                case "dFiredamperType":
                    instance = new AirDeviceInstance
                    {
                        Id = handle,
                        FamilyId = airDevice.ID,
                        Operation = OperationType.None,
                        Deleted = false,
                        VariantId = variant.ID
                    };
                    break;
                case "CoolingBeamType":
                case "CoolingbeamType":
                    var climateBeamInstance = new ClimateBeamInstance
                    {
                        Id = handle,
                        FamilyId = airDevice.ID,
                        Operation = OperationType.None,
                        Deleted = false,
                        VariantId = variant.ID
                    };
                    try
                    {
                        // A missing power attribute is swallowed, leaving the powers at their
                        // default values.
                        climateBeamInstance.CoolingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/cooling/p/w");
                        climateBeamInstance.HeatingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/heating/p/w");
                    }
                    catch (Exception) { }
                    

                    // Assigns the beam's heating and cooling systems from its package parts. On a
                    // heating-and-cooling system, Temp1 > Temp2 marks heating and Temp1 < Temp2
                    // marks cooling. When several parts match, the last one wins.
                    var parts = magiCom.GetPackagePartList(climateBeamInstance.Id);
                    foreach(var part in parts)
                    {
                        var systems = magiCom.GetCoolingAndHeatingSystems();
                        var systemId = magiCom.GetPartAttribute<string>(part, "/part/system/id");
                        var system = systems.Find((BelviLixProjectSystem sys) => sys.ID == systemId);
                        if (system != null)
                        {
                            if (system.SystemTypeID == MagiDefines.EWA_SystemType.H_AND_C)
                            {
                                if (system.Temp1 > system.Temp2)
                                {
                                    climateBeamInstance.HeatingSystem = system;
                                }
                                else if (system.Temp1 < system.Temp2)
                                {
                                    climateBeamInstance.CoolingSystem = system;
                                }
                            }
                        }
                    }
                    instance = climateBeamInstance;
                    break;
                default:
                    break;
            }
            if (instance != null)
            {
                // Geometry, system ID and user code are read for every recognised product. Only
                // the flow and pressure drop reads below are allowed to fail.
                instance.Position = magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                instance.Direction = magiCom.GetPartAttribute<Point3D>(handle, "/part/direction/wcs");
                instance.Normal = magiCom.GetPartAttribute<Point3D>(handle, "/part/normal/wcs");

                // Flowdampers etc might not have the property
                try
                {
                    instance.AirFlow = magiCom.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
                    instance.PressureDrop = magiCom.GetPartAttribute<double>(handle, "/part/dptot_sizingflow/pa");
                }
                catch (Exception)
                {

                }

                instance.SystemId = magiCom.GetPartAttribute<string>(handle, "/part/system/id");
                instance.UserCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
            }
            

            return instance;
        }

        /// <summary>
        /// Collects the package parts of every selected product and removes them from the list, so
        /// only top-level products remain. The list passed in is modified and returned. Remove
        /// drops only the first matching entry for each subpart handle.
        /// </summary>
        List<string> FilterOutSubPartHandles(List<string> productHandles)
        {
            List<string> allSubPartHandles = new List<string>();

            // Gather all subparts that needs to be filtered out.
            foreach (var productHandle in productHandles)
            {
                var partsList = magiCom.GetPackagePartList(productHandle);
                foreach (var part in partsList)
                {
                    allSubPartHandles.Add(part);
                }
            }

            // Remove all subparts from originalslist
            allSubPartHandles.ForEach(handle => productHandles.Remove(handle));

            return productHandles;
        }

        /// <summary>
        /// Opens the insert-products dialog only when the version check passes. viewConfig must be
        /// an InsertProductsViewConfig, otherwise the cast throws. Closing or cancelling the dialog
        /// returns false.
        /// </summary>
        public override bool ShowInsertProductsView(SpaceProject customerSpaceProject, object viewConfig = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null)
        {
            if (magiCom.IsBelviLixLoaded(20130400))
            {
                var cfg = (InsertProductsViewConfig)viewConfig;
                var view = new InsertProductsView(new InsertProductsViewModel(customerSpaceProject, magiCom.GetVentilationSystems(), magiCom.GetCoolingAndHeatingSystems(), cfg, selectedSystems, settings));

                bool? result = view.ShowDialog();
                return result.HasValue ? result.Value : false;
            }
            return false;
        }
    }
}
