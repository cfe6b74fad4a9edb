using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    /// Provides methods for retrieving SPML provider metadata from an SPML provider.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("239E6BFC-6E8F-452b-BA25-3FE9CAA39384")]
    public interface IAdmSpmlProviderDataFetcher
    {
        /// <summary>
        /// Fetches data from an SPML provider without blocking the current thread.
        /// </summary>
        /// <param name="force">
        /// <c>true</c> if any existing data should be discarded and fetched from the provider;
        /// <c>false</c> if existing data can be used.
        /// </param>
        /// <returns>
        /// <c>true</c> if the operation is synchronous and the provider data has been returned;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool Fetch(bool force);

        /// <summary>
        /// Gets the state of provider metadata retrieval.
        /// </summary>
        /// <param name="param">
        /// Optional parameter which value depends on the return value of this method.
        /// </param>
        /// <returns>State of SPML provider metadata.</returns>
        ADM_FETCHSPMLPROVIDERDATASTATE_ENUM GetFetchStatus(
            [MarshalAs(UnmanagedType.Struct)] out object param);

        /// <summary>
        /// Gets the SPML schema for a specific target ID.
        /// </summary>
        /// <param name="targetIdArg">The target ID.</param>
        /// <returns>The SPML schema object.</returns>
        IAdmSpmlSchema GetSpmlSchema(string targetIdArg);

        /// <summary>
        /// Gets the list of supported target IDs.
        /// </summary>
        object TargetIDs
        {
            // Exposed as a plain object so COM clients receive it as a VARIANT.
            get;
        }
    }
}
