using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    /// Represents persistent information about a client adapter.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("46287237-CEF8-41A9-9691-E6ABE0AF3298")]
    public interface IAdmSpmlClientAdapterInfo
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        string Key
        {
            // Should match the Key of an available adapter descriptor.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the authentication type code.
        /// </summary>
        int AuthenticationCode
        {
            // One of the Code values listed by the chosen adapter's SupportedAuthenticationTypes.
            get;
            set;
        }
    }
}
