using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents the column of the <see cref="IGridView"/>.
	/// </summary>
	public interface IGridViewColumn
	{
        /// <summary>
        /// Represents the column name.
        /// </summary>
		string Name { get; }

		/// <summary>
		/// Whether the column is shown.
		/// </summary>
		bool Visible { get; set; }

        /// <summary>
        /// Gets the value that indicates if the grid view must enable a capability for its rows to be selected.
        /// </summary>
        /// <remarks>
        /// <para>True value of this property must imply <see cref="GridView"/> to display a column with checkboxes. It will allow user to select rows.</para>
        /// <para><see cref="GridView"/> displays the only column of this type.</para>
        /// </remarks>
        bool IsSelective { get; }
        
        /// <summary>
        /// Applies settings from the column's configuration element.
        /// </summary>
        void Configure(GridViewColumnElement configElement);
        
        /// <summary>
        /// Gets the collection of a field names the column requires when being to display the rows.
        /// </summary>
		IList<string> GetRequiredFieldNames();
	}   
}
