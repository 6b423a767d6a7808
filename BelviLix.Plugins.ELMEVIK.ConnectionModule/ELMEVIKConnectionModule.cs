/*
 * Connects the host's shunt operations to the calculation page: inputs become XML strings, the
 * shared CalcProgramView is shown modally, and the XML strings it collects are turned back into
 * Shunt objects. All three operations reuse one static window, so its title keeps the version and
 * name from the first call. Insert and update return a shunt only when its CalcStatus is DataValid
 * or DataValidationSkipped. An empty result returns null with no message, while errors show a
 * message box, blank the page and return null.
 */
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Application.Eo;
using BelviLix.Plugins.Application.Shunt;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Utilities.Input;
using BelviLix.Plugins.Utilities.Model;
using BelviLix.Plugins.Utilities.XMLSerialization;


namespace BelviLix.Plugins.ELMEVIK.ConnectionModule
{
    public class ELMEVIKConnectionModule : ShuntConnectionModule
    {
        /// <summary>
        /// Static and only hidden on close, so one window and its browser setup serve every
        /// operation and every module instance.
        /// </summary>
        private static CalcProgramView shuntView;

        public override Shunt StartInsertOperation(Version pluginVersion, string applicationName, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit)
        {
            try
            {
                string belvilixShuntInput = GenerateInputXml(pluginVersion, primCircuit, secCircuit);
                List<string> inputList = new List<string>();
                inputList.Add(belvilixShuntInput);

                if (shuntView == null)
                {
                    shuntView = new CalcProgramView(pluginVersion, applicationName);
                }

                InitShuntSelectionView(inputList, CalcProgramView.OperationModes.Insert);
                shuntView.ShowDialog();

                // An empty list or an empty first entry means the page returned no result, for
                // example because the user closed the window.
                if (shuntView.CalcProgOutputList.Count > 0 && !string.IsNullOrEmpty(shuntView.CalcProgOutputList[0]))
                {
                    Shunt shuntOutput = XmlSerializeUtils.DeserializeObject<Shunt>(shuntView.CalcProgOutputList[0]);
                    if (shuntOutput.CalcStatus == (int)ShuntCalcProgStatuses.DataValid || shuntOutput.CalcStatus == (int)ShuntCalcProgStatuses.DataValidationSkipped)
                    {
                        return shuntOutput;
                    }
                    // Any other status is turned into an exception so the shared catch reports it.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Shunt operation failed. " + Environment.NewLine + ex.Message,
                    "Shunt insert operation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            // Reached on every failure and on an empty result; blanking the page keeps the old
            // page from showing when the window is next opened.
            shuntView?.EmptyPage();
            return null;
        }

        public override Shunt StartUpdateOperation(Version pluginVersion, string applicationName, Shunt belvilixShunt)
        {
            // Serialization and ShowDialog run outside the try, so their exceptions reach the
            // caller instead of the message box.
            string belvilixShuntInput = XmlSerializeUtils.SerializeObject(belvilixShunt);
            List<string> inputList = new List<string>();
            inputList.Add(belvilixShuntInput);

            if (shuntView == null)
            {
                shuntView = new CalcProgramView(pluginVersion, applicationName);
            }
            InitShuntSelectionView(inputList, CalcProgramView.OperationModes.Update);
            shuntView.ShowDialog();
            try
            {
                if (shuntView.CalcProgOutputList.Count > 0 && !string.IsNullOrEmpty(shuntView.CalcProgOutputList[0]))
                {
                    var shuntOutput = XmlSerializeUtils.DeserializeObject<Shunt>(shuntView.CalcProgOutputList[0]);
                    if (shuntOutput.CalcStatus == (int)ShuntCalcProgStatuses.DataValid || shuntOutput.CalcStatus == (int)ShuntCalcProgStatuses.DataValidationSkipped)
                    {
                        return shuntOutput;
                    }
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Shunt data not valid.", "Shunt update operation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            shuntView?.EmptyPage();
            return null;
        }

        public override List<Shunt> StartRecalculateOperation(Version pluginVersion, string applicationName, Shunts belvilixShuntList, ref int resCode, ref string resMsg)
        {
            List<Shunt> shuntOutputList = new List<Shunt>();
            List<string> belvilixShuntInputList = new List<string>();

            try
            {
                foreach (Shunt item in belvilixShuntList)
                {
                    belvilixShuntInputList.Add(XmlSerializeUtils.SerializeObject(item));
                }

                if (shuntView == null)
                {
                    shuntView = new CalcProgramView(pluginVersion, applicationName);
                }
                InitShuntSelectionView(belvilixShuntInputList, CalcProgramView.OperationModes.Recalculate);
                shuntView.ShowDialog();

                // Only the first entry is checked for emptiness; each entry is then deserialized
                // without a status check. If the window is closed after two of three results, two
                // shunts are returned.
                if (shuntView.CalcProgOutputList.Count > 0 && !string.IsNullOrEmpty(shuntView.CalcProgOutputList[0]))
                {
                    foreach (var shuntOutput in shuntView.CalcProgOutputList)
                    {
                        var shunt = XmlSerializeUtils.DeserializeObject<Shunt>(shuntOutput);
                        shuntOutputList.Add(shunt);
                    }
                    return shuntOutputList;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Shunt data not valid.", "Shunt recalculate operation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            shuntView?.EmptyPage();
            return null;
        }

        private static void InitShuntSelectionView(List<string> inputList, string opMode)
        {
            // SetTimer runs first so the loaded flag is cleared. The lists, index and mode are set
            // before OpenUrl, so the page's loaded event finds the new state.
            shuntView.SetTimer(100);
            shuntView.CalcProgInputList = inputList;
            shuntView.CalcProgOutputList = new List<string>();
            shuntView.ShuntIndex = 0;
            shuntView.OperMode = opMode;
            var url = "http://shuntselect.example";

            // Recalculate opens the calculate path under the base address, while insert and update
            // open the base address itself.
            if (opMode == CalcProgramView.OperationModes.Recalculate)
            {
                shuntView.OpenUrl(url + "/calculate");
                return;
            }
            shuntView.OpenUrl(url);
        }
    }
}
