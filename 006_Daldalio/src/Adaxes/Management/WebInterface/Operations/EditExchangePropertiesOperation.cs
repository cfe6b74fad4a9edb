/*
 * Keeps Exchange settings and an enabled flag for each recipient type of the edit Exchange
 * properties operation. The settings are stored as XML through the raw array property and read
 * elsewhere through a view that never returns null. ToDto and FromDto both walk
 * TopLevelElements.OperationsSettings.ExchangeRecipientTypes, so that list fixes which recipient
 * types come out and in what order. Types outside it are dropped. Each method first indexes its
 * entries by recipient type, and a repeated type makes Dictionary.Add throw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the edit exchange properties operation.
	/// </summary>
	[XmlRoot("editExchangeProperties", Namespace = "http://daldalio.com/adaxes")]
	public class EditExchangePropertiesOperation : OperationBase
	{
		/// <summary>
		/// Raw array behind both properties; it can be null after deserialization or after a null
		/// assignment.
		/// </summary>
		private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

		/// <summary>
		/// Gets or sets possible recipient types and Exchange settings per recipient type of Exchange recipient types.
		/// </summary>
		[XmlIgnore]
		public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
		{
			get { return GetRecipientTypeSettings(); }
			set { SetRecipientTypeSettings(value); }
		}

		[XmlArray("recipientTypeSettings", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Type = typeof(ExchangePropertiesSettingsRecipientType))]
		public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettingsInternal
		{
			get { return recipientTypeSettings; }
			set { recipientTypeSettings = value; }
		}

		private ExchangePropertiesSettingsRecipientType[] GetRecipientTypeSettings()
		{
			// Replaces a null field with an empty array and keeps it, so later reads return the
			// same instance rather than null.
			return recipientTypeSettings ?? (recipientTypeSettings = System.Array.Empty<ExchangePropertiesSettingsRecipientType>());
		}

		private void SetRecipientTypeSettings(ExchangePropertiesSettingsRecipientType[] items)
		{
			if (items == null)
			{
				recipientTypeSettings = null;
				return;
			}

			// Null entries are dropped, so the loops in ToDto and FromDto can read RecipientType
			// without a check. A null array stays null and reads back as empty.
			recipientTypeSettings = items.Where(item => item != null).ToArray();
		}

		public override OperationType OperationType
		{
			get { return OperationType.EditExchangeProperties; }
		}

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var result = new EditExchangePropertiesOperationDto();
			FillDtoCore(result);

			var operationRecipientTypesMap = new Dictionary<ExchangePropertiesRecipientType, ExchangePropertiesSettingsRecipientType>(RecipientTypeSettings.Length);
			foreach (var recipientTypeSetting in RecipientTypeSettings)
				operationRecipientTypesMap.Add(recipientTypeSetting.RecipientType, recipientTypeSetting);

			// Output follows the global list. For example, with a list of [A, B] and only B
			// stored, A comes out disabled with default settings, followed by B with its stored
			// flag and settings.
			var recipientTypeSettingsDtos = new List<ExchangePropertiesSettingsRecipientTypeDto>(TopLevelElements.OperationsSettings.ExchangeRecipientTypes.Length);
			foreach (var recipientType in TopLevelElements.OperationsSettings.ExchangeRecipientTypes)
			{
				if (operationRecipientTypesMap.TryGetValue(recipientType, out var recipientTypeSetting))
				{
					var exchangeSettingsDto = recipientTypeSetting.ExchangePropertiesSettings.ToDto(recipientType);
					recipientTypeSettingsDtos.Add(ExchangePropertiesSettings.CreateExchangeSettingsRecipientType(recipientTypeSetting.Enabled, recipientTypeSetting.RecipientType, exchangeSettingsDto));
				}
				else
				{
					recipientTypeSettingsDtos.Add(ExchangePropertiesSettings.CreateExchangeSettingsRecipientType(false, recipientType, ExchangePropertiesSettingsDto.CreateDefault()));
				}
			}

			result.RecipientTypeSettings = recipientTypeSettingsDtos.ToArray();

			return result;
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);

			var editExchangeOperationDto = (EditExchangePropertiesOperationDto)dto;

			// A null array leaves the stored settings untouched. An empty array still rebuilds
			// them below from the stored items.
			if (editExchangeOperationDto.RecipientTypeSettings != null)
			{
				var dtoRecipientTypesMap = new Dictionary<ExchangePropertiesRecipientType, ExchangePropertiesSettingsRecipientTypeDto>(editExchangeOperationDto.RecipientTypeSettings.Length);
				foreach (var recipientTypeSetting in editExchangeOperationDto.RecipientTypeSettings)
					dtoRecipientTypesMap.Add(recipientTypeSetting.RecipientType, recipientTypeSetting);

				var operationRecipientTypesMap = new Dictionary<ExchangePropertiesRecipientType, ExchangePropertiesSettingsRecipientType>(RecipientTypeSettings.Length);
				foreach (var item in RecipientTypeSettings)
					operationRecipientTypesMap.Add(item.RecipientType, item);

				var updatedSettingsItems = new List<ExchangePropertiesSettingsRecipientType>(RecipientTypeSettings.Length);

				foreach (var recipientType in TopLevelElements.OperationsSettings.ExchangeRecipientTypes)
				{
					if (dtoRecipientTypesMap.TryGetValue(recipientType, out var recipientTypeSetting))
					{
						// Incoming settings replace the stored ones, and the flag and type come
						// from the incoming entry.
						if (recipientTypeSetting.ExchangePropertiesSettings != null)
						{
							var exchangePropertiesSetting = new ExchangePropertiesSettings();
							exchangePropertiesSetting.FromDto(recipientTypeSetting.ExchangePropertiesSettings);
							updatedSettingsItems.Add(new ExchangePropertiesSettingsRecipientType(recipientTypeSetting.Enabled, recipientTypeSetting.RecipientType, exchangePropertiesSetting));
							continue;
						}

						// An entry without settings changes only the enabled flag and keeps the
						// stored settings. If nothing is stored, the lookup below also fails and
						// the type is left out.
						if (operationRecipientTypesMap.TryGetValue(recipientType, out var defaultSetting))
						{
							updatedSettingsItems.Add(new ExchangePropertiesSettingsRecipientType(recipientTypeSetting.Enabled, recipientTypeSetting.RecipientType, defaultSetting.ExchangePropertiesSettings));
							continue;
						}
					}

					// Types that are missing from the transfer object keep their stored entry
					// unchanged.
					if (operationRecipientTypesMap.TryGetValue(recipientType, out var item))
						updatedSettingsItems.Add(item);
				}

				RecipientTypeSettings = updatedSettingsItems.ToArray();
			}
		}
	}
}
