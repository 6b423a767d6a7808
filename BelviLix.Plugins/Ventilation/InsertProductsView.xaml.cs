using System.Windows;
using BelviLix.Plugins.Application.ViewModels;

namespace BelviLix.Plugins.Ventilation
{
    /// <summary>
    /// Lists each space's product instances; OK closes it with true.
    /// </summary>
    public partial class InsertProductsView : Window
    {
        public InsertProductsView(InsertProductsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
