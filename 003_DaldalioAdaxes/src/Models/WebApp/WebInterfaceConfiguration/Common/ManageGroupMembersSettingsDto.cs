using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings used by Manage Group Members action.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ManageGroupMembersSettingsDto
	{
		/// <summary>
		/// Gets or sets the value indicating whether Add Member button is enabled.
		/// </summary>
		[DataMember]
		public bool AddMemberEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether Remove Member group is enabled.
		/// </summary>
		[DataMember]
		public bool RemoveMemberEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether multiple selection is enabled in directory tree.
		/// </summary>
		[DataMember]
		public bool? MultipleSelectionEnabled { get; set; }

		/// <summary>
		/// Gets or sets the indirect membership options.
		/// </summary>
		[DataMember]
		public CheckboxDisplayOptionsDto IndirectMembershipOptions { get; set; }

		/// <summary>
		/// Gets or sets the criteria for members displayed in Manage Group Members dialog.
		/// </summary>
		[DataMember]
		public CriteriaSettingsDto CriteriaSettings { get; set; }

		/// <summary>
		/// Gets or sets the settings of columns displayed in Manage Group Members dialog.
		/// </summary>
		[DataMember]
		public ColumnsCustomizationDto ColumnsSettings { get; set; }

		/// <summary>
		/// Gets or sets the settings of columns displayed in Select Users, Contacts and Groups popup dialog.
		/// </summary>
		[DataMember]
		public ColumnsCustomizationDto AddMemberColumnsSettings { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether rule-based membership is displayed and how.
		/// </summary>
		[DataMember]
		public RuleBasedMembershipSettingsDto RuleBasedMembershipSettings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether it is possible to select group members and groups to add outside of the root containers.
		/// </summary>
		[DataMember]
		public bool RootContainersEnabled { get; set; }

		/// <summary>
		/// Gets or sets the root containers group members and groups to add should be located in.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public DirectoryRootDto[] RootContainers { get; set; }
	}
}
