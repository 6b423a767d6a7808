using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// BelviLix's type defines and system types.
    /// </summary>
    public static class MagiDefines
    {
        /// <summary>
        /// Type defines of the air device classes of product databases; the class names are
        /// written with either capitalisation.
        /// </summary>
        private static readonly Dictionary<string, string> AirDeviceTypeDefines = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "dSupplyType", "EWAPART_SUPPLY_AIR_DEVICE" },
            { "dExtractType", "EWAPART_EXTRACT_AIR_DEVICE" },
            { "dExhaustType", "EWAPART_EXHAUST_AIR_DEVICE" },
            { "dOutdoorType", "EWAPART_OUTDOOR_AIR_DEVICE" },
            { "CoolingBeamType", "EWAPART_CHILLED_BEAM" },
            { "dFlowDamperType", "EWAPART_FLOW_DAMPER" },
            { "dFireDamperType", "EWAPART_FIRE_DAMPER" }
        };

        public static class EWA_SystemType
        {
            /// <summary>
            /// A water system for heating or cooling; its temperatures tell which.
            /// </summary>
            public const int H_AND_C = 2;
        }

        /// <summary>
        /// The type define of a product database class, or null when it is no air device class.
        /// </summary>
        public static string GetTypeDefineByQPDClassName(string className)
        {
            return className != null && AirDeviceTypeDefines.TryGetValue(className, out string typeDefine) ? typeDefine : null;
        }
    }
}
