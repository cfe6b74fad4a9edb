using System;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Provides data for an exception arised during performing operations on a locked account.
    /// </summary>
    [Serializable]
    public class LockedAccountErrorData
    {
        /// <summary>
        /// The time interval left till the account is unlocked, obtained from lockout settings 
        /// and account lock, or null if the policy is not set to automatically unlock the account.
        /// </summary>
        public TimeSpan? TimeLeft { get; set; }

        /// <summary>
        /// Indicates whether operator has sufficient permissions to unlock the account.
        /// </summary>
        public Boolean UnlockAllowed { get; set; }
    }
}
