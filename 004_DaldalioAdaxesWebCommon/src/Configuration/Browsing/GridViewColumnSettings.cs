using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Represents settings of a GridView column.
	/// </summary>
	[Serializable]
	public class GridViewColumnSettings
	{
		private readonly string columnName;
		private readonly ReadOnlyCollection<GridViewColumnVisibilityCustomization> defaultVisibilityCustomizations;

		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewColumnSettings"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="defaultVisibilityCustomizations">The default visibility customizations.</param>
		public GridViewColumnSettings(string columnName, GridViewColumnVisibilityCustomization[] defaultVisibilityCustomizations)
		{
			this.columnName = columnName;
			// A null array becomes an empty collection, so callers never see null.
			// ReadOnlyCollection wraps the given array, so later writes to that array by the
			// caller still show through.
			this.defaultVisibilityCustomizations = new ReadOnlyCollection<GridViewColumnVisibilityCustomization>(
				defaultVisibilityCustomizations ??
				new GridViewColumnVisibilityCustomization[0]);
		}

		/// <summary>
		/// Gets the column name.
		/// </summary>
		/// <value>The column name.</value>
		public string ColumnName
		{
			get { return this.columnName; }
		}

		/// <summary>
		/// Gets the default visibility customizations.
		/// </summary>
		/// <value>The default visibility customizations.</value>
		public ReadOnlyCollection<GridViewColumnVisibilityCustomization> DefaultVisibilityCustomizations
		{
			get { return this.defaultVisibilityCustomizations; }
		}
	}
}
