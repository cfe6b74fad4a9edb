/*
 * Describes how to connect to an on-premises domain by pairing a domain name with a credential
 * that wraps a NetworkCredential. The string constructor splits the user name with
 * PrincipalCracker and requires both a user part and a domain part. SetId goes through the second
 * constructor and reuses the existing NetworkCredential under the new id.
 */
using System;
using System.Globalization;
using System.Net;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	public class OnPremiseDomainConnectionInfo : DomainConnectionInfoBase
	{
		private string domainName;
		private OnPremiseDomainCredential domainCredential;

		public OnPremiseDomainConnectionInfo() { }
		public OnPremiseDomainConnectionInfo(string domainName, OnPremiseDomainCredential domainCredential)
		{
			this.domainName = domainName;
			this.domainCredential = domainCredential;
		}

		/// <inheritdoc />
		public override DomainCredentialBase DomainCredential { get { return domainCredential; } }
		public string DomainName { get { return domainName; } set { domainName = value; } }
		public OnPremiseDomainCredential OnPremiseDomainCredential { get { return domainCredential; } set { domainCredential = value; } }
	}

	public class OnPremiseDomainCredential : DomainCredentialBase
	{
		private readonly NetworkCredential networkCredential;

		public OnPremiseDomainCredential(string username, string password, System.Guid? id = null) : base(id)
		{
			// A null or empty username skips parsing, which leaves networkCredential null and
			// ignores the password.
			if (!string.IsNullOrEmpty(username))
			{
				PrincipalCracker cracker = new PrincipalCracker(username);
				// A name that yields only a user part, or only a domain part, throws
				// FormatException instead of creating a partial credential.
				if (string.IsNullOrEmpty(cracker.Username) || string.IsNullOrEmpty(cracker.Domain))
				{
					throw new FormatException(Strings.ErrorWrongPrincipalFormat);
				}
				networkCredential = cracker.ToNetworkCredential(password);       
			}
		}

		/// <summary>
		/// The id has no default here, and networkCredential is stored as given without any check.
		/// </summary>
		public OnPremiseDomainCredential(NetworkCredential networkCredential, System.Guid? id) : base(id) 
		{
			this.networkCredential = networkCredential;
		}

		public override DomainCredentialType Type { get { return DomainCredentialType.OnPremiseNetworkCredential; } }
		/// <summary>
		/// An empty string stands for a credential with no NetworkCredential; otherwise the name is
		/// read back from the NetworkCredential by the helper.
		/// </summary>
		public override string LogonName { get { return networkCredential == null ? string.Empty : NetworkCredentialHelper.ExtractUserName(networkCredential); } }

		public override DomainCredentialBase SetId(System.Guid id)
		{
			// The new instance holds the same NetworkCredential reference, so the name is not
			// parsed again.
			return new OnPremiseDomainCredential(networkCredential, id);
		}
		
		public NetworkCredential NetworkCredential { get { return networkCredential; } }

		public override string ToString()
		{
			// The password is never formatted; only the logon name appears.
			return string.Format(CultureInfo.CurrentCulture, "Username: {0}. Password: ******.", LogonName);
		}
	}
}
