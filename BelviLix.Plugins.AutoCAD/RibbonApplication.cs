using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Windows;

namespace BelviLix.Plugins.AutoCAD
{
    /// <summary>
    /// Puts one panel per customer on a shared plugin tab, reusing any tab, panel or button already
    /// there so that repeated builds add nothing twice. Two or more commands go into a split
    /// button, one command gets a single button, and none leaves only the tab and panel.
    /// </summary>
    public class RibbonApplication
    {
        /// <summary>
        /// Title of the plugin Ribbon tab
        /// </summary>
        private const string PluginRibbonTabTitle = "BelviLix Plugins";

        /// <summary>
        /// Available Ribbon commands
        /// </summary>
        private RibbonPanel ribbonPanel;

        /// <summary>
        /// Available ribbon split button
        /// </summary>
        private RibbonSplitButton ribbonSplitButton;

        /// <summary>
        /// Available ribbon button
        /// </summary>
        private RibbonButton ribbonButton;

        /// <summary>
        /// RibbonCommandData list
        /// </summary>
        private List<RibbonCommandData> commandDataList;

        /// <summary>
        /// Command creation flag
        /// </summary>
        private bool itemEventHandling;

        /// <summary>
        /// The name of the customer (e.g. "BelviLix")
        /// </summary>
        private readonly string customerName;

        /// <summary>
        /// Initialize RibbonApplication object.
        /// </summary>
        /// <param name="customerName_"></param>
        /// <param name="commandDataList_"></param>
        public RibbonApplication(string customerName_, List<RibbonCommandData> commandDataList_)
        {
            customerName = customerName_;
            commandDataList = commandDataList_;
            // If the ribbon does not exist yet, nothing is built here. The subscription made in
            // CreateRibbonPanel's finally block retries the build when a matching ribbon item
            // initializes.
            CreateRibbonPanel();
        }

        #region Private methods

        /// <summary>
        /// Waits for the commands to be initialized
        /// </summary>
        /// <param name="sender_"></param>
        /// <param name="args_"></param>
        private void ComponentManagerItemInitialized(object sender_, RibbonItemEventArgs args_)
        {
            // && binds tighter than ||, so this is (Name check) || (Text check). Contains is
            // case-sensitive, so "Plugin" does not match.
            bool isPlugin = !string.IsNullOrEmpty(args_.Item.Name) &&
                                    (args_.Item.Name.Contains("plugin") || args_.Item.Name.Contains("Magi")) ||
                            !string.IsNullOrEmpty(args_.Item.Text) &&
                                    (args_.Item.Text.Contains("plugin") || args_.Item.Text.Contains("Magi"));

            if (isPlugin)
            {
                // Guards against re-entry, because building the panel can raise ItemInitialized
                // again while this handler is still running.
                if (!itemEventHandling)
                {
                    itemEventHandling = true;

                    // While the ribbon is still null, the handler stays subscribed and waits for
                    // the next matching item.
                    if (ComponentManager.Ribbon != null) 
                    {
                        // Needed to be changed because after new tab createon, the new RibbonItemEventArgs was call for 4 times plus created new RibbonPanel each time
                        ComponentManager.ItemInitialized -= ComponentManagerItemInitialized;
                        // CreateRibbonPanel subscribes again in its finally block, so the handler
                        // stays registered exactly once.
                        CreateRibbonPanel();
                    }

                    itemEventHandling = false;
                }
            }
        }

        /// <summary>
        /// Create RibbonCommands
        /// </summary>
        private void CreateRibbonPanel()
        {
            // Every exception is swallowed, and the finally block still subscribes. A failed build
            // is therefore retried on the next matching item instead of reaching the host.
            try
            {
                if (ComponentManager.Ribbon != null)
                {
                    // Create the Plug-ins Ribbon tab and panel
                    ribbonPanel = GetPluginRibbonPanel();

                    // A null list throws here and is swallowed by the catch below.
                    if (commandDataList.Count >= 2)
                    {
                        GetPluginRibbonSplitButton();
                        foreach (RibbonCommandData commandData in commandDataList)
                        {
                            AddButtonToRibbonSplitButton(commandData);
                        }
                    }
                    else if (commandDataList.Count == 1)
                    {
                        GetPluginRibbonButton();
                        CreateAndAddButton();
                    }
                }
            }
            catch (System.Exception)
            {
                // ignored
            }
            finally
            {
                ComponentManager.ItemInitialized += ComponentManagerItemInitialized;
            }
        }

        /// <summary>
        /// Create the Plug-ins Ribbon tab and panel
        /// </summary>
        /// <returns></returns>
        private RibbonPanel GetPluginRibbonPanel()
        {
            RibbonControl ribbonControl = ComponentManager.Ribbon;
            
            // Setting IsActive below switches to the plugin tab. Saving the current tab lets it be
            // restored so the user's view does not jump.
            RibbonTab activeTab = ribbonControl.ActiveTab;
            
            RibbonTab pluginRibbonTab = new RibbonTab
            {
                Name = PluginRibbonTabTitle,
                Title = PluginRibbonTabTitle,
                Id = PluginRibbonTabTitle
            };

            bool pluginTabAllreadyExist = false;

            // Matching by Title lets several RibbonApplication instances share one tab instead of
            // each adding its own.
            foreach (RibbonTab rt in ribbonControl.Tabs)
            {
                if (rt.Title == PluginRibbonTabTitle)
                {
                    pluginRibbonTab = rt;
                    pluginTabAllreadyExist = true;
                    break;
                }
            }

            if (!pluginTabAllreadyExist)
            {
                ribbonControl.Tabs.Add(pluginRibbonTab);
                pluginTabAllreadyExist = true;
            }

            pluginRibbonTab.IsActive = true;

            RibbonPanelSource pluginRibbonPanelSource = new RibbonPanelSource { Title = customerName };

            var ribbonPanel_ = new RibbonPanel { Source = pluginRibbonPanelSource };

            bool ribbonPanelExist = false;

            // Each customer gets its own panel, identified by the panel source title.
            foreach (RibbonPanel rp in pluginRibbonTab.Panels)
            {
                if (rp.Source.Title == customerName)
                {
                    ribbonPanel_ = rp;
                    ribbonPanelExist = true;
                    break;
                }
            }

            if (!ribbonPanelExist)
            {
                pluginRibbonTab.Panels.Add(ribbonPanel_);
                ribbonPanelExist = true;
            }

            ribbonPanel_.IsVisible = true;

            ribbonControl.ActiveTab = activeTab;

            return ribbonPanel_;
        }

