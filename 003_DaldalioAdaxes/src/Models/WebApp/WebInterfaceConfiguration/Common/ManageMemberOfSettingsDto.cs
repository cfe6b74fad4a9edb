using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings used by Manage Member Of action.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ManageMemberOfSettingsDto
	{
		/// <summary>
		/// Gets or sets the value indicating whether Add Group button is enabled.
		/// </summary>
		[DataMember]
		public bool AddGroupEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether Remove Group is enabled.
		/// </summary>
		[DataMember]
		public bool RemoveGroupEnabled { get; set; }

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
		/// Gets or sets the criteria for groups displayed in Manage Member Of dialog.
		/// </summary>
		[DataMember]
		public CriteriaItemSettingsDto Criteria { get; set; }

		/// <summary>
		/// Gets or sets the settings of columns displayed in Manage Member Of dialog.
		/// </summary>
		[DataMember]
		public ColumnsCustomizationDto ColumnsSettings { get; set; }

		/// <summary>
		/// Gets or sets the settings of columns displayed in Select Groups popup dialog.
		/// </summary>
		[DataMember]
		public ColumnsCustomizationDto AddGroupColumnsSettings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether it is possible to select groups to add outside of the root containers.
		/// </summary>
		[DataMember]
		public bool RootContainersEnabled { get; set; }

		/// <summary>
		/// Gets or sets the root containers groups to add should be located in.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public DirectoryRootDto[] RootContainers { get; set; }
	}
}
