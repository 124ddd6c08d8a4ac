/*
 * Code-behind for the customer PIN window: it binds the view model as DataContext and lets the
 * title bar drag the window.
 */
using System.Windows.Input;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Dialogs;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Views
{
    public partial class CustomerPinWindow
    {
        internal CustomerPinWindow(CustomerPinViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be pressed, which holds inside this
            // handler.
            DragMove();
        }
    }
}
