/*
 * Wraps an on-premises NetworkCredential, built from a user name that must name both a user and a
 * domain. A null or empty user name leaves the credential null, so LogonName returns an empty
 * string and NetworkCredential returns null.
 */
using System;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public class OnPremiseDomainCredential : DomainCredentialBase
    {
        private readonly NetworkCredential networkCredential;

        public OnPremiseDomainCredential(string username, string password, Guid? id = null) : base(id)
        {
            if (!string.IsNullOrEmpty(username))
            {
                // PrincipalCracker splits the name into user and domain parts; a name missing
                // either part is rejected with FormatException.
                PrincipalCracker cracker = new PrincipalCracker(username);
                if (string.IsNullOrEmpty(cracker.Username) || string.IsNullOrEmpty(cracker.Domain))
                {
                    throw new FormatException(Adsi.Resources.Strings.ErrorWrongPrincipalFormat);
                }

                networkCredential = cracker.ToNetworkCredential(password);
            }
        }

        public OnPremiseDomainCredential(NetworkCredential networkCredential, Guid? id) : base(id)
        {
            this.networkCredential = networkCredential;
        }

        public override Adsi.DomainCredentialType Type => Adsi.DomainCredentialType.OnPremiseNetworkCredential;

        public override string LogonName
        {
            get
            {
                if (networkCredential == null)
                {
                    return string.Empty;
                }
                return NetworkCredentialHelper.ExtractUserName(networkCredential);
            }
        }

        /// <summary>
        /// Returns a new instance sharing this NetworkCredential instead of changing this one.
        /// </summary>
        public override DomainCredentialBase SetId(Guid id) => new OnPremiseDomainCredential(networkCredential, id);

        public NetworkCredential NetworkCredential => networkCredential;

        public override string ToString()
        {
            // Shows only the logon name; the password is always printed as asterisks.
            return string.Format(CultureInfo.CurrentCulture, "Username: {0}. Password: ******.", LogonName);
        }
    }
}
