/*
 * Contract for a component with paired Start and Stop calls.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IHostedService
    {
        void Start();
        void Stop();
    }
}
