/*
 * Code-behind for the order number window. It binds the view model and wires the close action to
 * this window's DialogResult, so the window works even if the creator sets no close action.
 */
using System.Windows.Input;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Views
{
    public partial class OrderNumberWindow
    {
        internal OrderNumberWindow(OrderNumberViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.SetCloseAction(result => DialogResult = result);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Called from the left-button-down handler, which meets DragMove's requirement that
            // the button be pressed.
            DragMove();
        }
    }
}
