/*
 * Holds the configuration of a web interface action that edits Exchange properties of a target
 * object. It stores a recipient type, legacy settings and a customization wrapper around them. The
 * Internal properties carry these to XML, with the recipient type stored as an integer attribute.
 * ToDto always sends the settings and adds the customization only when one exists. FromDto accepts
 * either form; given only legacy settings, it builds an overriding customization from them.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Management.WebInterface.Exchange;
	using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
	using Daldalio.Adaxes.Management.WebInterface.Common;
	using Models.WebApp.WebInterfaceConfiguration.Common;
	using Models.WebApp.WebInterfaceConfiguration.Exchange;
	using Models.WebApp.WebInterfaceConfiguration.Actions;
	using ActionType = Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

	public class ModifyExchangePropertiesAction : TargetObjectAction
	{
		[Obsolete]
		[XmlIgnore]
		public ExchangePropertiesSettings Parameters
		{
			// Lazily creates empty settings, so this getter never returns null.
			get { return parameters ?? (parameters = new ExchangePropertiesSettings()); }
			set { parameters = value; }
		}

		[XmlIgnore]
		public ExchangePropertiesSettingsCustomization ParametersCustomization
		{
			get { return parametersCustomization ?? (parametersCustomization = new ExchangePropertiesSettingsCustomization()); }
			set { parametersCustomization = value; }
		}

		[XmlIgnore]
		public ExchangePropertiesRecipientType RecipientType
		{
			get { return propertiesRecipientType; }
			set { propertiesRecipientType = value; }
		}

		[Obsolete]
		[XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
		public ExchangePropertiesSettings ParametersInternal
		{
			get { return parameters; }
			set { parameters = value; }
		}

		[XmlElement("parametersCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public ExchangePropertiesSettingsCustomization ParametersCustomizationInternal
		{
			get { return parametersCustomization; }
			set { parametersCustomization = value; }
		}

		
		[XmlAttribute("recipeintType")]
		public int RecipientTypeInternal
		{
			get { return (int)propertiesRecipientType; }
			// The integer is cast without a range check, so a value not defined in
			// ExchangePropertiesRecipientType is kept as is.
			set { propertiesRecipientType = (ExchangePropertiesRecipientType) value; }
		}
		
		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.EditExchangeProperties; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ModifyExchangePropertiesActionDto();
			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.RecipientType = RecipientType;
			// The settings are converted with the recipient type rather than with the options.
			dto.Parameters = this.Parameters != null ? this.Parameters.ToDto(RecipientType) : ExchangePropertiesSettingsDto.CreateDefault();

			// The DTO's customization stays unset when this action has none, for example after
			// loading XML that holds only the parameters element.
			if (parametersCustomization != null)
			{
				dto.ParametersCustomization = parametersCustomization.ToDto(RecipientType);
			}

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			var modifyExchangePropertiesActionDto = (ModifyExchangePropertiesActionDto) dto;
			this.RecipientType = modifyExchangePropertiesActionDto.RecipientType;
			// When a customization is present, it takes priority and the DTO's legacy Parameters
			// are ignored.
			if (modifyExchangePropertiesActionDto.ParametersCustomization != null)
			{
				ParametersCustomization.FromDto(modifyExchangePropertiesActionDto.ParametersCustomization);
				// An overriding value is also copied into the legacy settings, keeping both forms
				// in step.
				if (modifyExchangePropertiesActionDto.ParametersCustomization.OverrideDefaults
					&& modifyExchangePropertiesActionDto.ParametersCustomization.CustomizedValue != null)
				{
					this.Parameters.FromDto(modifyExchangePropertiesActionDto.ParametersCustomization.CustomizedValue);
				}
			}
			else if (modifyExchangePropertiesActionDto.Parameters != null)
			{
				this.Parameters.FromDto(modifyExchangePropertiesActionDto.Parameters);
				ParametersCustomization = new ExchangePropertiesSettingsCustomization
				{
					OverrideDefaults = true,
					CustomizedValue = this.Parameters,
				};
			}

		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			base.AddChildContainers(children);

			// Only the customization is registered as a child, and only once it exists.
			if (parametersCustomization != null) children.Add(parametersCustomization);
		}

		private ExchangePropertiesRecipientType propertiesRecipientType;

		private ExchangePropertiesSettings parameters;

		private ExchangePropertiesSettingsCustomization parametersCustomization;
	}
}
