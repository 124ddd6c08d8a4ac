/*
 * Contract that returns query information and a DirectIoResult for a given QueryInfoType.
 */
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IQueryInfoManager
    {
        QueryInfoResult GetQueryInfoResult();
        DirectIoResult InitialCommandCode(QueryInfoType queryInfoType);
    }
}
