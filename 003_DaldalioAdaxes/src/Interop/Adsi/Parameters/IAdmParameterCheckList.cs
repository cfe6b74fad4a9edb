using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Check List parameter.
    /// </summary>
    [ComVisible(true),
    Guid("53BE8293-A365-47FD-AC18-D28AF4B7EBAE"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterCheckList : IAdmParameter
    {
        /// <summary>
        /// Gets or sets an array of items for radio buttons or list control with checkboxes.
        /// </summary>
        /// <returns>An array of items for list control with checkboxes.</returns>
        IAdmParameterCheck[] Items { get; set; }
        
        /// <summary>
        /// Gets or sets a separator to join checked items with when multiple checked state is enabled.
        /// </summary>
        /// <returns>A string with a separator.</returns>
        string Separator { get; set; }
        
        /// <summary>
        /// Gets or sets the minimum number of items that are always to be selected.
        /// </summary>
        /// <returns>Returns 0 if there is no minimum number, otherwise – the number of selected items.</returns>
        int MinimumSelectedItems { get; set; }

        /// <summary>
        /// Dynamic creation of items.
        /// </summary>
        IAdmParameterCheck CreateItem();
    }
}
