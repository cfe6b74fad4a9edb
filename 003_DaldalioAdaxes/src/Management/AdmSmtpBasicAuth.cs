/*
 * Describes two SMTP authentication modes as COM-visible AdmSmtpAuth subclasses: a user name with
 * a password, and an Entra ID application with a client ID, tenant ID and secret. The credential
 * properties are marked XmlIgnore, so XML serialization writes none of them. They move in and out
 * only through GetSecuritySensitiveData and SetSecuritySensitiveData, packed in a
 * NetworkCredential. GetForClient makes a copy without the password or secret, and HasChanges
 * treats a null password or secret in the incoming value as keeping the stored one, so a client
 * copy sent back unedited is not a change.
 */
using System;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    [System.Runtime.InteropServices.Guid("79CCAAEE-89F7-4d3a-B682-151B3477C5AC")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmSmtpBasicAuth : AdmSmtpAuth, IAdmSmtpBasicAuth
    {
        #region Properties

        /// <summary>
        /// Fixed per subclass; HasChanges relies on it to decide which concrete type the incoming
        /// value is.
        /// </summary>
        public override SmtpAuthType AuthType
        {
            get
            {
                return SmtpAuthType.Basic;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnore]
        public string UserName
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when no user name is set, even if a password is; otherwise packs both into
        /// a NetworkCredential with no domain.
        /// </summary>
        public override NetworkCredential GetSecuritySensitiveData()
        {
            if (string.IsNullOrEmpty(this.UserName))
            {
                return null;
            }

            return new NetworkCredential(this.UserName, this.Password);
        }

        /// <summary>
        /// Copies the credential fields as they are, so a null or empty user name here makes a
        /// later GetSecuritySensitiveData return null.
        /// </summary>
        public override void SetSecuritySensitiveData(NetworkCredential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException(nameof(credential));
            }

            this.UserName = credential.UserName;
            this.Password = credential.Password;
        }

        #endregion

        /// <summary>
        /// Returns true when the other value is null or of another mode. A value reporting Basic is
        /// cast to this class, so it must be one. User names compare case-sensitively under the
        /// invariant culture, so "Admin" against "admin" counts as a change, while a null password
        /// in the new value is ignored.
        /// </summary>
        public override bool HasChanges(IAdmSmtpAuth newValue)
        {
            if (newValue == null || newValue.AuthType != SmtpAuthType.Basic)
            {
                return true;
            }

            var newAuth = (AdmSmtpBasicAuth)newValue;

            if (!StringComparer.InvariantCulture.Equals(this.UserName, newAuth.UserName))
            {
                return true;
            }

            if (newAuth.Password != null && !StringComparer.InvariantCulture.Equals(this.Password, newAuth.Password))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The copy carries only the user name; the password stays on this object.
        /// </summary>
        public override IAdmSmtpAuth GetForClient()
        {
            return new AdmSmtpBasicAuth
            {
                UserName = this.UserName
            };
        }
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("3F387DDE-2C2E-44d8-A074-F78ECB9B946B")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmSmtpEntraIdAuth : AdmSmtpAuth, IAdmSmtpEntraIdAuth
    {
        #region Properties

        public override SmtpAuthType AuthType
        {
            get
            {
                return SmtpAuthType.EntraId;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ClientId
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnore]
        public string TenantId
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ClientSecret
        {
            get;
            set;
        }

        public AzureNationalCloud NationalCloud
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// NetworkCredential carries ClientId as UserName, ClientSecret as Password and TenantId as
        /// Domain; SetSecuritySensitiveData reads them back in the same mapping.
        /// </summary>
        public override NetworkCredential GetSecuritySensitiveData()
        {
            if (string.IsNullOrEmpty(this.ClientId))
            {
                return null;
            }
            return new NetworkCredential(this.ClientId, this.ClientSecret, this.TenantId);
        }

        public override void SetSecuritySensitiveData(NetworkCredential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException(nameof(credential));
            }

            this.ClientId = credential.UserName;
            this.TenantId = credential.Domain;
            this.ClientSecret = credential.Password;
        }

        #endregion

        /// <summary>
        /// Client and tenant IDs must both match under the invariant culture; a null secret in the
        /// new value is ignored, matching the copy that GetForClient makes.
        /// </summary>
        public override bool HasChanges(IAdmSmtpAuth newValue)
        {
            if (newValue == null || newValue.AuthType != SmtpAuthType.EntraId)
            {
                return true;
            }

            var newAuth = (AdmSmtpEntraIdAuth)newValue;

            if (!StringComparer.InvariantCulture.Equals(this.ClientId, newAuth.ClientId))
            {
                return true;
            }

            if (!StringComparer.InvariantCulture.Equals(this.TenantId, newAuth.TenantId))
            {
                return true;
            }

            if (newAuth.ClientSecret != null && !StringComparer.InvariantCulture.Equals(this.ClientSecret, newAuth.ClientSecret))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// NationalCloud is not XmlIgnore and is copied too; the secret is left out.
        /// </summary>
        public override IAdmSmtpAuth GetForClient()
        {
            return new AdmSmtpEntraIdAuth
            {
                ClientId = this.ClientId,
                TenantId = this.TenantId,
                NationalCloud = this.NationalCloud
            };
        }
    }
}
