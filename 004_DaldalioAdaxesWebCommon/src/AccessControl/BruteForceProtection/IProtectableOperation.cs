using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    /// <summary>
    /// The operation which could be protected from brute force attacks
    /// </summary>
    public interface IProtectableOperation
    {
        #region Properties
        /// <summary>
        /// Gets the end-user host address 
        /// </summary>
        string HostAddress { get; }

        /// <summary>
        /// Gets or sets the temporary ticket 
        /// </summary>
        string TemporaryTicket { get; set; }

        /// <summary>
        /// Gets the list of keys used to calculate of weather protection is required
        /// </summary>
        IList<string> ProtectionKeys { get; }

        /// <summary>
        /// Gets the brute force protection parameters
        /// </summary>
        BruteForceProtectionParameters BruteForceProtectionParameters { get; }

        /// <summary>
        /// Gets or sets the security question parameters
        /// </summary>
        SecurityQuestionParameters SecurityQuestionParameters { get; set; }

        #endregion

        /// <summary>
        /// Performs the operation
        /// </summary>
        Task Execute();
    } 
}
