/*
 * Handles the customer PIN button for an order. It reads the PIN and name already cached for that
 * order, shows the PIN dialog prefilled with them and writes the dialog's result back to the cache
 * under the same order id.
 */
using System;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.Attributes;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class ButtonToPaymentScreen : IButtonToPaymentScreen
    {
        private ICustomerPinDataMemoryCache _CustomerPinDataMemoryCache;

        private readonly ICustomerPinDialogService _customerPin;
        private readonly ILog _log;
        public ButtonToPaymentScreen(IPluginContextWrapper pluginContextWrapper,ICustomerPinDialogService customerPinDialogService,
            ICustomerPinDataMemoryCache dataMemoryCache)
        {
            _CustomerPinDataMemoryCache = dataMemoryCache;
            _customerPin = customerPinDialogService;
            _log = pluginContextWrapper.Log;
        }

        public void CustomerPinButton(Guid orderId)
        {
            PluginLog.StartMethod(_log);

            // The old values only prefill the dialog, so the cashier edits the existing PIN
            // instead of retyping it.
            var oldData = _CustomerPinDataMemoryCache.GetCustomerPinData(orderId);

            var newData = _customerPin.Show(oldData.CustomerPin,oldData.CustomerName);

            // Whatever the dialog returns is passed to Add, including the empty data that a cancel
            // or an error produces.
            _CustomerPinDataMemoryCache.Add(orderId, newData);
                        
            PluginLog.FinishMethod(_log);
        }
        
    }
}
