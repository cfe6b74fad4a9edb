using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Represents the authentication options for connecting to an SMTP server
    /// </summary>
    [Serializable]
    public abstract class AdmSmtpAuth : IAdmSmtpAuth
    {
        /// <summary>
        /// Current authentication type
        /// </summary>
        public abstract SmtpAuthType AuthType { get; }

        /// <summary>
        /// Gets the username and password used for SMTP Authentication
        /// </summary>
        /// <returns>Subclasses can return null if username/password are not supported</returns>
        public abstract System.Net.NetworkCredential GetSecuritySensitiveData();

        /// <summary>
        /// Sets the username and password used for SMTP Authentication
        /// </summary>
        /// <param name="credential">The username and password to use for SMTP Authentication</param>
        public abstract void SetSecuritySensitiveData(System.Net.NetworkCredential credential);

        /// <summary>
        /// Determines whether authentication information has been changed or not
        /// </summary>
        /// <param name="newValue">new authentication information</param>
        /// <returns>true if authentication information has been changed</returns>
        public abstract bool HasChanges(IAdmSmtpAuth newValue);

        /// <summary>
        /// Returns a copy of the object containing only the information needed by the MMC snapin
        /// </summary>
        /// <returns>Copy of the object</returns>
        public abstract IAdmSmtpAuth GetForClient();
    }
}
