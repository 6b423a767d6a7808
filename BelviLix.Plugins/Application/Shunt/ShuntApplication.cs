/*
 * Runs a plugin's shunt commands in three stages. Each command gathers input through the
 * platform's ShuntService, hands it to the calculation program through ShuntConnModule, and writes
 * any result back through ShuntService. ShuntService, ShuntConnModule and CustomerData are
 * assigned from outside and are used without null checks, so they must be set before any command
 * runs. Subclasses supply the platform name and version, the heating and cooling systems, and the
 * choice of primary systems. Initialize configures logging from the file named at construction.
 * Update and recalculate end in ApplyUpdatedShunt, which chooses between updating a unit in place
 * and replacing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Utilities.Input;
using log4net;
using log4net.Config;

namespace BelviLix.Plugins.Application.Shunt
{
    /// <summary>
    /// The shunt commands of a customer's plugin, independent of the platform. Each command ends
    /// quietly where a step returns null or nothing.
    /// </summary>
    public abstract class ShuntApplication
    {
        /// <summary>
        /// A single static logger, named after this base class, shared by every subclass.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ShuntApplication));
        /// <summary>
        /// Used only by Initialize, in its load message.
        /// </summary>
        private readonly string pluginName;
        /// <summary>
        /// A file name resolved against the folder of the subclass's assembly in Initialize.
        /// </summary>
        private readonly string loggingConfigurationFile;

        /// <summary>
        /// The platform loads the plugin into its own process, whose configuration has no binding
        /// redirects for the plugin's packages: an assembly asked for in another version is the
        /// one of that name beside the plugin's assemblies.
        /// </summary>
        static ShuntApplication()
        {
            // Registered once per AppDomain by the static constructor. The handler only runs after
            // normal binding fails, and it returns null when no matching file exists, so
            // resolution then fails as usual.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                // AssemblyName.Name drops version, culture and key from a display name such as
                // "Foo, Version=..., Culture=...", leaving "Foo", so the candidate is Foo.dll in
                // the folder of this library's assembly, whatever version was asked for.
                string path = Path.Combine(Path.GetDirectoryName(typeof(ShuntApplication).Assembly.Location), new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }

        protected ShuntApplication(string pluginName_, string loggingConfigurationFile_)
        {
            pluginName = pluginName_;
            loggingConfigurationFile = loggingConfigurationFile_;
        }

        public ShuntService ShuntService { get; set; }

        public ShuntConnectionModule ShuntConnModule { get; set; }

        public Models.CustomerData CustomerData { get; set; }

        /// <summary>
        /// Fills both lists by ref. TryGetSystems checks only the first list; the second is passed
        /// on as it comes back, possibly null.
        /// </summary>
        public abstract void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2);

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();

        /// <summary>
        /// Returns the chosen system IDs; null or an empty list ends the insert command.
        /// </summary>
        public abstract List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);

        /// <summary>
        /// Configures logging from the file beside the plugin's assembly and logs what was loaded.
        /// </summary>
        public virtual void Initialize()
        {
            // GetType() is the concrete subclass, so the folder is that of the plugin's assembly,
            // which may differ from this library's folder.
            string folder = Path.GetDirectoryName(GetType().Assembly.Location);
            // Configures the log4net repository of the subclass's assembly.
            XmlConfigurator.Configure(LogManager.GetRepository(GetType().Assembly), new FileInfo(Path.Combine(folder, loggingConfigurationFile)));
            log.InfoFormat("{0} {1} loaded on {2} {3}", pluginName, GetAssemblyPluginVersion(), GetPlatformName(), GetPlatformVersion());
        }

        /// <summary>
        /// Version of the subclass's assembly, which is also the version Initialize logs.
        /// </summary>
        public Version GetAssemblyPluginVersion()
        {
            return GetType().Assembly.GetName().Version;
        }

        public string GetAssemblyTitle()
        {
            // Null when the assembly has no AssemblyTitle attribute.
            return GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        }

        public virtual void CommandInsert(Version pluginVersion)
        {
            log.Info("Insert shunt unit");
            if (!TryGetSystems(out List<BelviLixProjectSystem> systems1, out List<BelviLixProjectSystem> systems2))
            {
                return;
            }
            // The steps run in order: systems, then the chosen primary systems, then primary and
            // secondary circuit data from those systems, then the calculation program, then
            // insertion.
            List<string> systemIds = PrimarySystemSelection(systems1, systems2);
            if (systemIds == null || systemIds.Count == 0)
            {
                return;
            }
            PrimaryCircuit primCircuit = ShuntService.ReadPrimaryCircuitDataFromSystem(systems1, systems2, systemIds);
            if (primCircuit == null)
            {
                return;
            }
            SecondaryCircuit secCircuit = ShuntService.ReadSecCircuitPipeData(systems1, systems2);
            if (secCircuit == null)
            {
                return;
            }
            // A null shunt from the calculation program inserts nothing; the bool from InsertShunt
            // is not read.
            Models.Shunt.Shunt shunt = ShuntConnModule.StartInsertOperation(pluginVersion, CustomerData.ApplicationName, primCircuit, secCircuit);
            if (shunt != null)
            {
                ShuntService.InsertShunt(shunt);
            }
        }

        public virtual void CommandCopy(string prompt)
        {
            log.Info("Copy shunt unit");
            Models.Shunt.Shunt shunt = ShuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                ShuntService.InsertShunt(shunt);
            }
        }

        public virtual void CommandUpdate(Version pluginVersion_, string prompt_)
        {
            log.Info("Update shunt unit");
            // The unit is picked first, so an empty pick ends the command before the systems are
            // gathered.
            Models.Shunt.Shunt shunt = ShuntService.ShuntSelection(prompt_);
            if (shunt == null)
            {
                return;
            }
            if (!TryGetSystems(out List<BelviLixProjectSystem> systems1, out List<BelviLixProjectSystem> systems2))
            {
                return;
            }
            // UpdateShuntData may swap the object through ref, so every later step uses the
            // refreshed shunt.
            ShuntService.UpdateShuntData(ref shunt, systems1, systems2);
            // Only the first system list is used for the primary pressure.
            double? primaryPressure = ShuntService.ReadPrimCircuitPipeData(systems1);
            if (primaryPressure == null)
            {
                return;
            }
            ShuntService.UpdateShuntPressureReq(ref shunt, primaryPressure);
            Models.Shunt.Shunt updatedShunt = ShuntConnModule.StartUpdateOperation(pluginVersion_, CustomerData.ApplicationName, shunt);
            if (updatedShunt != null)
            {
                // ApplyUpdatedShunt compares the refreshed shunt sent to the calculation program
                // against its result.
                ApplyUpdatedShunt(shunt, updatedShunt);
            }
        }

        public virtual void CommandRecalculate(Version pluginVersion_, string prompt)
        {
            log.Info("Recalculate shunt units");
            Shunts shunts = new Shunts();
            // Keeps asking until ShuntSelection returns null; picking the same unit twice adds it
            // twice.
            for (Models.Shunt.Shunt shunt = ShuntService.ShuntSelection(prompt); shunt != null; shunt = ShuntService.ShuntSelection(prompt))
            {
                shunts.Add(shunt);
            }
            if (shunts.Count == 0)
            {
                return;
            }
            if (!TryGetSystems(out List<BelviLixProjectSystem> systems1, out List<BelviLixProjectSystem> systems2))
            {
                return;
            }
            for (int i = 0; i < shunts.Count; i++)
            {
                Models.Shunt.Shunt shunt = shunts[i];
                ShuntService.UpdateShuntData(ref shunt, systems1, systems2);
                // Written back because the ref call may have replaced the object held in the local
                // variable.
                shunts[i] = shunt;
            }
            int resCode = 0;
            string resMsg = string.Empty;
            List<Models.Shunt.Shunt> updatedShunts = ShuntConnModule.StartRecalculateOperation(pluginVersion_, CustomerData.ApplicationName, shunts, ref resCode, ref resMsg);
            if (updatedShunts == null)
            {
                return;
            }
            // Results are matched to shunts by position: with three shunts and two results, only
            // the first two units are changed, and any results beyond the shunt count are ignored.
            for (int i = 0; i < updatedShunts.Count && i < shunts.Count; i++)
            {
                ApplyUpdatedShunt(shunts[i], updatedShunts[i]);
            }
        }

        public virtual void CommandMirror(string prompt)
        {
            log.Info("Mirror shunt unit");
            Models.Shunt.Shunt shunt = ShuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                ShuntService.MirrorShunt(shunt);
            }
        }

        public virtual void CommandView(string prompt)
        {
            log.Info("View shunt technical data");
            Models.Shunt.Shunt shunt = ShuntService.ShuntSelection(prompt);
            if (shunt == null)
            {
                return;
            }
            // Temperatures appear as their stored strings, while flows, pressures and kv values
            // are formatted with the current culture by the string concatenation.
            string text = "Product: " + shunt.ProductID + "\r\nUser code: " + shunt.UserCode
                + "\r\n\r\nPrimary circuit\r\nFlow: " + shunt.PrimCircuit.Flow_ls + " l/s\r\nDriving pressure: " + shunt.PrimCircuit.DrivingPressure_Pa
                + " Pa\r\nTemperatures: " + shunt.PrimCircuit.TempSupply + " / " + shunt.PrimCircuit.TempReturn + " °C"
                + "\r\n\r\nSecondary circuit\r\nFlow: " + shunt.SecCircuit.Flow_ls + " l/s\r\nPressure drop: " + shunt.SecCircuit.PressureDrop_pa
                + " Pa\r\nTemperatures: " + shunt.SecCircuit.TempSupply + " / " + shunt.SecCircuit.TempReturn + " °C"
                + "\r\n\r\nControl valve kv: " + shunt.CValve.KV + "\r\nBalancing valve kv: " + shunt.BValve.KV;
            MessageBox.Show(text, CustomerData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The systems to choose from; false when there are none.
        /// </summary>
        private bool TryGetSystems(out List<BelviLixProjectSystem> systems1, out List<BelviLixProjectSystem> systems2)
        {
            // The out parameters must be assigned before the ref call, and starting from null
            // makes an override that sets nothing return false.
            systems1 = null;
            systems2 = null;
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);
            return systems1 != null && systems1.Count > 0;
        }

        /// <summary>
        /// An unchanged product is updated in place; another product replaces the unit.
        /// </summary>
        private void ApplyUpdatedShunt(Models.Shunt.Shunt shunt, Models.Shunt.Shunt updatedShunt)
        {
            // Plain string equality: two null product IDs count as the same product, so the unit
            // is updated in place.
            if (updatedShunt.ProductID == shunt.ProductID)
            {
                ShuntService.UpdateShuntUnit(shunt, updatedShunt);
            }
            else
            {
                ShuntService.ReplaceShuntUnit(shunt, updatedShunt);
            }
        }
    }
}
