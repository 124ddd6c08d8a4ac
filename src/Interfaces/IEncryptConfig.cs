/*
 * Contract for a configuration that can encrypt itself through a single call.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IEncryptConfig
    {
        void Encrypt();
    }
}
