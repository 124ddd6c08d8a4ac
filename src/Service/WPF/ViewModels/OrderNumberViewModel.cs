/*
 * View model for the order number window. Its Confirm command stays disabled until the number has
 * non-whitespace text, and both commands close the window through the injected close action.
 */
using System;
using System.Windows.Input;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels
{
    internal sealed class OrderNumberViewModel : ViewModelBase
    {
        private Action<bool?> _closeWindow;

        private string _orderNumber = string.Empty;

        public string OrderNumber
        {
            get => _orderNumber;
            set => SetField(ref _orderNumber, value);
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        internal OrderNumberViewModel()
        {
            // Confirm passes true and Cancel passes false, which the window turns into its
            // DialogResult.
            ConfirmCommand = new RelayCommand(() => _closeWindow?.Invoke(true), () => !string.IsNullOrWhiteSpace(OrderNumber));
            CancelCommand = new RelayCommand(() => _closeWindow?.Invoke(false));
        }

        internal void SetCloseAction(Action<bool?> closeWindow)
        {
            _closeWindow = closeWindow;
        }
    }
}
