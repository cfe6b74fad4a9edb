using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    /// Specifies the state of fetching SPML provider metadata.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_FETCHSPMLPROVIDERDATASTATE_ENUM
    {
        /// <summary>
        /// Fetching SPML provider metadata has not been started.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_NOTSTARTED = 0,
        
        /// <summary>
        /// Fetching SPML provider metadata is pending.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_PENDING = 1,

        /// <summary>
        /// Fetching SPML provider metadata is complete.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_COMPLETE = 2,

        /// <summary>
        /// Fetching SPML provider metadata has caused an error.
        /// </summary>
        ADM_FETCHSPMLPROVIDERDATASTATE_ERROR = 3
    } 
}
