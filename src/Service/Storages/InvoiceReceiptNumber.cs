/*
 * Entity stored by PluginDbContext that links a cheque task id to an invoice receipt number. It
 * also serialises to and from JSON under the same property names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Storages
{
    internal class InvoiceReceiptNumber
    {
        /// <summary>
        /// Int key, which by Entity Framework convention is generated by the database on insert.
        /// </summary>
        [Key]
        public int Id { get; set; }
        [JsonProperty("ChequeTaskId")]
        public Guid ChequeTaskId { get; set; }
        [JsonProperty("Number")]
        public int Number { get; set; }

        /// <summary>
        /// Parameterless constructor so Entity Framework can materialise rows.
        /// </summary>
        public InvoiceReceiptNumber()
        {
        }

        [JsonConstructor]
        private InvoiceReceiptNumber(int id, Guid chequeTaskId, int number)
        {
            Id = id;
            Number = number;
            ChequeTaskId = chequeTaskId;
        }

        /// <summary>
        /// Id is passed as 0 so the database assigns the real key when the record is saved.
        /// </summary>
        public static InvoiceReceiptNumber Create(Guid chequeTaskId, int Number)
        {
            return new InvoiceReceiptNumber(0, chequeTaskId, Number);
        }
    }
}
