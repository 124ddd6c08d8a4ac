/*
 * Encrypts, in the plugin's .config file beside the executing assembly, the setting values that
 * belong to SettingsService public properties marked with the Encryption attribute. Each such
 * property name selects a setting element's value node. Values the encryptor already recognizes as
 * encrypted are left alone; the others are replaced and the file is saved. A missing or blank
 * value stops the run with PluginSettingsException.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.Exceptions;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Encrypt
{
	/// <inheritdoc />
	internal class EncryptConfig : IEncryptConfig
	{
		/// <summary>
		/// Сервис шифровки/дешифровки.
		/// </summary>
		private readonly IEncryptor _encryptor;

		/// <summary>
		/// Оболочка для <see cref="Resto.Front.Api.ETimsFiscalPlugin.Interfaces.IPluginLog"/>
		/// </summary>
		private readonly ILog _log;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="encryptor">Сервис шифровки/дешифровки.</param>
		/// <param name="pluginContext">Обертка для <see cref="PluginContext"/></param>
		public EncryptConfig(IEncryptor encryptor, IPluginContextWrapper pluginContext)
		{
			_encryptor = encryptor;
			_log = pluginContext.Log;
		}

		/// <inheritdoc />
		public void Encrypt()
		{
			PluginLog.StartMethod(_log);
			var parentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			PluginLog.DebugInfo(_log, nameof(parentDirectory), parentDirectory);
			
			// Only the first .config file that GetFiles returns is read and rewritten.
			var filePath = Directory.GetFiles(parentDirectory, "*.config").FirstOrDefault();
			var doc = new XmlDocument();
			doc.Load(filePath);

			var nodes = typeof(SettingsService).GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => x.GetCustomAttribute(typeof(Encryption), true)!=null)
				.ToList();
			
			foreach (var propertyInfo in nodes)
			{
				var encryptedNode = doc.SelectSingleNode($"//setting[@name='{propertyInfo.Name}']/value");
				if (encryptedNode == null || string.IsNullOrWhiteSpace(encryptedNode.InnerText))
				{
					PluginLog.DebugError(_log, propertyInfo.Name, "encryptedNode == null");
					// Throwing here ends the loop, but values encrypted earlier in it stay saved
					// in the file.
					throw new PluginSettingsException($"{propertyInfo.Name} is null or empty");
				}

				// This check keeps repeated runs from encrypting an already encrypted value a
				// second time.
				if (_encryptor.IsEncrypt(encryptedNode.InnerText))
				{
					PluginLog.DebugInfo(_log, propertyInfo.Name, $"{nameof(encryptedNode)} is in base64");
				}
				else
				{
					encryptedNode.InnerText = _encryptor.Encrypt(encryptedNode.InnerText);
					doc.Save(filePath);
				}
			}
			
			PluginLog.FinishMethod(_log);			
		}
	}
}
