/*
 * Shows the modal customer PIN window on the WPF UI thread and returns the entered PIN and name.
 * The result is empty data when the user cancels or any exception occurs.
 */
using System;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Views;


namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Dialogs
{
    internal sealed class CustomerPinDialogService : ICustomerPinDialogService
    {
        private readonly ILog _log;
        public CustomerPinDialogService(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
        }

        public CustomerPinData Show(string customerPin, string customerName)
        {
            PluginLog.StartMethod(_log);

            try
            {
                // Dispatcher.Invoke runs the lambda on the application's UI thread and blocks the
                // caller until it returns, so the caller receives the dialog's result
                // synchronously from any thread.
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var customerPinViewModel = new CustomerPinViewModel();
                    customerPinViewModel.SetCustomerPin(customerPin, customerName);
                    var customerPinWindow = new CustomerPinWindow(customerPinViewModel);
                    // The view model's commands close the window by setting DialogResult, which
                    // ends ShowDialog with that value.
                    customerPinViewModel.SetCloseAction(result => customerPinWindow.DialogResult = result);

                    var dialogResult = customerPinWindow.ShowDialog();

                    PluginLog.DebugInfo(_log, $"dialogResult is {dialogResult ?? false}");

                    // A null DialogResult counts as a cancel, so only an explicit true returns the
                    // view model's values.
                    var result = dialogResult ?? false
                        ? CustomerPinData.Create(customerPinViewModel.CustomerPin, customerPinViewModel.CustomerName)
                        : CustomerPinData.CreateEmpty();

                    PluginLog.FinishMethod(_log, nameof(dialogResult), dialogResult);

                    return result;
                });
            }
            catch (Exception e)
            {
                PluginLog.DebugError(_log, e);

                // Errors are reported as a cancel, not thrown to the caller.
                return CustomerPinData.CreateEmpty();
            }
        }
    }
}
