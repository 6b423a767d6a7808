/*
 * Registers an AutoCAD extension for the ELMEVIK shunt plugin on top of the shared shunt
 * application base. The constructor plugs in the ELMEVIK connection module, reads the version and
 * title from the assembly, and then fills the customer data held by the base class. When AutoCAD
 * loads the extension, Initialize runs the base setup and then adds a ribbon panel whose buttons
 * use the same command names as the six session commands. Each command hands off to a base
 * routine, passing the plugin version where that routine needs it and the prompt to show the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.AutoCAD.Shunt;
using BelviLix.Plugins.ELMEVIK.ConnectionModule;

namespace BelviLix.Plugins.AutoCAD.ELMEVIK
{
    public class ELMEVIKShuntApplication : ShuntACADApplication, IExtensionApplication
    {
        /// <summary>
        /// Used as the base application name, the customer application name and the XRecord
        /// application name, so a change here affects all three at once.
        /// </summary>
        private const string AppPluginName = "ELMEVIK BelviLix Plugin for AutoCAD";
        private const string DimensionApp = "Shuntopac";
        private const string Customer = "ELMEVIK";
        /// <summary>
        /// These command names are shared by the CommandMethod attributes and the ribbon button
        /// definitions, so each button names a registered command.
        /// </summary>
        private const string BelviLixPluginCmdInsert = "ELMEVIK_INSERT";
        private const string BelviLixPluginCmdCopy = "ELMEVIK_COPY";
        private const string BelviLixPluginCmdUpdate = "ELMEVIK_UPDATE";
        private const string BelviLixPluginCmdRecalculate = "ELMEVIK_RECALC";
        private const string BelviLixPluginCmdViewData = "ELMEVIK_VIEW";
        private const string BelviLixPluginCmdHelp = "ELMEVIK_HELP";
        private const string PluginRegistrySubKey = "ELMEVIKBelviLixPlugin";

        /// <summary>
        /// Order matters here: AppName must be assigned before SetCustomerData runs, because that
        /// method copies AppName into the customer data. Called earlier, it would copy an unset
        /// value.
        /// </summary>
        public ELMEVIKShuntApplication()
            : base(AppPluginName, "BelviLix.Plugins.AutoCAD.ELMEVIK.dll.log4net")
        {
            ShuntConnModule = new ELMEVIKConnectionModule();
            PluginVersion = base.GetAssemblyPluginVersion();
            AppName = base.GetAssemblyTitle();
            SetCustomerData();
        }

        public Version PluginVersion { get; set; }

        public string AppName { get; set; }

        /// <summary>
        /// The ribbon panel is created only after the base initialization has finished.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.CreateRibbonPanel(CreateRibbonButtonDefinitions());
        }

        void IExtensionApplication.Terminate()
        {
        }

        /// <summary>
        /// With CommandFlags.Session, AutoCAD runs the command in the application context rather
        /// than in a single document's context.
        /// </summary>
        [CommandMethod(BelviLixPluginCmdInsert, CommandFlags.Session)]
        public void CommandInsertShunt()
        {
            // Insert and update receive the plugin version, while copy and view do not.
            this.CommandInsert(PluginVersion);
        }

        [CommandMethod(BelviLixPluginCmdCopy, CommandFlags.Session)]
        public void CommandCopyShunt()
        {
            // The copy is not recalculated here; its tooltip tells the user to run the recalculate
            // command afterwards.
            this.CommandCopy("Select the shunt unit to be copied");
        }

        [CommandMethod(BelviLixPluginCmdUpdate, CommandFlags.Session)]
        public void CommandUpdateShunt()
        {
            this.CommandUpdate(PluginVersion, "Select the shunt unit to be updated");
        }

        [CommandMethod(BelviLixPluginCmdRecalculate, CommandFlags.Session)]
        public void CommandRecalculateShunt()
        {
            // This is the one prompt that allows several units, with ENTER ending the selection.
            this.CommandRecalculate(PluginVersion, "Select the shunt unit(s) for recalculation and press ENTER");
        }

        [CommandMethod(BelviLixPluginCmdViewData, CommandFlags.Session)]
        public void CommandViewShunt()
        {
            this.CommandView("Select the shunt unit to view technical data");
        }

        [CommandMethod(BelviLixPluginCmdHelp, CommandFlags.Session)]
        public void CommandViewHelp()
        {
            // The help target is built from the given string and the plugin's registry subkey.
            new PluginHelp("mcaca", PluginRegistrySubKey).Open();
        }

        /// <summary>
        /// Each entry holds a command name, a label, a tooltip, a short description, 32 and 16
        /// pixel icons, and the customer logo.
        /// </summary>
        private List<RibbonCommandData> CreateRibbonButtonDefinitions()
        {
            // The logo is loaded once and shared by all six buttons.
            Bitmap ribbonLogo = Properties.Resources.customerLogoRibbon;
            return new List<RibbonCommandData>
            {
                new RibbonCommandData(BelviLixPluginCmdInsert, "Insert shunt unit",
                    "Insert a new shunt unit to BelviLix project\r\nwith ELMEVIK calculation program.",
                    "Command inserts a new shunt unit",
                    Properties.Resources.insert_shunt_unit_32, Properties.Resources.insert_shunt_unit_16, ribbonLogo),
                new RibbonCommandData(BelviLixPluginCmdCopy, "Copy shunt unit",
                    "Copy selected shunt unit to BelviLix project.\r\nCalculation for the copied shunt unit can be\r\nexecuted with recalculate command.",
                    "Command copies a shunt unit",
                    Properties.Resources.copy_shunt_unit_32, Properties.Resources.copy_shunt_unit_16, ribbonLogo),
                new RibbonCommandData(BelviLixPluginCmdUpdate, "Update shunt unit",
                    "Update selected shunt unit to BelviLix project\r\nwith ELMEVIK calculation program.\r\nBefore starting the update operation,\r\nthe primary circuit should be balanced\r\nin BelviLix in order to get the accurate\r\ndriving pressure at the shunt unit.",
                    "Command updates a shunt unit",
                    Properties.Resources.update_shunt_unit_32, Properties.Resources.update_shunt_unit_16, ribbonLogo),
                new RibbonCommandData(BelviLixPluginCmdRecalculate, "Recalculate shunt units",
                    "Recalculate selected shunt units to BelviLix\r\nproject with ELMEVIK calculation program.\r\nConvenient way to update the shunt units\r\ncalculations once the primary circuit is completed.",
                    "Command recalculates shunt units",
                    Properties.Resources.recalculate_shunt_units_32, Properties.Resources.recalculate_shunt_units_16, ribbonLogo),
                new RibbonCommandData(BelviLixPluginCmdViewData, "View technical data",
                    "View technical data from selected shunt unit\r\nin BelviLix project.",
                    "Command shows a shunt technical data",
                    Properties.Resources.view_shunt_tecnical_data_32, Properties.Resources.view_shunt_tecnical_data_16, ribbonLogo),
                new RibbonCommandData(BelviLixPluginCmdHelp, "View user guide",
                    "View the plugin online user guide.",
                    "View plugin user guide",
                    global::BelviLix.Plugins.Application.Properties.Resources.help_32,
                    global::BelviLix.Plugins.Application.Properties.Resources.help_16, ribbonLogo)
            };
        }

        /// <summary>
        /// The base customer data is created from the customer and plugin names, and its fields are
        /// then set one by one. The last assignment reads AppName, so this method depends on the
        /// constructor having set it first.
        /// </summary>
        private void SetCustomerData()
        {
            base.CustomerData = global::BelviLix.Plugins.Models.CustomerData.CreateCustomerData(Customer, AppPluginName);
            base.CustomerData.ManufacturerId = "c225d1d0-2477-49dd-86ac-8a0d976fd74a";
            // The module name and the XRecord application name both come from the constants above,
            // so they stay in step with the names used elsewhere in this class.
            base.CustomerData.ModuleName = Customer;
            base.CustomerData.XRecordApplicationName = AppPluginName;
            base.CustomerData.Logo = Properties.Resources.customerLogo;
            base.CustomerData.ApplicationName = AppName;
        }
    }
}
