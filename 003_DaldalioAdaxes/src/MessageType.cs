using System;

namespace Daldalio.Adaxes
{
	/// <summary>
    /// Type of the value held in a <see cref="PersistentObjects.IAdmMessage"/> object.
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MessageType
    {
        /// <summary>
        /// A regular error message.
        /// </summary>
        Error,

        /// <summary>
        /// A regular warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// A regular information message.
        /// </summary>
        Information,
        
        /// <summary>
        /// A triggered operation message.
        /// </summary>
        TriggeredOperation,
        
        /// <summary>
        /// An approval required warning message.
        /// </summary>
        ApprovalRequired,

        /// <summary>
        /// A regular failure audit message.
        /// </summary>
        [Obsolete("The item is not used.")]
        FailureAudit,

        /// <summary>
        /// A regular success audit message.
        /// </summary>
        [Obsolete("The item is not used.")]
        SuccessAudit,

        /// <summary>
        /// A regular debug fail message.
        /// </summary>
        DebugFail = 1000,
    }
}
