using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents a SPML client adapter.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("7A991899-87A5-4C30-BD17-EB2EF9E9101D")]
    public interface IAdmSpmlClientAdapterDescriptor
    {
        /// <summary>
        ///     Gets the key.
        /// </summary>
        string Key
        {
            // Identifies the adapter. It matches IAdmSpmlClientAdapterInfo.Key when an adapter is
            // chosen.
            get;
        }

        /// <summary>
        ///     Gets the name of the adapter.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        ///     Gets the collection of supported authentication types.
        /// </summary>
        IADsCollection SupportedAuthenticationTypes
        {
            // Each item describes one authentication type; a stored AuthenticationCode should
            // match one of their codes.
            get;
        }
    }
}
