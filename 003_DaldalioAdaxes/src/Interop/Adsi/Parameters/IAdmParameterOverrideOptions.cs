using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Options used to override a parameter.
    /// </summary>
    [ComVisible(true),
    Guid("F69A5798-E815-4385-B4CF-1C2C7BD12CE4"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterOverrideOptions
    {
        /// <summary>
        /// Gets or sets name of the parameter to be overridden.
        /// </summary>
        string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the default parameter value to be overridden.
        /// </summary>
        object DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether the overridden parameter is to be displayed in the Web Interface.
        /// </summary>
        bool Visible { get; set; }
    }
}
