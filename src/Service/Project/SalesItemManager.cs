/*
 * Uploads to the eTIMS service every active local product that the service does not yet list.
 * SendNewSaleItems fetches both lists and keeps the local items missing from the server list. It
 * sends those in one AddItemArray request and turns the reply into a message. Each call to the
 * HTTP client is blocked on with Result, so the whole method runs synchronously.
 */
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class SalesItemManager : ISalesItemManager
    {
        private IPluginContextWrapper _pluginContextWrapper;
        private readonly IPluginCashRegisterSettings _pluginCashRegister;
        private readonly IETimsFiscalHttpClient _eTimsFiscal;
        private readonly ILog _log;

        public SalesItemManager(
            IETimsFiscalHttpClient eTimsFiscal,
            IPluginContextWrapper pluginContextWrapper,
            IPluginCashRegisterSettings pluginCashRegister)
        {
            _pluginContextWrapper = pluginContextWrapper;
            _pluginCashRegister = pluginCashRegister;
            _eTimsFiscal = eTimsFiscal;
            _log = _pluginContextWrapper.Log;
        }

        public string SendNewSaleItems()
        {
            _log.StartMethod();
            IEnumerable<SalesItem> salesItemsFromOffice = GetSalesItemsFromOffice();
            IEnumerable<SalesItem> salesItemsFromServer = GetSalesItemsFromServer();
            // The filtered sequence is lazy, so the Except runs again each time it is enumerated,
            // as during request serialization and again in the error join of GetResponseMessage.
            var itemsThatWereNotAdded = FilterSalesItems(salesItemsFromServer, salesItemsFromOffice);

            // The request is sent even when nothing is missing, in which case an empty JSON array
            // is serialized.
            var response = _eTimsFiscal.SendData<IEnumerable<SalesItem>, Response>(itemsThatWereNotAdded, SendType.AddItemArray).Result;
            _log.FinishMethod();

            return GetResponseMessage(response, itemsThatWereNotAdded);
        }

        private IEnumerable<SalesItem> GetSalesItemsFromServer()
        {
            _log.StartMethod();

            SalesItemResponse response = _eTimsFiscal.SendData<object, SalesItemResponse>(null, SendType.GetItems).Result;

            // A failed fetch yields an empty server list, so every local item counts as missing
            // and is sent.
            if (!response.IsSuccessful)
            {
                _log.FinishMethod("response?.DataRequest.Count is 0");
                return Enumerable.Empty<SalesItem>();
            }

            _log.FinishMethod($"response?.DataRequest.Count is {response?.DataRequest?.Count ?? 0}");

            return response?.DataRequest ?? Enumerable.Empty<SalesItem>();
        }

        private IEnumerable<SalesItem> GetSalesItemsFromOffice()
        {
            _log.StartMethod();
            // Only active products of type Goods or Modifier are mapped into sale items.
            IEnumerable<IProduct> itemsForMapping =
                _pluginContextWrapper
                    .Operation
                    .GetAllProducts()
                    .Where(x => (x.Type == ProductType.Goods || x.Type == ProductType.Modifier) && x.IsActive);

            // A missing setting becomes an empty class code rather than null.
            string itemClassCode = _pluginCashRegister.ItemClassCodeSetting?.Value?.Trim() ?? string.Empty;

            IEnumerable<SalesItem> forStoreItem = SalesItem.CreateForStoreItem(itemsForMapping, itemClassCode, _log);
            _log.FinishMethod($"forStoreItem.Count {forStoreItem.Count()}");

            return forStoreItem;
        }

        private IEnumerable<SalesItem> FilterSalesItems(IEnumerable<SalesItem> salesItemsFromServer, IEnumerable<SalesItem> salesItemsFromOffice)
        {
            _log.StartMethod();
            // Except uses SalesItem's default equality comparer and also drops duplicates within
            // the office list.
            IEnumerable<SalesItem> filterSalesItems = salesItemsFromOffice.Except(salesItemsFromServer);
            _log.FinishMethod(nameof(filterSalesItems), filterSalesItems);

            return filterSalesItems;
        }

        private string GetResponseMessage(Response response, IEnumerable<SalesItem> salesItemsThatWereNotAdded)
        {
            string message = string.Empty;

            // Each error is matched to a sent item by ItemCode; for an item named "Tea" with code
            // "A1" and the error "bad", the line is "Tea: A1 - bad". Errors whose code matches no
            // sent item are left out.
            if (response?.Errors?.Count > 0)
            {
                List<string> errorMessages = response.Errors
                    .Join(
                        salesItemsThatWereNotAdded,
                        error => error.ItemCode,
                        item => item.ItemCode,
                        (error, item) => $"{item.Name}: {item.ItemCode} - {error.Message}")
                    .ToList();

                // The response's own message comes first, followed by one line for each matched
                // error.
                message = string.Join(Environment.NewLine, response.Message, string.Join(Environment.NewLine, errorMessages));
            }
            else
            {
                message = response?.Message ?? string.Empty;
            }

            return message;
        }
    }
}
