using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Interop;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// The project's wrapper of the BelviLix host interface: systems, parts and their attributes,
    /// and the creation of products. Attribute texts are converted with the invariant culture.
    /// </summary>
    public class MagiComUtils
    {
        private const string ShuntTypeDefine = "EWAPART_SHUNT";
        private const string ShuntClassName = "hShuntStationType";
        private static MagiComUtils instance;
        private readonly BelviLixInterface belviLix = new BelviLixInterface();

        private MagiComUtils()
        {
        }

        public static MagiComUtils GetMagiComUtilsInstance()
        {
            return instance ?? (instance = new MagiComUtils());
        }

        /// <summary>
        /// The open project's version as an integer such as 20174000; 0 with no project.
        /// </summary>
        public int GetVersion()
        {
            return belviLix.GetVersion();
        }

        /// <summary>
        /// True when a project of the required version or later is open.
        /// </summary>
        public bool IsBelviLixLoaded(int requiredVersion)
        {
            return GetVersion() > 0 && GetVersion() >= requiredVersion;
        }

        /// <summary>
        /// The project's systems of a kind: "heating", "cooling" or "ventilation".
        /// </summary>
        public List<BelviLixProjectSystem> GetSystems(string kind)
        {
            return belviLix.GetSystems(kind).Select(system => new BelviLixProjectSystem
            {
                ID = system.Id,
                Name = system.Name,
                SystemTypeID = system.Type,
                Temp1 = system.Temp1,
                Temp2 = system.Temp2
            }).ToList();
        }

        public List<BelviLixProjectSystem> GetVentilationSystems()
        {
            return GetSystems("ventilation");
        }

        public List<BelviLixProjectSystem> GetCoolingAndHeatingSystems()
        {
            List<BelviLixProjectSystem> systems = GetSystems("cooling");
            systems.AddRange(GetSystems("heating"));
            return systems;
        }

        public T GetPartAttribute<T>(string handle, string path)
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(belviLix.GetAttribute(handle, path));
        }

        public void SetPartAttribute<T>(string handle, string path, T value)
        {
            belviLix.SetAttribute(handle, path, TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value));
        }

        /// <summary>
        /// The other parts of the part's package, without the part itself.
        /// </summary>
        public AcadHandlesList GetPackagePartList(string handle)
        {
            return new AcadHandlesList(belviLix.GetPackageParts(handle));
        }

        public bool ErasePart(string handle)
        {
            return belviLix.ErasePart(handle);
        }

        [System.Obsolete]
        public bool ErasePart(AcadHandlesList handles)
        {
            bool erased = true;
            foreach (string handle in handles)
            {
                erased &= belviLix.ErasePart(handle);
            }
            return erased;
        }

        /// <summary>
        /// The parts of a category ("MAGIPathwayDevice", "MAGIPathwayComponent") inside the polygon,
        /// as handle text.
        /// </summary>
        public string SelectPart(List<Point3D> polygon, string category, string mode)
        {
            return belviLix.SelectParts(polygon.ConvertAll(ToPoint3d), category, mode);
        }

        /// <summary>
        /// Adds the product in the QPD file to the project; 0 on success.
        /// </summary>
        public int AddDeviceToBelviLixProject(string qpdFileName, string className, string userCode, string epmProductId, string productId)
        {
            return belviLix.AddDevice(qpdFileName, className, userCode, epmProductId, productId);
        }

        public string CreateControlAndBalancingValveShunt(string userCode, string productId, string epmProductId, string primarySystemId, string secondarySystemId,
            string ppDialogAttributes, string flow, string drivingPressure, string balancingValveKvMinDp, string balancingValveKvMaxDp, string controlValveKv,
            string deltaTMode, string deltaT, string primaryConnectionLength, string secondaryConnectionLength, Point3D position, Vector3D direction, Vector3D normal)
        {
            Dictionary<string, string> attributes = ShuntAttributes(userCode, epmProductId, primarySystemId, ppDialogAttributes, flow, drivingPressure, deltaTMode, deltaT,
                primaryConnectionLength, secondaryConnectionLength);
            attributes["/part/shunt/balancingvalve/kv/dpmin"] = balancingValveKvMinDp;
            attributes["/part/shunt/balancingvalve/kv/dpmax"] = balancingValveKvMaxDp;
            attributes["/part/shunt/controlvalve/kv"] = controlValveKv;
            return CreateShunt(productId, primarySystemId, secondarySystemId, attributes, position, direction, normal);
        }

        public string CreatePressureIndependentControlValveShunt(string userCode, string productId, string epmProductId, string primarySystemId, string secondarySystemId,
            string ppDialogAttributes, string flow, string drivingPressure, string controlValveDpMin, string controlValveDpMax,
            string deltaTMode, string deltaT, string primaryConnectionLength, string secondaryConnectionLength, Point3D position, Vector3D direction, Vector3D normal)
        {
            Dictionary<string, string> attributes = ShuntAttributes(userCode, epmProductId, primarySystemId, ppDialogAttributes, flow, drivingPressure, deltaTMode, deltaT,
                primaryConnectionLength, secondaryConnectionLength);
            attributes["/part/shunt/controlvalve/dpmin/pa"] = controlValveDpMin;
            attributes["/part/shunt/controlvalve/dpmax/pa"] = controlValveDpMax;
            return CreateShunt(productId, primarySystemId, secondarySystemId, attributes, position, direction, normal);
        }

        public string CreateAdjustableControlValveShunt(string userCode, string productId, string epmProductId, string primarySystemId, string secondarySystemId,
            string ppDialogAttributes, string flow, string drivingPressure, string controlValveKvsMax, string controlValveKvsMin,
            string deltaTMode, string deltaT, string primaryConnectionLength, string secondaryConnectionLength, Point3D position, Vector3D direction, Vector3D normal)
        {
            Dictionary<string, string> attributes = ShuntAttributes(userCode, epmProductId, primarySystemId, ppDialogAttributes, flow, drivingPressure, deltaTMode, deltaT,
                primaryConnectionLength, secondaryConnectionLength);
            attributes["/part/shunt/controlvalve/kv/dpmin"] = controlValveKvsMax;
            attributes["/part/shunt/controlvalve/kv/dpmax"] = controlValveKvsMin;
            return CreateShunt(productId, primarySystemId, secondarySystemId, attributes, position, direction, normal);
        }

        /// <summary>
        /// A climate beam with a connection on each of its ventilation, cooling and heating
        /// systems; "-1" stands for no system.
        /// </summary>
        public string CreateClimateBeam(string className, string userCode, string familyId, string variantId, string systemId, Point3D position, Vector3D direction, Vector3D normal,
            double airFlow, string coolingSystemId, double coolingPower, string heatingSystemId, double heatingPower)
        {
            Dictionary<string, string> attributes = AirDeviceAttributes(userCode, variantId, systemId, airFlow, coolingPower, heatingPower);
            string[] systemIds = new[] { systemId, coolingSystemId, heatingSystemId }.Where(id => id != "-1").ToArray();
            return belviLix.CreatePart(MagiDefines.GetTypeDefineByQPDClassName(className), className, familyId, attributes, systemIds, ToPoint3d(position), ToVector3d(direction), ToVector3d(normal));
        }

        public string CreateAirTerminalDevice(string className, string userCode, string familyId, string variantId, string typeDefine, string systemId, Point3D position, Vector3D direction, Vector3D normal,
            double airFlow, double coolingPower, double heatingPower)
        {
            Dictionary<string, string> attributes = AirDeviceAttributes(userCode, variantId, systemId, airFlow, coolingPower, heatingPower);
            return belviLix.CreatePart(typeDefine, className, familyId, attributes, new string[0], ToPoint3d(position), ToVector3d(direction), ToVector3d(normal));
        }

        private static Dictionary<string, string> AirDeviceAttributes(string userCode, string variantId, string systemId, double airFlow, double coolingPower, double heatingPower)
        {
            return new Dictionary<string, string>
            {
                { "/part/usercode", userCode },
                { "/part/variant/id", variantId },
                { "/part/system/id", systemId },
                { "/part/qv_set/ls", airFlow.ToString(CultureInfo.InvariantCulture) },
                { "/internal/part/cooling/p/w", coolingPower.ToString(CultureInfo.InvariantCulture) },
                { "/internal/part/heating/p/w", heatingPower.ToString(CultureInfo.InvariantCulture) }
            };
        }

        private static Dictionary<string, string> ShuntAttributes(string userCode, string epmProductId, string primarySystemId, string ppDialogAttributes,
            string flow, string drivingPressure, string deltaTMode, string deltaT, string primaryConnectionLength, string secondaryConnectionLength)
        {
            return new Dictionary<string, string>
            {
                { "/part/usercode", userCode },
                { "/part/epm/product/id", epmProductId },
                { "/part/system/id", primarySystemId },
                { "/part/ppdialog/attributes", ppDialogAttributes },
                { "/part/shunt/qv_sizing/ls", flow },
                { "/part/shunt/drivingpressure/min/pa", drivingPressure },
                { "/part/shunt/deltaTmode/id", deltaTMode },
                { "/part/shunt/deltat/c", deltaT },
                { "/part/shunt/primary/connection/length", primaryConnectionLength },
                { "/part/shunt/secondary/connection/length", secondaryConnectionLength }
            };
        }

        /// <summary>
        /// The shunt's package holds its primary and then its secondary connection.
        /// </summary>
        private string CreateShunt(string productId, string primarySystemId, string secondarySystemId, Dictionary<string, string> attributes,
            Point3D position, Vector3D direction, Vector3D normal)
        {
            return belviLix.CreatePart(ShuntTypeDefine, ShuntClassName, productId, attributes, new[] { primarySystemId, secondarySystemId },
                ToPoint3d(position), ToVector3d(direction), ToVector3d(normal));
        }

        private static Point3d ToPoint3d(Point3D point)
        {
            return new Point3d(point.X, point.Y, point.Z);
        }

        private static Vector3d ToVector3d(Vector3D vector)
        {
            return new Vector3d(vector.X, vector.Y, vector.Z);
        }
    }
}
