/*
 * Hosted service that wires the plugin into the front application. Start encrypts the config
 * values, makes sure a WPF Application runs on its own STA thread, and then registers the payment
 * screen button, the cheque task processor, the cash register factory and a culture change
 * handler. Each registration's disposable goes into one CompositeDisposable. Stop disposes that
 * collection to remove all of these registrations together, then asks the WPF dispatcher to shut
 * down. Because Encrypt runs first, a missing setting throws before any UI thread or registration
 * is created.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Resto.Front.Api.UI;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Infrastructure
{
	/// <summary>
	/// Класс для регистрации плагина.
	/// </summary>
	internal sealed class Subscription : IHostedService
	{
		private readonly IEncryptConfig _encryptConfig;
		private readonly IButtonToPaymentScreen _buttonToPayment;
		private readonly ICashRegisterFactory _cashRegisterFactory;
		private readonly IChequeTaskProcessor _chequeTaskProcessor;
		private readonly CompositeDisposable _subscriptions;
		private readonly IPluginContextWrapper _pluginContext;
		
		public Subscription(
			IPluginContextWrapper pluginContext,
			ICashRegisterFactory cashRegisterFactory,
			IChequeTaskProcessor chequeTaskProcessor,
			IEncryptConfig encryptConfig, IButtonToPaymentScreen buttonToPayment)
		{
			_cashRegisterFactory = cashRegisterFactory;
			_chequeTaskProcessor = chequeTaskProcessor;
			_encryptConfig = encryptConfig;
			_buttonToPayment = buttonToPayment;
			_subscriptions = new CompositeDisposable();
			_pluginContext = pluginContext;
		}

		public void Start()
		{
			_encryptConfig.Encrypt();
			InitializeUiDispatcher();
			Subscribe();
		}

		public void Stop()
		{
			Unsubscribe();
			ShutdownUiDispatcher();
		}

		private void Subscribe()
		{
			// The returned tuple's second item is the disposable kept for unregistering. The click
			// handler passes the Id of the callback tuple's first item to the customer PIN
			// handler.
			_subscriptions.Add(_pluginContext.Operation.AddButtonToPaymentScreen
			(
				Language.CustomerPinButtonCaption,
				false,
				true,
				x => _buttonToPayment.CustomerPinButton(x.Item1.Id), 
				"F1 M 12,2 C 9.79,2 8,3.79 8,6 C 8,8.21 9.79,10 12,10 C 14.21,10 16,8.21 16,6 C 16,3.79 14.21,2 12,2 Z M 4,18 L 4,16 C 4,14.09 7.58,12 12,12 C 12.9,12 13.76,12.12 14.55,12.34 C 13.58,13.12 12.89,14.22 12.64,15.5 L 4,15.5 Z M 15,16 L 15,22 L 23,22 L 23,16 Z M 21.5,16 L 21.5,15 C 21.5,13.62 20.38,12.5 19,12.5 C 17.62,12.5 16.5,13.62 16.5,15 L 16.5,16 Z M 20.5,16 L 20.5,15 C 20.5,14.17 19.83,13.5 19,13.5 C 18.17,13.5 17.5,14.17 17.5,15 L 17.5,16 Z M 19,18.75 C 19.55,18.75 20,18.3 20,17.75 C 20,17.2 19.55,16.75 19,16.75 C 18.45,16.75 18,17.2 18,17.75 C 18,18.3 18.45,18.75 19,18.75 Z M 18.5,18.75 L 19.5,18.75 L 19.5,20.5 L 18.5,20.5 Z"
			).Item2);
			
			_subscriptions.Add(_pluginContext.Operation.RegisterChequeTaskProcessor(_chequeTaskProcessor));
			_subscriptions.Add(_pluginContext.Operation.RegisterCashRegisterFactory(_cashRegisterFactory));
			// Each culture change applies the new culture and UI culture as defaults for new
			// threads and to the thread running the handler.
			_subscriptions.Add(_pluginContext.Notification.CurrentCultureChanged.Subscribe(cultures => InitLocalization(cultures.Item1, cultures.Item2)));
		}

		private void Unsubscribe()
		{
			_subscriptions.Dispose();
		}

		private void InitLocalization(System.Globalization.CultureInfo culture = null, System.Globalization.CultureInfo uiCulture = null)
		{
			// Host terminal settings are read only when both arguments are null. If just one is
			// null, that null is assigned as is.
			if (culture == null && uiCulture == null)
			{
				var currentSettings = _pluginContext.Operation.GetHostTerminalSettings();
				culture = currentSettings.Culture;
				uiCulture = currentSettings.UICulture;
			}

			System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = uiCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}
		
		/// <summary>
		/// Запускает Dispatcher в отдельном STA-потоке.
		/// </summary>
		private static void InitializeUiDispatcher()
		{
			// Если Dispatcher уже был запущен, то ничего не делаем.
			if (Application.Current != null)
			{
				// Returning here reuses the existing Application, since WPF allows only one per
				// application domain.
				return;
			}
			
			var uiThreadStartedSignal = new ManualResetEvent(false);
			try
			{
				var uiThread = new Thread(() =>
				{
					// OnExplicitShutdown keeps the application and its dispatcher running with no
					// windows open, until ShutdownUiDispatcher ends it.
					var app = new Application
					{
						ShutdownMode = ShutdownMode.OnExplicitShutdown
					};
					StartupEventHandler onStartup = null;
					onStartup = (s, e) =>
					{
						uiThreadStartedSignal.Set();
						// The handler removes itself so the signal is set only once.
						app.Startup -= onStartup;
					};
					app.Startup += onStartup;
					app.Run();
				});
				// WPF requires a single-threaded apartment thread.
				uiThread.SetApartmentState(ApartmentState.STA);
				uiThread.Start();

				// Start blocks here until the Startup event fires, so the UI dispatcher is running
				// before Subscribe is called.
				uiThreadStartedSignal.WaitOne();
			}
			finally
			{
				uiThreadStartedSignal?.Dispose();
			}
		}

		/// <summary>
		/// Останавливает Dispatcher
		/// </summary>
		private static void ShutdownUiDispatcher()
		{
			// BeginInvokeShutdown queues the shutdown and returns without waiting for it. With no
			// Application, nothing happens.
			Application.Current?.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
		}
	}
}
