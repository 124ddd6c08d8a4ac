using System;
using Microsoft.Extensions.Caching.Memory;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.MemoryCache
{
	/// <inheritdoc />
	internal class ReceiptMemoryCache : IReceiptMemoryCache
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
		public ReceiptMemoryCache(IMemoryCache memoryCache, IPluginContextWrapper pluginContext)
		{
			_memoryCache = memoryCache;
			_log = pluginContext.Log;
		}

		/// <summary>
		/// Добавление чека в кэш.
		/// </summary>
		/// <param name="chequeTaskID">ID задания.</param>
		/// <param name="document">Данные для кэширования.</param>
		public void AddReceipt(Guid? chequeTaskID, Document document)
		{
			PluginLog.StartMethod(_log, $"{nameof(chequeTaskID)} {chequeTaskID} {nameof(document)} is", document);
			// A null task ID is stored under Guid.Empty, so all such receipts share one entry and
			// each overwrites the last. No expiration is set, so the entry stays until removed or
			// compacted.
			_memoryCache.Set(chequeTaskID ?? Guid.Empty, document);
			PluginLog.FinishMethod(_log);
		}

		/// <summary>
		/// Получение <see cref="Document"/> из кэша.
		/// </summary>
		/// <param name="chequeTaskID"></param>
		/// <param name="document">Полученный <see cref="Document"/></param>
		/// <returns>Удачно ли был получен <see cref="Document"/></returns>
		public bool TryGetReceipt(Guid chequeTaskID, out Document document)
		{
			PluginLog.StartMethod(_log, $"{nameof(chequeTaskID)} {chequeTaskID}");
			bool tryGetValue = _memoryCache.TryGetValue(chequeTaskID, out document);
			// This covers both a missing key and a stored null. Either way the method returns
			// false with a new empty Document, so the out value is never null.
			if (document == null)
			{
				PluginLog.FinishMethod(_log, "false. document is null.");
				document = new Document();
				return false;
			}

			PluginLog.FinishMethod(_log, "true.", document);
			// Reaching here means a value was found, so this is true.
			return tryGetValue;
		}
	}
}
