using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Provides WebUI filter options settings.
	/// </summary>
	public class BrowsingFilterOptionsSettings
	{
		private ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypes;

		private readonly bool filterEnabled;
		private readonly string filter;

		/// <summary>
		/// Creates an instance of the <see cref="BrowsingFilterOptionsSettings"/> class.
		/// </summary>
		/// <param name="objectTypes">
		/// The collection of object types. If <c>null</c> no objects types will be added.
		/// </param>
		/// <param name="filterEnabled">
		/// Indicates whether the filter is enabled.
		/// </param>
		/// <param name="filter">
		/// The string with the filter expression.
		/// </param>
		public BrowsingFilterOptionsSettings(BrowsingObjectTypeSettings[] objectTypes, bool filterEnabled, string filter)
		{
			List<BrowsingObjectTypeSettings> objectTypesList = new List<BrowsingObjectTypeSettings>();
			if (objectTypes != null)
			{
				foreach (BrowsingObjectTypeSettings objectType in objectTypes)
				{
					// Entries with a null or empty object type are dropped; a null entry in the
					// array would throw here when its property is read.
					if (!string.IsNullOrEmpty(objectType.ObjectType))
					{
						objectTypesList.Add(objectType);
					}
				}
			}

			// The list is wrapped read-only, so callers cannot add to it or remove from it, though
			// the items themselves are still shared.
			this.objectTypes = new ReadOnlyCollection<BrowsingObjectTypeSettings>(objectTypesList);
			this.filterEnabled = filterEnabled;
			this.filter = filter;
		}

		/// <summary>
		/// Gets the collection of browsing object type settings.
		/// </summary>
		public ReadOnlyCollection<BrowsingObjectTypeSettings> ObjectTypes
		{
			get { return objectTypes; }
		}

		/// <summary>
		/// Indicates whether the filter is enabled.
		/// </summary>
		public bool FilterEnabled
		{
			get { return filterEnabled; }
		}

		/// <summary>
		/// Gets the filter expression string.
		/// </summary>
		public string Filter
		{
			get { return filter; }
		}
	}
}
