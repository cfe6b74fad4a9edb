using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Identifiers for SPML 2.0 capabilities.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_SPMLCAPABILITYCODE_ENUM
    {
        /// <summary>
        ///     Asynchronous processing.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_ASYNC = 0,

        /// <summary>
        ///     Batch processing.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_BATCH = 1,

        /// <summary>
        ///     Bulk processing.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_BULK = 2,

        /// <summary>
        ///     Password resetting.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_PASSWORD = 3,

        /// <summary>
        ///     Embedded references.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_REFERENCE = 4,

        /// <summary>
        ///     Searching for objects.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_SEARCH = 5,

        /// <summary>
        ///     Suspending objects.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_SUSPEND = 6,

        /// <summary>
        ///     Updating objects.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_UPDATE = 7,

        /// <summary>
        ///     A custom capability.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_CUSTOM = 8
    }
}
