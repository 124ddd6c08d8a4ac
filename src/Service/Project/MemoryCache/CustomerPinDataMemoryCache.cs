using System;
using Microsoft.Extensions.Caching.Memory;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.MemoryCache
{
	/// <inheritdoc />
	internal sealed class CustomerPinDataMemoryCache : ICustomerPinDataMemoryCache
	{
		/// <summary>
		/// Middleware in-memory кэширования от <see cref="Microsoft"/>.
		/// </summary>
		private readonly IMemoryCache _memoryCache;
		
		/// <summary>
		/// Оболочка для <see cref="IPluginLog"/>
		/// </summary>
		private readonly ILog _log;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="memoryCache">Middleware in-memory кэширования от <see cref="Microsoft"/>.</param>
		/// <param name="pluginContext">Обертка для <see cref="PluginContext"/></param>
		public CustomerPinDataMemoryCache(IMemoryCache memoryCache, IPluginContextWrapper pluginContext)
		{
			_memoryCache = memoryCache;
			_log = pluginContext.Log;
		}

		/// <summary>
		/// Добавление в кэш <see cref="CustomerPinData"/>.
		/// </summary>
		/// <param name="orderId">ID заказа.</param>
		/// <param name="customerPinData">Данные для кэширования.</param>
		public void Add(Guid orderId, CustomerPinData customerPinData)
		{
			PluginLog.StartMethod(_log);
			PluginLog.DebugInfo(_log, "memoryCache.Set(orderId, MemoryCacheEntryOptions(TimeSpan.FromHours(3)), customerPinData", customerPinData);
			// Sliding expiration keeps the entry alive while it is read at least once every 3
			// hours. A second Add for the same orderId replaces the earlier data.
			_memoryCache.Set(orderId, customerPinData, new MemoryCacheEntryOptions { SlidingExpiration = TimeSpan.FromHours(3)});
			PluginLog.FinishMethod(_log);
		}

		/// <summary>
		/// Получение <see cref="CustomerPinData"/> из кэша.
		/// </summary>
		/// <param name="orderId">ID заказа, по которому производится поиск.</param>
		/// <returns>Объект с <see cref="CustomerPinData"/>.</returns>
		public CustomerPinData GetCustomerPinData(Guid orderId)
		{
			PluginLog.StartMethod(_log, $"orderId {orderId}");
			_memoryCache.TryGetValue(orderId, out CustomerPinData customerPinData);
			// A missing entry yields an empty object rather than null, so callers always get an
			// instance and must tell "absent" apart by its content.
			if (customerPinData == null)
			{
				PluginLog.DebugError(_log, $"{nameof(customerPinData)} is null");
				customerPinData = CustomerPinData.CreateEmpty();
			}
			
			PluginLog.FinishMethod(_log, nameof(customerPinData), customerPinData);
			return customerPinData;
		}
	}
}
