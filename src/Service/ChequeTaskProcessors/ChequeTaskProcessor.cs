/*
 * Before each cheque is printed, this builds the receipt markup for the cheque task through the
 * plugin context and stores it in a receipt memory cache under the task's Id, where other
 * components can pick it up later. Every other cash-register hook is an empty method, and the
 * processor reports itself as not primary.
 */
using System.Linq;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.ChequeTaskProcessors
{
	internal sealed class ChequeTaskProcessor : IChequeTaskProcessor
	{
		/// <summary>
		/// Supplies the DeviceId used to pick the matching register from the host terminal's points
		/// of sale.
		/// </summary>
		private readonly IPluginCashRegisterSettings _pluginCashRegisterSettings;
		private readonly IPluginContextWrapper _pluginContextWrapper;
		/// <summary>
		/// Shared cache that receives one markup entry per cheque task, keyed by the task Id.
		/// </summary>
		private readonly IReceiptMemoryCache _receiptMemoryCache;

		public BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions,
			IViewManager viewManager)
		{
			// Looks up the point of sale whose register matches the configured device; points of
			// sale without a register are passed over, and with no match the markup gets no register.
			var cashRegister = _pluginContextWrapper.Operation.GetHostTerminalPointsOfSale().FirstOrDefault(x => x.CashRegister?.Id == _pluginCashRegisterSettings.DeviceId)?.CashRegister;

			// The markup is built from the task and its extensions even when no register was
			// found; in that case a null register is passed.
			var markup = _pluginContextWrapper.Operation.GetReceiptMarkup(chequeTask, chequeExtensions, cashRegister);
			_receiptMemoryCache.AddReceipt(chequeTask.Id, markup);
			// An empty result is returned, so this step leaves the cheque itself unchanged.
			return new BeforeDoCheckActionResult();
		}

		public ChequeTaskProcessor(IPluginContextWrapper pluginContextWrapper, IPluginCashRegisterSettings pluginCashRegisterSettings, IReceiptMemoryCache receiptMemoryCache)
		{
			_pluginCashRegisterSettings = pluginCashRegisterSettings;
			_pluginContextWrapper = pluginContextWrapper;
			_receiptMemoryCache = receiptMemoryCache;
		}

		public bool IsPrimary => false;

		/// <summary>
		/// The remaining hooks have no body; only BeforeDoCheckAction does any work in this
		/// processor.
		/// </summary>
		public void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager) { }

		public void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager) { }

		public void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager) { }

		public void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager) { }

		public void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager) { }

		public void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager) { }

		public void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager) { }

		public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager) { }

		public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager) { }

		public void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager) { }

		public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager) { }
	}
}
