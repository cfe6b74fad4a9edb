/*
 * Base for every logon session. It keeps the authentication options and an optional client time
 * zone, and it derives an access token and a client context from the subclass's ClientSid and
 * ClientUsername. Subclasses supply the identity and the way to bind to the user's directory
 * object. The extension class adds shortcut overloads and GetUserInfo, which combines the token,
 * an administrator check, the token's other SIDs and the bound user object into an AdmUserInfo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal abstract class ClientLogonSession : IClientLogonSession
	{
		public ADS_AUTHENTICATION_ENUM AuthOptions => authOptions;
		public abstract Sid ClientSid { get; }
		public abstract string ClientUsername { get; }

		private readonly ADS_AUTHENTICATION_ENUM authOptions;

		/// <summary>
		/// Set at most once, through SetClientTimeZoneIfEmpty; while it is null the local time zone
		/// is used.
		/// </summary>
		private TimeZoneInfo clientTimeZone;

		protected ClientLogonSession(ADS_AUTHENTICATION_ENUM authOptions)
		{
			this.authOptions = authOptions;
		}

		public AccessToken GetAccessToken()
		{
			// A fresh token request goes through AccessTokenFactory on each call.
			Sid clientSid = ClientSid;

			return AccessTokenFactory.Instance.GetAccessToken(clientSid);
		}

		public virtual ClientContext GetClientContext(ClientContextParams parameters)
		{
			AccessToken accessToken = GetAccessToken();

			// A custom host name from parameters wins. When parameters is null or the name is
			// empty, the ambient ClientContextIdHolder value is used, or ClientContextId.Current
			// if that value is null.
			string clientHostname = parameters?.CustomClientDnsHostName;
			if (string.IsNullOrEmpty(clientHostname)) {
				clientHostname = (ClientContextIdHolder.Get(false) ?? ClientContextId.Current).DnsHostName;
			}

			return new ClientContext(ClientUsername, accessToken, clientHostname, authOptions, GetTimeZone())
			{
				ClientVersion = parameters?.ClientVersion
			};
		}

		public bool SetClientTimeZoneIfEmpty(TimeZoneInfo timeZone)
		{
			ExceptionHelper.ThrowIfNull(timeZone, nameof(timeZone));
			// Only the first zone sticks. CompareExchange stores timeZone only while the field is
			// still null, and returns null, and so true here, just for that caller; concurrent
			// callers can't overwrite each other.
			return Interlocked.CompareExchange(ref clientTimeZone, timeZone, null) == null;
		}

		public abstract IAdmObject BindToObject(
			ClientContext clientContext, bool pipelined, string[] propertiesToLoad);

		private TimeZoneInfo GetTimeZone()
		{
			// CompareExchange with null as both value and comparand never changes the field, so it
			// works as an atomic read of the current zone.
			TimeZoneInfo resultTimeZone = Interlocked.CompareExchange(ref clientTimeZone, null, null);

			return resultTimeZone ?? TimeZoneInfo.Local;
		}
	}

	internal static class ClientLogonSessionExtensions
	{
		/// <summary>
		/// Binds to the session's user object without a client context, not pipelined, loading the default properties.
		/// </summary>
		public static IAdmObject BindToObject(this IClientLogonSession instance)
		{
			return instance.BindToObject(null, false, null);
		}

		/// <summary>
		/// Builds the client context of the session with no custom parameters (host name and client version come from the ambient client context id).
		/// </summary>
		public static ClientContext GetClientContext(this IClientLogonSession instance)
		{
			return instance.GetClientContext(null);
		}

		public static AdmUserInfo GetUserInfo(this IClientLogonSession instance)
		{
			AccessToken accessToken = instance.GetAccessToken();
			bool isAdmin = AdmConfigurationSetAdmistratorManager.IsAdministrator(accessToken);

			// These are all SIDs from the token except the user's own SID, turned into strings
			// below.
			HashSet<Sid> lightSids = accessToken.BuildAllSids();
			lightSids.Remove(instance.ClientSid);
			string[] lightSidStrings = new string[lightSids.Count];
			int i = 0;
			foreach (Sid sid in lightSids)
			{
				lightSidStrings[i] = sid.ToString();
				i++;
			}

			try
			{
				IAdmObject admObject = instance.BindToObject(null, false, new[] { "sAMAccountName", "userPrincipalName" });
				IAdmPropertyList attributeHolder = (IAdmPropertyList)admObject;
				ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomain(AdsiHelper.GetObjectDomain(admObject.ObjectInfo.Path));

				string sAMAccountName = AdsiHelper.GetAttributeValue<string>(attributeHolder, "sAMAccountName", null);
				string userPrincipalName = AdsiHelper.GetAttributeValue<string>(attributeHolder, "userPrincipalName", null);
				string netbiosName = null;
				string kerberosName;
				// On-premises domains give both a NetBIOS-style name and a Kerberos-style name
				// built from sAMAccountName. For other domain types the NetBIOS name stays null
				// and the UPN serves as the Kerberos name.
				if (managedDomain is OnPremiseManagedDomain onPremiseManagedDomain)
				{
					string onPremNetbiosName = onPremiseManagedDomain.NetbiosName;
					netbiosName = PrincipalCracker.ToNetbiosName(sAMAccountName, onPremNetbiosName);
					kerberosName = PrincipalCracker.ToKerberosStyleName(sAMAccountName, managedDomain.Name);
				}
				else
				{
					kerberosName = userPrincipalName;
				}

				return new AdmUserInfo(instance.ClientSid, admObject.ObjectInfo.Path.ToString(),
					admObject.ObjectInfo.Path.DN, admObject.ObjectInfo.ObjectGuid,
					netbiosName, kerberosName, userPrincipalName,
					lightSidStrings, true, isAdmin);
			}
			catch (InvalidDomainException)
			{
				// When a domain isn't usable, for example because
				// UnmanagedDomainAccountLogonSession.BindToObject always throws
				// InvalidDomainException, the info still carries the SID, the other SIDs and the
				// admin flag. It has no path, GUID or names, and its flag after the SIDs is false.
				return new AdmUserInfo(instance.ClientSid, null, null, Guid.Empty,
					null, null, null,
					lightSidStrings, false, isAdmin);
			}
		}
	}
}
