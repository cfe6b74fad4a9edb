/*
 * Abstract base for Microsoft 365 API implementations: it declares the account, license, password,
 * session, MFA, tenant and app operations that subclasses implement and supplies two static
 * helpers. Dispose follows the disposable pattern with an empty virtual hook that subclasses can
 * override to release resources. ShouldServiceBeIgnored checks service names against a fixed set,
 * and GetTenantNameSafe shortens a display name to the directory schema's upper bound for 'cn'.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Graph;
using System.Text.Json;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;

using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal abstract class M365Api : IM365Api, IDisposable
	{
		public abstract M365AccountInfo GetUserAccountByObjectId(string objectId, GetUserAccountOptions options);

		public abstract M365AccountInfo GetUserAccountByUpn(string userPrincipalName, GetUserAccountOptions options);

		public abstract M365AccountInfo GetUserAccountByEmail(string email, GetUserAccountOptions options);

		public abstract IList<M365UserLicense> GetUserAccountLicenses(string objectId);

		public abstract NewM365UserAccountInfo CreateUserAccount(CreateM365UserAccountProperties properties);

		public abstract void UpdateUserAccount(string objectId, UpdateM365UserAccountProperties properties);

		public abstract void SetUserAccountPassword(string objectId, string newPassword, bool mustChangePwdAtNextLogon);

		public abstract bool SetUserAccountLicenses(string objectId, IList<M365LicenseAssignmentModification> licenseModifications);

		public abstract M365Tenant GetTenantInfo();

		public abstract bool DoesUserAccountHasManagementRights(string userPrincipalName);

		public abstract EntraIdAppRightsValidator GetRightsValidator(M365AppSecretTenantCredential appCredential);

		public abstract string GetAppDisplayName(string appId);

		public abstract void RevokeM365SignInSessions(string objectId);

		public abstract void ResetM365Mfa(string objectId);

		/// <summary>
		/// Calls Dispose(true); the class has no finalizer, so the hook is only reached through
		/// this call.
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected static bool ShouldServiceBeIgnored(string serviceName)
		{
			// A null or empty name throws; matching ignores case, so "exchange_s_foundation" is
			// also ignored.
			ExceptionHelper.ThrowIfNullOrEmpty(serviceName, "serviceName");
			return ignoredServices.Contains(serviceName);
		}

		/// <summary>
		/// With a limit of 64, a 70-character name keeps its first 64 characters; shorter names are
		/// returned as is.
		/// </summary>
		protected static string GetTenantNameSafe(string m365DisplayName)
		{
			string result = m365DisplayName;
			int cnMaxLength = GetCNMaxLength();
			if (result.Length > cnMaxLength)
			{
				result = result.Substring(0, cnMaxLength);
			}

			return result;
		}

		// 'cn' should not be longer than this value
		private static int GetCNMaxLength()
		{
			try
			{
				// The schema is queried on every call; an unset upper bound falls back to 64.
				AttributeType cn = ServerInfoFactory.GetServerInfo(BackendInfo.Instance.Server).DirectorySchema.GetAttributeType("cn");
				if (cn.RangeUpper == null)
				{
					// Take the default value as a fallback option
					return 64;
				}

				return cn.RangeUpper.Value;
			}
			catch (Exception)
			{
				// Take the default value as a fallback option
				return 64;
			}
		}

		// Some services 'appear' in M365 accounts but are completely non-user visible
		// (do not represent any licenses, uninteresting to admins).
		private static readonly HashSet<string> ignoredServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"EXCHANGE_S_FOUNDATION"
		};
	}
}
