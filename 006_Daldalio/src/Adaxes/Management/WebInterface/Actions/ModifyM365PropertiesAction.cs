/*
 * Holds the configuration of a web interface action that edits Microsoft 365 properties of a
 * target object. It pairs the base target selection with a single customization object. That
 * customization is created with the action and cannot become null, so ToDto always sends it and
 * AddChildContainers always registers it. FromDto updates the customization in place.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
	using Daldalio.Adaxes.Management.WebInterface.Common;
	using Models.WebApp.WebInterfaceConfiguration.Common;
	using Models.WebApp.WebInterfaceConfiguration.Actions;
	using ActionType = Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

	public class ModifyM365PropertiesAction : TargetObjectAction
	{
		[XmlIgnore]
		public M365PropertiesSettingsCustomization ParametersCustomization { get { return parametersCustomization; } }

		[XmlElement("parametersCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public M365PropertiesSettingsCustomization ParametersCustomizationInternal
		{
			get { return parametersCustomization; }
			// Null becomes an empty customization, keeping the non-null rule that ToDto and
			// AddChildContainers rely on.
			set { parametersCustomization = value ?? new M365PropertiesSettingsCustomization(); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null) throw new ArgumentNullException("children");
			base.AddChildContainers(children);

			children.Add(parametersCustomization);
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.EditMicrosoft365Properties; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ModifyM365PropertiesActionDto();
			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.ParametersCustomization = ParametersCustomization.ToDto(options);

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			// Throws InvalidCastException for another DTO type, after base.FromDto has already
			// run.
			var modifyM365PropertiesActionDto = (ModifyM365PropertiesActionDto) dto;
			// A DTO without a customization leaves the current settings unchanged rather than
			// resetting them.
			if (modifyM365PropertiesActionDto.ParametersCustomization != null)
			{
				ParametersCustomization.FromDto(modifyM365PropertiesActionDto.ParametersCustomization);
			}
		}

		private M365PropertiesSettingsCustomization parametersCustomization = new M365PropertiesSettingsCustomization();
	}
}
