/*
 * Contract for persisting invoice receipt numbers, reading them back by cheque task id or as the
 * latest one, and setting the invoice number directly.
 */
using System;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Storages;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IStorage
    {
        void SetInvoiceNumber(int number);
        void SaveInvoiceNumber(InvoiceReceiptNumber invoiceReceiptNumber);
        InvoiceReceiptNumber GetInvoiceReceiptNumberByChequeTaskId(Guid chequeTaskId);
        InvoiceReceiptNumber GetLastInvoiceReceiptNumber();
    }
}
