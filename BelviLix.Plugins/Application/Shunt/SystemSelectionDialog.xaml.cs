using System.Collections.Generic;
using System.Windows;

namespace BelviLix.Plugins.Application.Shunt
{
    /// <summary>
    /// Lists the systems by name; OK with a system chosen closes it with that system's ID.
    /// </summary>
    public partial class SystemSelectionDialog : Window
    {
        public SystemSelectionDialog(string title, List<BelviLixProjectSystem> systems)
        {
            InitializeComponent();
            Title = title;
            SystemList.ItemsSource = systems;
        }

        public string SupplyAndReturnSystemId { get; private set; }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (SystemList.SelectedItem is BelviLixProjectSystem system)
            {
                SupplyAndReturnSystemId = system.ID;
                DialogResult = true;
            }
        }
    }
}
