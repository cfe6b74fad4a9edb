/*
 * Holds the configuration of a web interface action that moves an Exchange mailbox of a target
 * object. It pairs the base target selection with one customization of the move settings. The
 * customization is created with the action and never becomes null, so ToDto and AddChildContainers
 * use it without checks.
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

	public class MoveExchangeMailboxAction : TargetObjectAction
	{
		[XmlIgnore]
		public MoveExchangeMailboxSettingsCustomization ParametersCustomization { get { return parametersCustomization; } }

		/// <summary>
		/// The customization is stored under the element name parameters, so XML saved under that
		/// name is read into it.
		/// </summary>
		[XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
		public MoveExchangeMailboxSettingsCustomization ParametersCustomizationInternal
		{
			get { return parametersCustomization; }
			// Null becomes an empty customization to keep the non-null rule.
			set { parametersCustomization = value ?? new MoveExchangeMailboxSettingsCustomization(); }
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.MoveExchangeMailbox; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new MoveExchangeMailboxActionDto();
			FillDtoCore(dto, options);
			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.ParametersCustomization = ParametersCustomization.ToDto(options);
			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			var moveExchangeMailboxActionDto = (MoveExchangeMailboxActionDto) dto;
			// Without a customization in the DTO, the stored one is kept; otherwise it is updated
			// in place.
			if (moveExchangeMailboxActionDto.ParametersCustomization != null)
			{
				ParametersCustomization.FromDto(moveExchangeMailboxActionDto.ParametersCustomization);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null) throw new ArgumentNullException("children");
			base.AddChildContainers(children);

			children.Add(parametersCustomization);
		}

		private MoveExchangeMailboxSettingsCustomization parametersCustomization = new MoveExchangeMailboxSettingsCustomization();
	}
}
