/*
 * Holds the configuration of a web interface action that resets multi-factor authentication for a
 * target object. It pairs the base target selection with one customization of the reset settings.
 * Unlike the other actions here, a single public property serves both XML and callers. Since that
 * property is never null, ToDto sends it and AddChildContainers registers it without checks.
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

	public class ResetMfaAction : TargetObjectAction
	{
		/// <summary>
		/// Written to XML as the parametersCustomization element, as in the other actions.
		/// Assigning null yields an empty customization, so it is never null.
		/// </summary>
		[XmlElement("parametersCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public ResetMfaSettingsCustomization ParametersCustomization
		{
			get { return parametersCustomization; }
			set { parametersCustomization = value ?? new ResetMfaSettingsCustomization(); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null) throw new ArgumentNullException("children");
			base.AddChildContainers(children);

			// Added unconditionally because the field initializer and the null-replacing setter
			// guarantee an object.
			children.Add(parametersCustomization);
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.ResetMfa; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ResetMfaActionDto();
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
			var resetMfaActionDto = (ResetMfaActionDto) dto;
			// A DTO without a customization keeps the current one; otherwise the existing object
			// is updated in place.
			if (resetMfaActionDto.ParametersCustomization != null)
			{
				ParametersCustomization.FromDto(resetMfaActionDto.ParametersCustomization);
			}
		}

		private ResetMfaSettingsCustomization parametersCustomization = new ResetMfaSettingsCustomization();
	}
}
