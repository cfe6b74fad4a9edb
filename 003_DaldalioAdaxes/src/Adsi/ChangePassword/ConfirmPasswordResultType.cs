using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.ChangePassword
{
    /// <summary>
    /// The results of Password confirmation
    /// </summary>
    [Serializable()]
    public enum ConfirmPasswordResultType : int
    {
        Valid = 0,
        Invalid = 1,
        AccountLocked = 2,
        /// <summary>
        /// Unknown is 1000, which leaves values 3 to 999 free for new results.
        /// </summary>
        Unknown = 1000,
    }
}
