/*
 * Builds the plugin's dependency injection container, with every service registered as a singleton
 * so each interface resolves to one shared instance per provider. The constructor registers the
 * services, builds the provider and then starts its host. Dispose stops the host and then disposes
 * the provider, logging failures from either step instead of throwing them.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.MemoryCache;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Validators;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Storages;
using Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.Dialogs;
using Resto.Front.Api.ETimsFiscalPlugin.Service.CashRegisterFactories;
using Resto.Front.Api.ETimsFiscalPlugin.Service.ChequeTaskProcessors;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Encrypt;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Infrastructure
{
	/// <summary>
	/// Запускает хост и регистрирует DI.
	/// </summary>
	internal class DIContainer : IDisposable
	{
		internal readonly ServiceProvider Services;
		/// <summary>
		/// Taken from the static PluginContext because this class builds the container rather than
		/// being resolved from it.
		/// </summary>
		private readonly ILog _log = PluginContext.Log;

		internal DIContainer()
		{
			IServiceCollection serviceCollection = new ServiceCollection();
			RegisterServices(serviceCollection);

			Services = serviceCollection.BuildServiceProvider();

			// StartHost is called on the built provider, so every registration must be in place
			// before this line.
			Services.StartHost();
		}

		internal static void RegisterServices(IServiceCollection services)
		{
			services.AddSingleton<IPluginCashRegisterSettings, PluginCashRegisterSettings>();
			services.AddSingleton<ICustomerPinDataMemoryCache, CustomerPinDataMemoryCache>();
			
			services.AddSingleton<IOrderNumberDialogService, OrderNumberDialogService>();
			services.AddSingleton<ICustomerPinDialogService, CustomerPinDialogService>();
			services.AddSingleton<IButtonToPaymentScreen, ButtonToPaymentScreen>();
			
			services.AddSingleton<IETimsFiscalHttpClient, ETimsFiscalHttpClient>();
			services.AddSingleton<IPluginContextWrapper, PluginContextWrapper>();
			services.AddSingleton<IChequeTaskProcessor, ChequeTaskProcessor>();
			services.AddSingleton<ICashRegisterFactory, CashRegisterFactory>();
			services.AddSingleton<IReceiptMemoryCache, ReceiptMemoryCache>();

			services.AddSingleton<IQueryInfoManager, QueryInfoManager>();
			services.AddSingleton<ISalesItemManager, SalesItemManager>();
			
			services.AddSingleton<ISettingsService, SettingsService>();
			services.AddSingleton<IEncryptConfig, EncryptConfig>();
			services.AddSingleton<IEncryptor, Encryptor>();
			services.AddSingleton<IValidator, Validator>();
			services.AddSingleton<IStorage, Storage>();
			services.AddSingleton<HttpClient>();
			
			// Subscription's constructor needs the plugin context wrapper, cash register factory,
			// cheque task processor, encrypt config and payment button service, all registered
			// above.
			services.AddHostedService<Subscription>();
			
			services.AddMemoryCache(options =>
			{
				// When the cache compacts it aims to remove 75% of its entries, and expired
				// entries are scanned for at most once every two minutes.
				options.CompactionPercentage = 0.75;
				options.ExpirationScanFrequency = TimeSpan.FromMinutes(2);
			});
		}

		public void Dispose()
		{
			try
			{
				Services.StopHost();	
			}
			catch (Exception exception)
			{
				PluginLog.DebugError(_log, exception);
			}
			
			// Disposal has its own try so it still runs when stopping the host fails.
			try
			{
				Services.Dispose();
			}
			catch (Exception exception)
			{
				PluginLog.DebugError(_log, exception);
			}
		}
	}
}
