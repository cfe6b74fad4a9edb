using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents grid view column displaying its rows with checkbox controls to be selected.
	/// </summary>
	public interface IGridViewSelectRowColumn : IGridViewColumn
	{
        /// <summary>
        /// True when every row is selected, not only the keys in SelectedRowKeys.
        /// </summary>
        bool AllRowsSelected { get; }
        /// <summary>
        /// Gets a collection of rows keys which checkboxes are selected.
        /// </summary>
        ICollection<string> SelectedRowKeys { get; }
        /// <summary>
        /// Clears the selection.
        /// </summary>
        void ClearSelection();
	}
}
