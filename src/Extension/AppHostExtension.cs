/*
 * Registers hosted services with the dependency injection container and starts or stops them
 * through the built service provider. StartHost and StopHost both resolve the registered
 * IHostedService collection, so registration has to happen before the provider is built.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class AppHostExtension
    {
        public static IServiceCollection AddHostedService<THostedService>(this IServiceCollection services)
            where THostedService : class, IHostedService
        {
            if (services is null)
            {
                throw new ArgumentNullException();
            }

            // TryAddEnumerable skips a second registration of the same implementation type, so
            // adding one class twice still starts it once; as a singleton, Start and Stop reach
            // the same instance.
            services.TryAddEnumerable(ServiceDescriptor.Singleton<IHostedService, THostedService>());
            return services;
        }

        /// <summary>
        /// Metod stratr hosted servises
        /// </summary>
        public static void StartHost(this IServiceProvider services)
        {
            foreach (IHostedService hostedService in services.GetServices<IHostedService>())
            {
                hostedService.Start();
            }
        }

        /// <summary>
        /// Metod stop hosted servises
        /// </summary>
        public static void StopHost(this IServiceProvider services)
        {
            // Reversed so services stop in the opposite order to the one they were started in.
            foreach (IHostedService hostedService in services.GetServices<IHostedService>().Reverse())
            {
                hostedService.Stop();
            }
        }
    }
}
