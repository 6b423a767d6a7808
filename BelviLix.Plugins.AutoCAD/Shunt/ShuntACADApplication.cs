using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using BelviLix.Plugins.Application.Shunt;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
  /// <summary>
  /// Implementation of Shunt application for AutoCAD.
  /// </summary>
  public class ShuntACADApplication: ShuntApplication
  {
    /// <summary>
    /// Ribbon app instancce
    /// </summary>
    private RibbonApplication ribbonApplication;

    /// <summary>
    /// Initialize shunt application.
    /// </summary>
    /// <param name="pluginName_">Name of the plugin.</param>
    public ShuntACADApplication(string pluginName_, string loggingConfigurationFile_) : base(pluginName_, loggingConfigurationFile_)
    {
      // Replaces the base service with the AutoCAD-specific one before any command can run.
      ShuntService = new ShuntACADService(pluginName_);
    }

    /// <summary>
    /// Create the item for ribbon
    /// </summary>
    /// <param name="commandDataList"></param>
    public void CreateRibbonPanel(List<RibbonCommandData> commandDataList)
    {
      // Each call creates a new RibbonApplication with its own ItemInitialized subscription.
      // Ribbon items already present are reused.
      this.ribbonApplication = new RibbonApplication(CustomerData.Customer, commandDataList);
    }

    /// <summary>
    /// Command for inserting shunt comp from won to attach.
    /// </summary>
    /// <param name="pluginVersion">Used plugin version.</param>
    public override void CommandInsert(Version pluginVersion)
    {
      // The version check runs on every invocation, so loading the add-on later in the session
      // takes effect without a restart.
      if (BelviLixLoaded())
      {
        base.CommandInsert(pluginVersion);
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Command for updating shunt components.
    /// </summary>
    /// <param name="pluginVersion_">Used plugin version.</param>
    /// <param name="prompt_">Command line prompt.</param>
    public override void CommandUpdate(Version pluginVersion_, string prompt_)
    {
      if (BelviLixLoaded())
      {
        // Only Update and View prefix the prompt with the application name and a space, for
        // example "App" and "Select" become "App Select". Recalculate, Mirror and Copy pass the
        // prompt unchanged.
        base.CommandUpdate(pluginVersion_, string.Concat(CustomerData.ApplicationName, " ", prompt_));
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Command for re-calculating shunt components.
    /// </summary>
    /// <param name="pluginVersion_">Used plugin version.</param>
    /// <param name="prompt">Prompt for command line.</param>
    public override void CommandRecalculate(Version pluginVersion_, string prompt)
    {
      if (BelviLixLoaded())
      {
        base.CommandRecalculate(pluginVersion_, prompt);
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Command for mirroring shunt components.
    /// </summary>
    /// <param name="prompt">Prompt for coomand line.</param>
    public override void CommandMirror(string prompt)
    {
      if (BelviLixLoaded())
      {
        base.CommandMirror(prompt);
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Command for copying shunt component.
    /// </summary>
    /// <param name="prompt">Prompt for coomand line.</param>
    public override void CommandCopy(string prompt)
    {
      if (BelviLixLoaded())
      {
        base.CommandCopy(prompt);
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Command for viewing shunt components.
    /// </summary>
    /// <param name="prompt">Prompt for coomand line.</param>
    public override void CommandView(string prompt)
    {
      if (BelviLixLoaded())
      {
        base.CommandView(string.Concat(CustomerData.ApplicationName, " ", prompt));
      }
      else
      {
        BelviLixNotLoaded();
      }
    }

    /// <summary>
    /// Get Availavble systems for shunt component insertion.
    /// For Heating will return possible Report Systems.
    /// </summary>
    /// <param name="systems1">List of available heating systems.</param>
    /// <param name="systems2">No more used, set to null.</param>
    public override void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2)
    {
      // Only heating systems are queried. Callers must accept a null second list.
      systems1 = GetBelviLixSystemsWithName("heating");
      systems2 = null;
    }

    /// <summary>
    /// Get name of the host.
    /// </summary>
    /// <returns>Name of the host.</returns>
    public override string GetPlatformName()
    {
      return "AutoCAD";
    }

    /// <summary>
    /// Get version of the host.
    /// </summary>
    /// <returns>Version of the host.</returns>
    public override string GetPlatformVersion()
    {
      // Only major and minor are reported, for example 24.1. Build and revision are dropped.
      return string.Concat(Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major.ToString(),
                           ".",
                           Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor.ToString());
    }

    /// <summary>
    /// Implementation of the Primary System Selection window.
    /// Window openes if multiple systems types are selected.
    /// </summary>
    /// <param name="systems1">List of heating supply and return systems.</param>
    /// <param name="systems2">List of heating primary supply and positive secondary return systems.</param>
    /// <returns>Returns selected systems.</returns>
    public override List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
    {
      var result = new List<string>();

      // Only the first list is offered and systems2 is ignored. Cancel or closing the window gives
      // false or null, so the result is then empty. Otherwise it holds exactly one id.
      var dialog = new SystemSelectionDialog(CustomerData.ApplicationName, systems1);
      bool? dialogSuccess = dialog.ShowDialog();
      if (dialogSuccess.GetValueOrDefault())
      {
        result.Add(dialog.SupplyAndReturnSystemId);
      }

      return result;
    }

    /// <summary>
    /// Gets list of BelviLix Systems with the given name
    /// </summary>
    /// <returns>List of BelviLix Systems</returns>
    private List<BelviLixProjectSystem> GetBelviLixSystemsWithName(string systemName)
    {
      return MagiComUtils.GetMagiComUtilsInstance().GetSystems(systemName);
    }

    /// <summary>
    /// Returns true if the BelviLix project version is correct.
    /// </summary>
    /// <returns>True if BelviLix project is correct version.</returns>
    private bool BelviLixLoaded()
    {
      // The required version is passed as the raw integer, not the formatted string.
      return MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(new BelviLixVersion().Version);
    }

    /// <summary>
    /// Shows Message box that tells that BelviLix project version is incorrect.
    /// </summary>
    private void BelviLixNotLoaded()
    {
      MessageBox.Show
        (
          "BelviLix project version " + new BelviLixVersion() + "\r\nor later is required for this operation.",
          CustomerData.Customer + " Shunt operation",
          MessageBoxButton.OK,
          MessageBoxImage.Stop
        );
    }

    /// <summary>
    /// BelviLix required project data.
    /// </summary>
    private class BelviLixVersion
    {
      /// <summary>
      /// Int version value.
      /// </summary>
      private const int IntVersion = 20151100;

      /// <summary>
      /// Gets the version value.
      /// </summary>
      public int Version
      {
        get
        {
          return IntVersion;
        }
      }

      /// <summary>
      /// Get Str value. 
      /// </summary>
      /// <returns>Formatted string value.</returns>
      public override string ToString()
      {
        string intVersion = IntVersion.ToString();
        // 20151100 becomes "2015" + "." + "11", and the last two digits are dropped. A constant
        // with fewer than six digits would make Substring throw ArgumentOutOfRangeException.
        return string.Concat(intVersion.Substring(0, 4), ".", intVersion.Substring(4, 2));
      }
    }
  }
}
