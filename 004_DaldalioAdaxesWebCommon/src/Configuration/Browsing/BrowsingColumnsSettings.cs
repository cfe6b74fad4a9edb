using Newtonsoft.Json;

using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Provides settings of list view columns for all components.
	/// </summary>
	public class BrowsingColumnsSettings
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BrowsingColumnsSettings"/> class.
		/// </summary>
		/// <param name="availableColumns">An array of all available columns.</param>
		/// <param name="columnsForComponents">Columns for components.</param>
		/// <param name="tagHash">The tag hash used to detect objects change.</param>
		public BrowsingColumnsSettings(string[] availableColumns, ComponentListViewColumns[] columnsForComponents, int tagHash)
		{
			// A null array becomes an empty one, so readers never see a null list; the arrays are
			// kept as passed and are not copied.
			this.availableColumns = availableColumns ?? new string[0];
			this.columnsForComponents = columnsForComponents ?? new ComponentListViewColumns[0];
			this.tagHash = tagHash;
		}

		/// <summary>
		/// An array of all available columns to all components. The column name "name" included 
		/// in the collection always.
		/// </summary>
		public IReadOnlyList<string> AvailableColumns
		{
			get { return availableColumns; }
		}

		/// <summary>
		/// Columns for components.
		/// </summary>
		public IReadOnlyList<ComponentListViewColumns> ColumnsForComponents
		{
			get { return columnsForComponents; }
		}

		/// <summary>
		/// Gets the tag hash used to detect objects change.
		/// </summary>
		[JsonProperty(PropertyName = "$$tagHash")]
		public int TagHash
		{
			get { return tagHash; }
		}

		private string[] availableColumns;
		private ComponentListViewColumns[] columnsForComponents;
		private int tagHash;
	}
}
