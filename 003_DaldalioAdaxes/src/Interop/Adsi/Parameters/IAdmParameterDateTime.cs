using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Date Picker parameter that can be used to get and set dates.
    /// </summary>
    [ComVisible(true),
    Guid("B2B3296B-8A69-4699-82E4-F555F012F563"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterDateTime : IAdmParameter
    {
        /// <summary>
        /// Gets or sets a value indicating whether the time can be modified.
        /// </summary>
        bool AllowChangeTime { get; set; }
        
        /// <summary>
        /// Gets or sets the minimum date.
        /// </summary>
        /// <returns>Minimum date.</returns>
        object MinDate { get; set; }
        
        /// <summary>
        /// Gets or sets maximum date.
        /// </summary>
        /// <returns>Maximum date.</returns>
        object MaxDate { get; set; }
    }
}
