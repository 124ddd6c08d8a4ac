/*
 * Plugin entry point. The constructor builds the dependency container and resolves the config
 * validator. It then checks the trial licence and the configuration, and shows a success
 * notification. Any exception thrown along the way is caught: an error message is shown, the
 * failure is logged and the plugin is shut down. The container is added to a disposable
 * collection, and Dispose later releases that collection, so whatever the container holds is freed
 * when the host unloads the plugin.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Infrastructure;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Validators;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Exceptions;
using Microsoft.Extensions.DependencyInjection;

namespace Resto.Front.Api.ETimsFiscalPlugin
{
    [UsedImplicitly]
    [PluginLicenseModuleId(21120001)]
    public class ETimsFiscalPlugin : IFrontPlugin
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Holds every disposable the plugin owns, here the DI container; disposing it releases
        /// them all in one call.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private readonly IValidator _validate;

        internal static readonly SynchronizationContext _mainSynchronizationContext = new SynchronizationContext();

        public ETimsFiscalPlugin()
        {
            PluginLog.StartMethod(PluginContext.Log);

            try
            {
                // Installed on the constructing thread before the container is built, so services
                // created during construction see this context as current.
                SynchronizationContext.SetSynchronizationContext(_mainSynchronizationContext);

                var container = new DIContainer();

                _serviceProvider = container.Services;

                _validate = _serviceProvider.GetRequiredService<IValidator>();

                // Registered before the licence and config checks, so the container is still
                // disposed through Dispose even when a check below throws.
                _subscriptions.Add(container);

                // Both checks throw PluginSettingsException so that they share the catch block
                // below, which reports the text to the user and shuts the plugin down.
                if (LicenseValidator.IsTrialVersionExpired())
                {
                    throw new PluginSettingsException(Language.TrialVersionActiveUntil);
                }

                if (!_validate.IsValidConfig(out var message))
                {
                    throw new PluginSettingsException(message);
                }

                PluginContext.Operations.AddNotificationMessage(
                    $"{Language.PluginStartedSuccessfully} {GlobalConst.NamePlugin}",
                    GlobalConst.NamePlugin,
                    GlobalConst.TimeOutMessage);

                PluginLog.FinishMethod(PluginContext.Log, $"Plugin {GlobalConst.NamePlugin} started successfully");
            }
            catch (Exception e)
            {
                PluginContext.Operations.AddErrorMessage(
                    $"{Language.PluginFailedToStart} {e.Message}",
                    GlobalConst.NamePlugin,
                    GlobalConst.TimeOutMessage);

                PluginLog.DebugError(PluginContext.Log, "Plugin not started", e);

                // The plugin is stopped rather than left half-initialised without a valid config
                // or licence.
                PluginContext.Shutdown();
            }
        }

        public void Dispose()
        {
            try
            {
                // Exceptions are logged and swallowed so that teardown never throws back into the
                // host.
                _subscriptions.Dispose();
            }
            catch (Exception e)
            {
                PluginLog.DebugError(PluginContext.Log, e);
            }
        }
    }
}
