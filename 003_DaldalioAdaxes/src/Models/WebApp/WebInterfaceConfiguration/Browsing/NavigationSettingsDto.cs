using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Contains navigation settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class NavigationSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether custom top-level nodes should be used.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public bool TopLevelNodesEnabled { get; set; }

		/// <summary>
		/// Gets or sets a list of object to use as the top-level nodes.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public DirectoryRootDto[] TopLevelNodes { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing mode is enabled.
		/// </summary>
		[DataMember]
		public bool BrowsingEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing should be available from the main menu.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool? BrowsingInMainMenu { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing starting from the directory node in the Directory menu should be avaialble.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool? BrowsingInMainMenuDirectoryNode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing starting from the business units node in the Directory menu should be avaialble.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20183))]
		public bool? BrowsingInMainMenuBusinessUnitsNode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing should be available in the search results.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool? BrowsingInSearch { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the browsing should be available in the object selection results.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool? BrowsingInObjectSelection { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the paths are enabled.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public bool PathsEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the path should be visible in object views.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public bool? PathsInObjectViews { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the path should be visible in the mouseover popups.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public bool? PathsInMouseoverPopups { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the path should be visible when selecting objects in search results and explorer views.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20193))]
		public bool? PathInObjectSelection { get; set; }
	}
}
