/*
 * Shows the modal order number window on the WPF UI thread and returns the typed order number. It
 * returns string.Empty when the user cancels or any exception occurs.
 */
using System;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Views;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Dialogs
{
    internal sealed class OrderNumberDialogService : IOrderNumberDialogService
    {
        private readonly ILog _log;
        public OrderNumberDialogService(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
        }

        public string Show() //Функция возврата ответа требуемого типа
        {
            PluginLog.StartMethod(_log);
            
            try
            {
                // Invoke marshals to the UI thread and waits, so Show returns only after the
                // window has closed.
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var vm = new OrderNumberViewModel(); //Создаём временный вью-модель
                    var win = new OrderNumberWindow(vm); //Создаём временный вью
                    // This replaces the close action that OrderNumberWindow's constructor set with
                    // one that does the same thing, setting the window's DialogResult.
                    vm.SetCloseAction(result => win.DialogResult = result);

                    var dialogResult = win.ShowDialog();

                    PluginLog.DebugInfo(_log, $"dialogResult is {dialogResult ?? false}");

                    // A null DialogResult counts as a cancel, so callers cannot tell a cancel from
                    // an error; both give an empty string.
                    var result = dialogResult ?? false ? vm.OrderNumber : string.Empty;

                    PluginLog.FinishMethod(_log, nameof(dialogResult), dialogResult);
                    
                    return result;
                });
            }
            catch (Exception e)
            {
                PluginLog.DebugError(_log, e);

                return string.Empty;
            }
        }
    }
}
