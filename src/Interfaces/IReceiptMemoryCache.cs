/*
 * Contract for caching print documents by cheque task id; adding accepts a null id, and lookup
 * uses the try pattern.
 */
using System;
using Resto.Front.Api.Data.Print;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IReceiptMemoryCache
    {
        void AddReceipt(Guid? chequeTaskID, Document document);
        bool TryGetReceipt(Guid chequeTaskID, out Document document);
    }
}
