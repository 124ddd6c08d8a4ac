/*
 * Persists invoice receipt numbers through a fresh PluginDbContext per call. A private lock
 * serialises all reads and writes made through this instance. The newest row by Id counts as the
 * current number: SetInvoiceNumber seeds a starting value only if it moves ahead, and
 * GetLastInvoiceReceiptNumber reads that row back.
 */
using System;
using System.Linq;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Storages
{
    internal sealed class Storage : IStorage
    {
        private readonly ILog _log;
        private readonly object _lock;

        public Storage(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
            _lock = new object();
        }

        public void SetInvoiceNumber(int number)
        {
            PluginLog.StartMethod(_log, $"number {number}");

            // The lock serialises calls made through this Storage instance only; other connections
            // to the file rely on the database's own locking.
            lock (_lock)
            {
                using (var db = new PluginDbContext())
                {
                    var last = db.InvoiceReceiptNumbers.OrderByDescending(x => x.Id).FirstOrDefault();

                    // If the table is empty, last is null, the lifted comparison is false and the
                    // seed is written. For example, with last Number 100, a call with 50 or 100
                    // returns here, while a call with 150 adds a new row.
                    if (last?.Number >= number)
                    {
                        PluginLog.FinishMethod(_log, "Default number already set");
                        return;
                    }


                    PluginLog.DebugInfo(_log, $"Default number set {number}");

                    // A seed row has no cheque task, so it is stored with Guid.Empty as its
                    // ChequeTaskId.
                    var createRecord = InvoiceReceiptNumber.Create(Guid.Empty, number);

                    db.InvoiceReceiptNumbers.Add(createRecord);
                    db.SaveChanges();
                }
            }

            PluginLog.FinishMethod(_log);
        }

        public void SaveInvoiceNumber(InvoiceReceiptNumber invoiceReceiptNumber)
        {
            PluginLog.StartMethod(_log, nameof(invoiceReceiptNumber), invoiceReceiptNumber);

            lock (_lock)
            {
                using (var db = new PluginDbContext())
                {
                    db.InvoiceReceiptNumbers.Add(invoiceReceiptNumber);
                    db.SaveChanges();
                }
            }

            PluginLog.FinishMethod(_log);
        }

        public InvoiceReceiptNumber GetInvoiceReceiptNumberByChequeTaskId(Guid chequeTaskId)
        {
            PluginLog.StartMethod(_log, $"chequeTaskId {chequeTaskId}");
            
            lock (_lock)
            {
                using (var db = new PluginDbContext())
                {
                    // FirstOrDefault returns null when no row has this cheque task id; if several
                    // rows share it, only one of them is returned.
                    var invoiceReceiptNumber = db.InvoiceReceiptNumbers.FirstOrDefault(x => x.ChequeTaskId == chequeTaskId);

                    PluginLog.FinishMethod(_log, nameof(invoiceReceiptNumber), invoiceReceiptNumber);
                    return invoiceReceiptNumber;
                }
            }
        }

        public InvoiceReceiptNumber GetLastInvoiceReceiptNumber()
        {
            PluginLog.StartMethod(_log);
            
            lock (_lock)
            {
                using (var db = new PluginDbContext())
                {
                    // Newest by Id, which may be a seed row from SetInvoiceNumber as well as a
                    // saved receipt; null on an empty table.
                    var invoiceReceiptNumber = db.InvoiceReceiptNumbers.OrderByDescending(x => x.Id).FirstOrDefault();

                    PluginLog.FinishMethod(_log, nameof(invoiceReceiptNumber), invoiceReceiptNumber);
                    return invoiceReceiptNumber;
                }
            }
        }
    }
}
