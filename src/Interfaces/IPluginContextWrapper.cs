/*
 * Groups the plugin's log, operation, integration and notification services behind one interface.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IPluginContextWrapper
    {
        ILog Log { get; }
        IOperationService Operation { get; }
        IPluginIntegrationService Integration { get; }
        INotificationService Notification { get; }
    }
}
