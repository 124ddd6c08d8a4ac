/*
 * View model for the customer PIN window. It holds the editable PIN and name, and exposes Confirm
 * and Cancel commands that close the window through an action supplied by the dialog service.
 */
using System;
using System.Windows.Input;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels
{
    internal sealed class CustomerPinViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until SetCloseAction is called; until then both commands do nothing.
        /// </summary>
        private Action<bool?> _closeWindow;

        private string _customerPin = string.Empty;

        private string _customerName = string.Empty;

        public string CustomerPin
        {
            get => _customerPin;
            set => SetField(ref _customerPin, value);
        }

        public string CustomerName
        {
            get => _customerName;
            set => SetField(ref _customerName, value);
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        internal void SetCustomerPin(string customerPin, string customerName)
        {
            CustomerPin = customerPin;
            CustomerName = customerName;
        }

        internal CustomerPinViewModel()
        {
            // Confirm is enabled only when the PIN has non-whitespace text; the name may stay
            // empty.
            ConfirmCommand = new RelayCommand(() => _closeWindow?.Invoke(true), () => !string.IsNullOrWhiteSpace(CustomerPin));
            CancelCommand = new RelayCommand(() => _closeWindow?.Invoke(false));
        }

        internal void SetCloseAction(Action<bool?> closeWindow)
        {
            _closeWindow = closeWindow;
        }
    }
}
