/*
 * Abstract link to the shunt calculation program. Each Start method takes the plugin version and
 * the application name along with circuits or shunts, and returns the calculated result.
 * ShuntApplication reads a null result as nothing to apply. GenerateInputXml builds the XML input
 * that an insert can send.
 */
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Utilities.Input;
using BelviLix.Plugins.Utilities.XMLSerialization;

namespace BelviLix.Plugins.Application.Shunt
{
    /// <summary>
    /// Connection to a customer's shunt calculation program.
    /// </summary>
    public abstract class ShuntConnectionModule
    {
        public abstract Models.Shunt.Shunt StartInsertOperation(Version pluginVersion, string applicationName, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit);

        public abstract Models.Shunt.Shunt StartUpdateOperation(Version pluginVersion, string applicationName, Models.Shunt.Shunt belvilixShunt);

        /// <summary>
        /// resCode and resMsg are passed by ref so the module can report a result code and message
        /// back.
        /// </summary>
        public abstract List<Models.Shunt.Shunt> StartRecalculateOperation(Version pluginVersion, string applicationName, Shunts belvilixShuntList, ref int resCode, ref string resMsg);

        /// <summary>
        /// The input of an insert: a shunt holding both circuits and the plugin version.
        /// </summary>
        protected string GenerateInputXml(Version pluginVersion, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit)
        {
            // Only the version and the two circuits are set; ProductID and UserCode stay null, and
            // both valves stay default Valve objects.
            Models.Shunt.Shunt shunt = new Models.Shunt.Shunt
            {
                PluginVersion = pluginVersion.ToString(),
                PrimCircuit = primCircuit,
                SecCircuit = secCircuit
            };
            return XmlSerializeUtils.SerializeObject(shunt);
        }
    }
}