        /// <summary>
        /// Get RibbonButtons from RibbonPanel
        /// </summary>
        private void GetPluginRibbonButton()
        {
            ribbonButton = null;

            // Contains is a partial match, so a button whose name only includes the command name
            // is also found. With an empty CommandName, the first named RibbonButton matches.
            foreach (var button in ribbonPanel.Source.Items)
            {
                if (!string.IsNullOrEmpty(button.Name) && button.Name.Contains(this.commandDataList[0].CommandName) &&
                    button is RibbonButton)
                {
                    ribbonButton = button as RibbonButton;
                    break;
                }
            }
        }

        /// <summary>
        /// if the ribbonButton is null will create a new RibbonButton or if CommandName is in commandDataList but not match with ribbonButton name will create a new one and insert it in the RibbonPanel
        /// </summary>
        private void CreateAndAddButton()
        {
            // An exact name match is required here, so a button found only by partial match gets a
            // new button added beside it. An empty CommandName reuses whatever was found.
            if (ribbonButton == null || (!string.IsNullOrEmpty(commandDataList[0].CommandName) && !commandDataList[0].CommandName.Equals(ribbonButton.Name)))
            {
                ribbonButton = CreateNewButton(commandDataList[0]);
                // Inserted at index 0, so the single button comes before any other panel items.
                ribbonPanel.Source.Items.Insert(0, ribbonButton);
            }
        }

        /// <summary>
        /// Get the existing plugin RibbonSplitButton or create and add a new one
        /// </summary>
        private void GetPluginRibbonSplitButton()
        {
            RibbonSplitButton rsb = new RibbonSplitButton
            {
                Text = customerName,
                ShowText = true,
                ShowImage = true,
                IsSplit = true,
                Size = RibbonItemSize.Large
            };

            foreach (RibbonItem ribbonItem in ribbonPanel.Source.Items)
            {
                // The split button is identified by Text equal to customerName, which is the Text
                // given to new split buttons above.
                if (ribbonItem.Text.Equals(rsb.Text) && ribbonItem is RibbonSplitButton)
                {
                    ribbonSplitButton = ribbonItem as RibbonSplitButton;
                    return;
                }
            }

            // Appended after existing items, unlike the single button, which is inserted at the
            // front.
            ribbonPanel.Source.Items.Add(rsb);
            ribbonSplitButton = rsb;
        }

        /// <summary>
        /// Add button to ribbon split button
        /// </summary>
        /// <param name="commandData_"></param>
        private void AddButtonToRibbonSplitButton(RibbonCommandData commandData_)
        {
            // The button is created first so its Name, the CommandName, can be compared. An
            // existing entry with the same name is kept, so rebuilding never duplicates entries.
            RibbonButton ribbonButton_ = CreateNewButton(commandData_);

            bool exist = false;
            foreach (RibbonItem item in ribbonSplitButton.Items)
            {
                if (item.Name.Equals(ribbonButton_.Name))
                {
                    exist = true;
                    break;
                }
            }

            if (!exist)
            {
                ribbonSplitButton.Items.Add(ribbonButton_);
            }
        }

        /// <summary>
        /// Enable tooltips for Ribbon button
        /// </summary>
        /// <param name="commandData_"></param>
        /// <param name="button_"></param>
        private void EnableButtonTooltip(RibbonCommandData commandData_, ref RibbonButton button_)
        {
            RibbonToolTip rtt_ = new RibbonToolTip
            {
                Title = commandData_.CommandName,
                Content = commandData_.ShortTooltip,
                ExpandedContent = commandData_.ExpandedTooltip,
                ExpandedImage = commandData_.TooltipImage,
                IsHelpEnabled = false
            };
            button_.ToolTip = rtt_;
            button_.IsToolTipEnabled = true;
        }

        /// <summary>
        /// Method that creates a new RibbonButton
        /// </summary>
        /// <param name="commandData_"></param>
        /// <returns></returns>
        private RibbonButton CreateNewButton(RibbonCommandData commandData_)
        {
            // Name and Text both take CommandName, and the duplicate checks in this class compare
            // against Name.
            RibbonButton ribbonButton_ = new RibbonButton
            {
                CommandParameter = commandData_.ExecCommand,
                Text = commandData_.CommandName,
                Name = commandData_.CommandName,
                Description = commandData_.ExpandedTooltip,
                ShowText = true,
                ShowImage = true,
                LargeImage = commandData_.LargeImage,
                Image = commandData_.SmallImage,
                KeyTip = commandData_.CommandName,
                Size = RibbonItemSize.Large,
                Orientation = Orientation.Vertical,
                CommandHandler = new RibbonCommandHandler()
            };

            EnableButtonTooltip(commandData_, ref ribbonButton_);

            return ribbonButton_;
        }

        #endregion
    }
}
