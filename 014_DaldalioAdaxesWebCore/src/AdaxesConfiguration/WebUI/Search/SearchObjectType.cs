using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Search
{
	/// <summary>
	/// Represents object types visible on the Search page of Adaxes Web UI.
	/// </summary>
	/// <remarks>
	/// The properties of this class must correspond to the properties of the
	/// <c>IAdmWebUISearchObjectType</c> class.
	/// </remarks>
	public class SearchObjectType
	{
		private readonly string displayName;
		private ReadOnlyCollection<string> directoryObjectTypes;
		private readonly bool visible;
		private readonly bool searchByDefault;
		private readonly string tooltip;
		private readonly string configuratorDisplayName;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.SearchObjectType"/> class with
		/// the specified displayed name, directory object types, visible property and tooltip assigned.
		/// </summary>
		public SearchObjectType(string displayName, string[] directoryObjectTypes, bool visible, bool searchByDefault, string tooltip, string configuratorDisplayName)
		{
			// The display name, tooltip and configurator display name are not validated and may be
			// null.
			this.displayName = displayName;

			// Null and empty entries are dropped, and a null array gives an empty collection.
			// Order and duplicates are kept: { "user", "", null, "user" } gives ["user", "user"].
			List<string> objectClasses = new List<string>();
			
			if (directoryObjectTypes != null)
			{
				foreach (string type in directoryObjectTypes)
				{
					if (!string.IsNullOrEmpty(type))
					{
						objectClasses.Add(type);
					}
				}
			}

			this.directoryObjectTypes = new ReadOnlyCollection<string>(objectClasses);

			this.visible = visible;

			this.searchByDefault = searchByDefault;

			this.tooltip = tooltip;

			this.configuratorDisplayName = configuratorDisplayName;
		}

		/// <summary>
		/// Gets the name of the object type for displaying in Adaxes Web UI.
		/// </summary>
		public string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>
		/// Gets the collection of directory object types associated with this search object.
		/// </summary>
		public ReadOnlyCollection<string> DirectoryObjectTypes
		{
			get { return this.directoryObjectTypes; }
		}

		/// <summary>
		/// Gets a value indicating whether this search object must be shown in the list of objects that can be searched.
		/// </summary>
		public bool Visible
		{
			get { return this.visible; }
		}

		/// <summary>
		/// Gets a value indicating whether this search object is selected for searching by default.
		/// </summary>
		public bool SearchByDefault
		{
			get { return this.searchByDefault; }
		}

		/// <summary>
		/// Gets the tooltip of this search object.
		/// </summary>
		public string Tooltip
		{
			get { return this.tooltip; }
		}

		/// <summary>
		/// Gets the configurator display name.
		/// </summary>
		public string ConfiguratorDisplayName
		{
			get { return configuratorDisplayName; }
		}
	}
}
