/*
 * Tenant credential made of an application id and client secret for one tenant id, with an
 * optional app display name. The secret is kept as a SecureString and copied by GetSecret and
 * Clone, so callers get their own instance. Equality and the hash cover the app id, tenant id and
 * secret but not the display name. CreateFrom rebuilds the credential from a stored
 * NetworkCredential plus the tenant object's GUID and display name, and SaveTo writes the display
 * name beside the base data.
 */
using System;
using System.Net;
using System.Security;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal class M365AppSecretTenantCredential : M365TenantCredential
	{
		public M365AppSecretTenantCredential(string appId, SecureString secret, string tenantId, string appDisplayName)
		{
			this.appId = appId;
			this.secret = secret;
			this.tenantId = tenantId;
			this.appDisplayName = appDisplayName;
		}

		public override ADM_M365TENANT_CREDTYPE_ENUM CredentialType
		{
			get { return ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET; }
		}

		public override string PrincipalName
		{
			// Falls back to the app id when no display name is set.
			get { return string.IsNullOrEmpty(appDisplayName) ? appId : appDisplayName; }
		}

		public override string PrincipalId
		{
			get { return appId; }
		}

		public string AppId
		{
			get { return appId; }
		}

		public string TenantId
		{
			get { return tenantId; }
		}

		public string AppDisplayName
		{
			get { return appDisplayName; }
		}

		public SecureString GetSecret()
		{
			return secret.Copy();
		}

		public override string ExtractTenantId()
		{
			return tenantId;
		}

		public override void SaveTo(IAdmObject tenantObj)
		{
			base.SaveTo(tenantObj);

			// SetInfoEx with only this name commits just the display name attribute.
			tenantObj.Put("adm-O365TenantAppDisplayName", appDisplayName);
			tenantObj.SetInfoEx(new[] { "adm-O365TenantAppDisplayName" });
		}

		public override M365TenantCredential Clone()
		{
			return new M365AppSecretTenantCredential(appId, secret.Copy(), tenantId, appDisplayName);
		}

		public override IAdmM365TenantCredential ToAdmCredential()
		{
			return new AdmM365AppSecretTenantCredential(appId, tenantId, appDisplayName);
		}

		public override bool Equals(M365TenantCredential other)
		{
			if (other == null)
			{
				return false;
			}

			M365AppSecretTenantCredential otherCredential = other as M365AppSecretTenantCredential;
			if (otherCredential == null)
			{
				return false;
			}

			// Ids are compared case-sensitively, and two credentials that differ only in display
			// name are equal.
			return StringComparer.Ordinal.Equals(appId, otherCredential.appId) && StringComparer.Ordinal.Equals(tenantId, otherCredential.tenantId) &&
				AreEqual(secret, otherCredential.secret);
		}

		protected override int GetHashCodeCore()
		{
			int hashCode = StringComparer.Ordinal.GetHashCode(appId) * 397 ^ StringComparer.Ordinal.GetHashCode(tenantId) * 397 ^ GetHashCode(secret) * 397;
			return hashCode;
		}

		protected override NetworkCredential ToNetworkCredentials()
		{
			return new NetworkCredential(appId, secret);
		}

		internal static M365AppSecretTenantCredential CreateFrom(NetworkCredential networkCredential, IAdmObject tenantObj)
		{
			// A tenant object without a GUID attribute yields null instead of a credential.
			Guid? guid = AdsiHelper.GetGuidAttributeValue(tenantObj, "adm-O365TenantGuid");
			if (guid == null)
			{
				return null;
			}

			string appDisplayName = AdsiHelper.GetAttributeValue<string>(tenantObj, "adm-O365TenantAppDisplayName");
			// The "D" format gives the 36-character hyphenated form of the GUID, used as the
			// tenant id.
			string tenantId = guid.Value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
			return new M365AppSecretTenantCredential(networkCredential.UserName, networkCredential.SecurePassword, tenantId, appDisplayName);
		}

		private readonly string appId;
		private readonly SecureString secret;
		private readonly string tenantId;
		private readonly string appDisplayName;
	}
}
