using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    /// Represents information about an authentication type supported by the client adapter.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("E4161F9C-C570-4E76-B40B-1BADE0D373B0")]
    public interface IAdmSpmlClientAdapterAuthType
    {
        /// <summary>
        /// Gets the authentication code.
        /// </summary>
        int Code
        {
            // Integer code for the authentication type.
            // IAdmSpmlClientAdapterInfo.AuthenticationCode holds one of these values.
            get;
        }

        /// <summary>
        /// Gets the name of the authentication type.
        /// </summary>
        string Name
        {
            get;
        }
        
        /// <summary>
        /// Gets the description of the authentication type.
        /// </summary>
        string Description
        {
            // Descriptive text only; Code identifies the type.
            get;
        }
    }
}
