using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Validators
{
	/// <inheritdoc />
    internal sealed class Validator : IValidator
    {
	    /// <summary>
	    /// Имя атрибута, которым помечены необязательные настройки.
	    /// </summary>
	    private const string _configAttribute = "NullableAttribute";
		
		/// <summary>
		/// Оболочка для <see cref="IPluginLog"/>
		/// </summary>
	    private readonly ILog _log;

		/// <summary>
		/// Проверяемые настройки.
		/// </summary>
        private readonly ISettingsService _settingsProvider;
		
		/// <summary>
		/// Лог
		/// </summary>
        private const string _logNullMessage = "is null or empty";
		
		/// <summary>
		/// Типы пропускаемых для проверки
		/// </summary>
		private readonly List<Type> _skipTypes =
			new List<Type>(7)
			{
				typeof(int), 
				typeof(double), 
				typeof(bool), 
				typeof(IEnumerable<string>),
				typeof(TimeSpan),
				typeof(DateTime),
				typeof(System.Collections.Specialized.StringCollection)
			};

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="pluginContext">Обертка для <see cref="PluginContext"/></param>
		/// <param name="settings">Настройки плагина</param>
        public Validator(IPluginContextWrapper pluginContext, ISettingsService settings)
        {
            _settingsProvider = settings;
			_log = pluginContext.Log;
        }

		/// <summary>
		/// Метод проверяет корректность настроек плагина <see cref="_settingsProvider"/>.
		/// </summary>
		/// <param name="error">Возвращаемая ошибка.</param>
		/// <returns>Результат проведения валидации.</returns>
        public bool IsValidConfig(out string error)
        {
	        PluginLog.StartMethod(_log);

	        // An empty string means every required string setting is filled; any text fails
	        // validation.
	        error = CheckStringSetting();

	        var result = true;
	        if (!string.IsNullOrEmpty(error))
	        {
		        PluginLog.DebugError(_log, error);
		        result = false;
	        }

	        PluginLog.FinishMethod(_log, $"{nameof(_settingsProvider)} is :", _settingsProvider, true);

            return result;
        }

		/// <summary>
		/// Метод проверяет корректность заполнения настроек плагина. 
		/// Проходит по всем полям класса настроек и собирает ошибки не заполнения.
		/// </summary>
		/// <returns>Строка со списком ошибок.</returns>
        private string CheckStringSetting()
        {
	        PluginLog.StartMethod(_log);

	        var stringBuilder = new StringBuilder();
	        Type type = typeof(ISettingsService);
	        // Properties come from the ISettingsService interface type, so only members declared
	        // on the interface are checked; values are read from the injected instance.
	        foreach (var propery in type.GetProperties())
	        {
		        var propertyName = propery.Name;
		        // Matching is by exact type, so a List<string> property is not skipped by the
		        // IEnumerable<string> entry.
		        if (_skipTypes.Contains(propery.PropertyType))
		        {
			        continue;
		        }
                
		        // The attribute is matched by type name alone, from any namespace. Optional
		        // settings are only logged as a warning and never reach the error text.
		        if (propery.CustomAttributes.Any(a => a.AttributeType.Name == _configAttribute))
		        {
			        PluginLog.DebugWarn(_log, $"{propertyName} {_logNullMessage}");
		        }
		        else if (string.IsNullOrEmpty(propery.GetValue(_settingsProvider) as string))
		        {
			        PluginLog.DebugError(_log, $"{propertyName} {_logNullMessage}");

			        stringBuilder.AppendLine($"{propertyName}  {Language.IsNullOrEmpty}");
		        }
	        }

	        PluginLog.FinishMethod(_log);
	        return stringBuilder.ToString();
        }
    }
}
