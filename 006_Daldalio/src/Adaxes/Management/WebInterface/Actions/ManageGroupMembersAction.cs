/*
 * Holds the configuration of a web interface action that manages a group's members. It stores a
 * target group selection and member-management settings in two forms: legacy settings and a newer
 * customization wrapper. The Internal properties carry all three to and from XML. ToDto prefers
 * the customization over the legacy settings, while FromDto writes an overriding value into both
 * forms. AddChildContainers hands the base class whichever objects exist.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
	using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
	using Daldalio.Adaxes.Management.WebInterface.Common;
	using Models.WebApp.WebInterfaceConfiguration.Common;
	using Models.WebApp.WebInterfaceConfiguration.Actions;
	using Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
	using ActionType = Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

	public class ManageGroupMembersAction : ActionBase
	{
		[XmlIgnore]
		public GroupSelection TargetGroupSelection { get { return targetGroupSelection; } }

		[XmlIgnore]
		[Obsolete]
		public ManageGroupMembersSettings ManageMembersSettings
		{
			// Reading this creates empty legacy settings when none exist, so from then on
			// AddChildContainers registers them.
			get { return manageMembersSettings ?? (manageMembersSettings = new ManageGroupMembersSettings()); }
			set { manageMembersSettings = value;}
		}
		
		[XmlIgnore]
		public ManageGroupMembersSettingsCustomization MemberManagementCustomization
		{
			// Reading this creates an empty customization if none exists. Because ToDto checks the
			// customization first, it then stops wrapping the legacy settings.
			get { return memberManagementCustomization ?? (memberManagementCustomization = new ManageGroupMembersSettingsCustomization()); }
			set { memberManagementCustomization = value;}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null) throw new ArgumentNullException("children");
			base.AddChildContainers(children);

			// Added unconditionally because the field initializer and the Internal setter keep it
			// non-null. The two settings objects are added only once they exist.
			children.Add(targetGroupSelection);
			if (manageMembersSettings != null) children.Add(manageMembersSettings);
			if (memberManagementCustomization != null) children.Add(memberManagementCustomization);
		}

		[XmlElement("targetGroupSelection", Namespace = AdaxesXml.NamespaceUri)]
		public GroupSelection TargetGroupSelectionInternal
		{
			get { return targetGroupSelection; }
			// A null assignment becomes an empty selection, which keeps ToDto and
			// AddChildContainers free of null checks.
			set { targetGroupSelection = value ?? new GroupSelection(); }
		}

		[Obsolete]
		[XmlElement("manageMembersSettings", Namespace = AdaxesXml.NamespaceUri)]
		public ManageGroupMembersSettings ManageMembersSettingsInternal
		{
			get { return manageMembersSettings; }
			set { manageMembersSettings = value; }
		}

		[XmlElement("memberManagementCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public ManageGroupMembersSettingsCustomization MemberManagementCustomizationInternal
		{
			get { return memberManagementCustomization; }
			set { memberManagementCustomization = value; }
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.ManageGroupMembers; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ManageGroupMembersActionDto();
			FillDtoCore(dto, options);

			dto.GroupSelection = TargetGroupSelection.ToDto(options);
			// There are three cases. An existing customization is sent as is. Otherwise, lone
			// legacy settings are wrapped with OverrideDefaults true; for example, XML holding
			// only manageMembersSettings yields an overriding DTO carrying those settings. With
			// neither present, an empty customization DTO is sent.
			if (memberManagementCustomization != null)
			{
				dto.MemberManagementCustomization = memberManagementCustomization.ToDto(options);
			}
			else if (manageMembersSettings != null)
			{
				dto.MemberManagementCustomization = new ManageGroupMembersSettingsCustomizationDto
				{
					OverrideDefaults = true,
					CustomizedValue = manageMembersSettings.ToDto(options),
				};
			}
			else
			{
				dto.MemberManagementCustomization = new ManageGroupMembersSettingsCustomizationDto();
			}
			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			// Throws InvalidCastException for another DTO type, after base.FromDto has already
			// run.
			var manageGroupMembersActionDto = (ManageGroupMembersActionDto) dto;
			if (manageGroupMembersActionDto.GroupSelection != null)
			{
				TargetGroupSelection.FromDto(manageGroupMembersActionDto.GroupSelection);
			}
			if (manageGroupMembersActionDto.MemberManagementCustomization != null)
			{
				MemberManagementCustomization.FromDto(manageGroupMembersActionDto.MemberManagementCustomization);
				// An overriding value is also copied into the legacy settings, so both forms hold
				// the same data.
				if (manageGroupMembersActionDto.MemberManagementCustomization.OverrideDefaults
					&& manageGroupMembersActionDto.MemberManagementCustomization.CustomizedValue != null)
				{
					ManageMembersSettings.FromDto(manageGroupMembersActionDto.MemberManagementCustomization.CustomizedValue);
				}
			}
		}

		private GroupSelection targetGroupSelection = new GroupSelection();

		[Obsolete]
		private ManageGroupMembersSettings manageMembersSettings;

		private ManageGroupMembersSettingsCustomization memberManagementCustomization;
	}
}
