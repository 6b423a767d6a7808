// Stand-in for AutoCAD's ribbon (Autodesk.Windows): tabs, panels, panel sources, split buttons,
// buttons and tooltips kept as objects, with WPF types where AutoCAD's ribbon has them. It shows
// nothing. The ribbon is there from the start, as in AutoCAD's window.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public class RibbonItemEventArgs : EventArgs
    {
        /// <summary>
        /// Item has no setter or constructor here, so it is always null, unlike AutoCAD, where it
        /// gives the item being initialized.
        /// </summary>
        public RibbonItem Item { get; }
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

#pragma warning disable 67 // raised by AutoCAD's window as its items initialize; there is none here
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
#pragma warning restore 67
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }
    }

    public class RibbonTab
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Id { get; set; }

        public bool IsActive { get; set; }

        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool IsVisible { get; set; }
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItem
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public string KeyTip { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public RibbonItemSize Size { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }

        public object ToolTip { get; set; }

        public bool IsToolTipEnabled { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }

        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public Orientation Orientation { get; set; }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public bool IsSplit { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public object ExpandedContent { get; set; }

        public ImageSource ExpandedImage { get; set; }

        public bool IsHelpEnabled { get; set; }
    }
}
