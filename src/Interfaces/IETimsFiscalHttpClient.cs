/*
 * Contract for sending a typed request for a given SendType and awaiting a typed reply, which must
 * derive from Response.
 */
using System.Threading.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Models;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IETimsFiscalHttpClient
    {
        Task<TResponse> SendData<TRequest, TResponse>(TRequest data, SendType sendType) where TResponse : Response;
    }
}
