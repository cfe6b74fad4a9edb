using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents the grid view column that show object's domain.
	/// </summary>
	public class DomainGridViewColumn : GridViewColumn
	{
		#region -- Default Constructor --

		/// <summary>
		/// Initializes a new instance of the <see cref="DomainGridViewColumn"/> class.
		/// </summary>
		public DomainGridViewColumn()
		{
			// The name matches ExportFieldName, so the column and its export use the same key.
			Name = "domain";
			IsSelective = true;
			// The column is hidden until selected, since IsSelective lets the user turn it on.
			Visible = false;
		}

		#endregion

		#region -- Public properties --

		/// <summary>
		/// Gets or sets the column title.
		/// </summary>
		public override string Title
		{
			get
			{
				string title = base.Title;
				// An empty or null title falls back to the localized Domain string.
				return string.IsNullOrEmpty(title) ? EmbeddedStrings.Domain : title;
			}
			set { base.Title = value; }
		}

		#endregion

		#region -- Implementation of abstract template methods -- 

		/// <summary>
		/// Gets the name of the script class that corresponds to the column type.
		/// </summary>
		protected override string ScriptTypeName
		{
			get
			{
				// Null means no client-side script class is attached to this column.
				return null;
			}
		}

		/// <summary>
		/// Gets names of the fields by which the data sort can be performed.
		/// </summary>
		protected override ReadOnlyCollection<string> SortFieldNames
		{
			// The domain is derived from the path rather than stored, so the column offers no sort
			// fields.
			get { return EmptySortFieldNames; }	// NA
		}

		/// <summary>
		/// Populates the cell with the object's name.
		/// </summary>
		/// <param name="cell">Cell to populate.</param>
		/// <param name="dataItem">Data item that is bound to the cell's table row.</param>
		/// <remarks>The grid view control should process the
		/// <see cref="TableCell.DataBinding"/> event, call this method and store the
		/// result inside the cell control.</remarks>
		public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}

			var directoryDataItem = dataItem as DirectoryGridViewRowDataItem;
			// Rows that are not directory items leave the cell empty instead of failing.
			if (directoryDataItem != null)
			{
				Label label = new Label();
				// The domain is taken from the object's path alone, which is why no directory
				// properties are requested.
				label.Text = AdsiHelper.GetObjectDomain(directoryDataItem.DirectoryObject.Path);
				cell.Controls.Add(label);
			}
		}

		#endregion

		#region -- Template methods --

		/// <summary>
		/// Gets the list of the properties required for rendering the control.
		/// </summary>
		/// <returns>Collection of the required directory object properties; can be empty.</returns>
		protected override IList<string> GetRequiredFieldNames()
		{
			// An empty list, because the path on the data item is enough to render the cell.
			return requiredFieldNames;
		}

		#endregion

		#region -- Private fields --

		/// <summary>
		/// Contains field names required for constructing this column data.
		/// </summary>
		private static readonly string[] requiredFieldNames = new string[]{};
		#endregion

		#region -- Overrides --

		/// <summary>
		/// Gets name of the property corresponding to this column when export is performed.
		/// </summary>
		/// <value>What is the name of property corresponding to this column, if any.</value>
		/// <remarks>We need to override this property since by default it's the same as
		/// <see cref="GridViewColumn.FieldName"/> and we have no such one.</remarks>
		protected override string ExportFieldName
		{
			// Without this override the export name would default to FieldName, which this column
			// does not have.
			get { return "domain"; }
		}
		#endregion
	}
}
