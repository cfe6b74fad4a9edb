/*
 * Carries a user's identity: the ADS path, distinguished name, GUID, SID, NTLM and principal
 * names, token groups and two flags. Every value is set once in the constructor, and no setters
 * exist. The public properties return the GUID and SID as strings, while SidInternal and
 * GuidInternal return the typed values.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Provides information about user returned in User information header.
	/// </summary>
	[Serializable]
	public class AdmUserInfo : IAdmUserInfo3
	{
		private string adsPath;
		private string dn;
		private Guid guid;
		private Sid sid;
		private string ntlmUsername;
		private string implicitUserPrincipalName;
		private string explicitUserPrincipalName;
		private string[] tokenGroups;
		private bool isFromManagedDomain;
		private bool isServiceAdministrator;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AdmUserInfo(Sid sid, string adsPath, string dn, Guid guid, string ntlmUsername,
			string implicitUserPrincipalName, string explicitUserPrincipalName, string[] tokenGroups,
			bool isFromManagedDomain, bool isServiceAdministrator)
		{
			// Sid and GetTokenGroups dereference these two fields, so they are required; the
			// remaining strings may be null and are stored unchecked.
			if (sid == null)
				throw new ArgumentNullException("sid");

			if (tokenGroups == null)
				throw new ArgumentNullException("tokenGroups");

			this.adsPath = adsPath;
			this.dn = dn;
			this.guid = guid;
			this.sid = sid;
			this.ntlmUsername = ntlmUsername;
			this.implicitUserPrincipalName = implicitUserPrincipalName;
			this.explicitUserPrincipalName = explicitUserPrincipalName;
			this.tokenGroups = tokenGroups;
			this.isFromManagedDomain = isFromManagedDomain;
			this.isServiceAdministrator = isServiceAdministrator;
		}

		public string AdsPath
		{
			get { return adsPath; }
		}

		public string DN
		{
			get { return dn; }
		}

		public string Guid
		{
			// An empty format string gives the default "D" layout: lowercase hex digits in
			// hyphen-separated groups, with no braces.
			get { return guid.ToString(string.Empty, CultureInfo.InvariantCulture); }
		}

		public string Sid
		{
			get { return sid.ToString(); }
		}

		public string NtlmUsername
		{
			get { return this.ntlmUsername; }
		}

		public string ImplicitUserPrincipalName
		{
			get { return implicitUserPrincipalName; }
		}

		public string ExplicitUserPrincipalName
		{
			get { return explicitUserPrincipalName; }
		}

		public bool IsFromManagedDomain
		{
			get { return isFromManagedDomain; }
		}

		public string[] GetTokenGroups()
		{
			// Returns a new array, so callers cannot replace entries in the stored token group
			// list through the result.
			return (string[])tokenGroups.Clone();
		}

		public bool IsServiceAdministrator
		{
			get { return isServiceAdministrator; }
		}

		/// <inheritdoc />
		public void PingIAdmUserInfo3()
		{
			// no-op
		}

		public Sid SidInternal
		{
			get { return sid; }
		}

		public Guid GuidInternal
		{
			get { return guid; }
		}
	}
}
