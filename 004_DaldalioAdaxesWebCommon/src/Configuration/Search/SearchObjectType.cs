using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.Search
{
	/// <summary>
	/// Represents a searchable object category.
	/// </summary>
	[Serializable]
	public class SearchObjectType
	{
		private readonly string displayName;
		private ReadOnlyCollection<string> directoryObjectTypes;
		private readonly bool visible;
		private readonly bool searchByDefault;
		private readonly string tooltip;
		private readonly string configuratorDisplayName;

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchObjectType"/> class.
		/// </summary>
		/// <param name="displayName">The display name.</param>
		/// <param name="directoryObjectTypes">The directory object types.</param>
		/// <param name="visible">if set to <c>true</c> it is visible.</param>
		/// <param name="searchByDefault">if set to <c>true</c> search by default.</param>
		/// <param name="tooltip">The tooltip.</param>
		/// <param name="configuratorDisplayName">The display name to be used in Configurator.</param>
		public SearchObjectType(string displayName, string[] directoryObjectTypes, bool visible, bool searchByDefault, string tooltip, string configuratorDisplayName)
		{
			this.displayName = displayName;

			// Null and empty type names are removed. For example, the input {"user", "", null,
			// "group"} is stored as {"user", "group"}.
			var types = new List<string>();

			// A null array gives an empty collection, so DirectoryObjectTypes is never null.
			if (directoryObjectTypes != null)
			{
				foreach (var type in directoryObjectTypes)
				{
					if (!string.IsNullOrEmpty(type))
					{
						types.Add(type);
					}
				}
			}
			// The filtered list is private to this instance, so changes to the caller's array do
			// not affect it. Duplicate names are kept as they are.
			this.directoryObjectTypes = new ReadOnlyCollection<string>(types);
			this.visible = visible;
			this.searchByDefault = searchByDefault;
			this.tooltip = tooltip;
			this.configuratorDisplayName = configuratorDisplayName;
		}

		/// <summary>
		/// Gets the object type display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName
		{
			get { return displayName; }
		}

		/// <summary>
		/// Gets the directory object types.
		/// </summary>
		/// <value>The directory object types.</value>
		public ReadOnlyCollection<string> DirectoryObjectTypes
		{
			get { return directoryObjectTypes; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is visible in search results.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool Visible
		{
			get { return visible; }
		}

		/// <summary>
		/// Gets a value indicating whether the type should be searched by default.
		/// </summary>
		/// <value><c>true</c> if the type should be searched by default; otherwise, <c>false</c>.</value>
		public bool SearchByDefault
		{
			get { return searchByDefault; }
		}

		/// <summary>
		/// Gets the tooltip.
		/// </summary>
		/// <value>The tooltip.</value>
		public string Tooltip
		{
			get { return tooltip; }
		}

		/// <summary>
		/// Gets the display name to be used in Configurator.
		/// </summary>
		/// <value>The display name to be used in Configurator.</value>
		public string ConfiguratorDisplayName
		{
			get { return configuratorDisplayName; }
		}
	}
}
