using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for managing group members.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class ManageGroupMembersActionDto : ActionDtoBase
	{
		/// <summary>
		/// Gets or sets the settings of the group selection view.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public TargetGroupSelectionDto GroupSelection { get; set; }

		/// <summary>
		/// Gets or sets the settings of the group membership.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public ManageGroupMembersSettingsCustomizationDto MemberManagementCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON. Before Adaxes20262 this type is written through the legacy
		/// converter as GroupSelection plus a plain MemberManagement object.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.ManageGroupMembers;
	}
}
