/*
 * Exposes the static PluginContext services through virtual instance properties, so classes can
 * receive them by injection and a subclass can replace them.
 */
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class PluginContextWrapper: IPluginContextWrapper
    {
        public virtual ILog Log => PluginContext.Log;
        public virtual IOperationService Operation => PluginContext.Operations;
        public virtual IPluginIntegrationService Integration => PluginContext.Integration;
        public virtual INotificationService Notification => PluginContext.Notifications;
    }
}
