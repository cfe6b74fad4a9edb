/*
 * Translates directory object names from one format to another, mostly by driving the ADSI
 * name-translate COM object, which is initialized against the server given at construction and
 * uses the credential when one is given. For simple or UPN-style input, Translate first runs an
 * LDAP search by sAMAccountName in the server's default naming context, but only when the name's
 * domain matches the server's domain. That search either yields the wanted GUID, SID or DN
 * directly, or yields a DN that is then fed to the COM object as an Rfc1779 name. If the COM
 * object reports a name as not unique, a second LDAP search that must find exactly one match is
 * tried before the error is rethrown. The static helpers crack an account name, fall back to its
 * domain as the server, and translate the name to a DN.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils
{
	public sealed partial class ObjectNameTranslator
	{
		#region Constructor

		// Initializes a new instance of ObjectNameTranslator
		public ObjectNameTranslator(string server, NetworkCredential credential)
		{
			// The server is required; the credential may be null, and then InitTranslate calls
			// Init instead of InitEx.
			ExceptionHelper.ThrowIfNullOrEmpty(server, "server");

			this.server = server;
			this.credential = credential;
		}

		#endregion Constructor

		#region Public methods

		// Translates one name into another
		[SuppressUnmanagedCodeSecurity]
		public string Translate(string originalName, ObjectNameType originalType, ObjectNameType desiredType)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(originalName, "originalName");

			// I don't know how IADsNameTranslate resolves UPN without DNS SRV. And there is no need to investigate it.
			// So handle UPN ourselves in case ADsNameTranslate.Set fails.
			if (originalType == ObjectNameType.DomainSimple
				|| originalType == ObjectNameType.EnterpriseSimple
				|| originalType == ObjectNameType.UserPrincipalName)
			{
				// There are three outcomes: the final answer, a DN to translate further, or
				// nothing, in which case the original name goes to the COM object unchanged.
				TranslateUpnResult upnResult = TryTranslateFromImplicitUpn(originalName, desiredType);
				if (upnResult.ResultType == TranslateUpnResultType.TranslatedToDesiredType)
				{
					return upnResult.Result;
				}
				// This case happens when the desired type is not Rfc1779, Guid or SID, or when the
				// GUID or SID attribute was absent.
				if (upnResult.ResultType == TranslateUpnResultType.TranslatedToDN)
				{
					// The only difference between DomainSimple and EnterpriseSimple is that domain forest root name is used.
					// If subordinate domain name is passed, the results are the same.
					originalName = upnResult.Result;
					originalType = ObjectNameType.Rfc1779;
				}
			}

			// The COM object is released in the finally block on every path, including the
			// rethrows.
			ADsNameTranslate translate = new ADsNameTranslate();
			try
			{
				IADsNameTranslate iTranslate = (IADsNameTranslate)translate;
				// Init or InitEx must run before Set and Get, or the calls fail.
				InitTranslate(iTranslate);
				try
				{
					iTranslate.Set((int)originalType, originalName);
					object result = iTranslate.Get((int)desiredType);
					return (string)result;
				}
				catch (COMException ex)
				{
					// ERROR_DS_NAME_ERROR_NOT_UNIQUE
					if (ex.ErrorCode == ComHresult.FromWin32(8471))
					{
						if (
							originalType == ObjectNameType.DomainSimple
							|| originalType == ObjectNameType.EnterpriseSimple
							|| originalType == ObjectNameType.UserPrincipalName)
						{
							string upnResult;
							// The fallback applies only while the input is still one of the three
							// simple types; after the DN rewrite the type is Rfc1779, so the error
							// is rethrown directly.
							if (TryResolveImplicitUpn(originalName, desiredType, out upnResult))
							{
								return upnResult;
							}
						}
					}
					throw;
				}
			}
			catch (UnauthorizedAccessException)
			{
				// Access errors are turned into a COM exception with E_ACCESSDENIED, so callers
				// see the same exception type as for other translation failures.
				throw new ComExceptionBuilder(ComHresult.E_ACCESSDENIED, null).CreateException();
			}
			finally
			{
				Marshal.ReleaseComObject(translate);
			}
		}

		private TranslateUpnResult TryTranslateFromImplicitUpn(string originalName, ObjectNameType desiredType)
		{
			PrincipalCracker principal;
			try
			{
				// A name that PrincipalCracker rejects with FormatException gives
				// UnableToTranslate, and the COM object handles it unchanged.
				principal = new PrincipalCracker(originalName);
			}
			catch (FormatException)
			{
				return new TranslateUpnResult(null, TranslateUpnResultType.UnableToTranslate);
			}

			try
			{
				NtdsDirectoryIdentifier identifier = new NtdsDirectoryIdentifier(server);
				NtdsRootDse rootDse = NtdsRootDse.GetRootDse(identifier);
				// The domain check is ordinal and ignores case; names from other domains skip this
				// search and are left to the COM object.
				if (!StringComparer.OrdinalIgnoreCase.Equals(rootDse.DomainName, principal.Domain))
				{
					return new TranslateUpnResult(null, TranslateUpnResultType.UnableToTranslate);
				}

				try
				{
					using (LdapConnection connection = new LdapConnectionBuilder(identifier)
						.ReferralChasing(ReferralChasingOptions.None).Build())
					{
						connection.Bind(credential);
						LdapSearchHelper searchHelper = new LdapSearchHelper(connection);
						// Only the user part of the name is matched, and it is matched against
						// sAMAccountName, not userPrincipalName.
						string filter = FilterBuilder.Create("sAMAccountName", principal.Username);
						string[] attributesToLoad;
						switch (desiredType)
						{
							case ObjectNameType.Guid:
								attributesToLoad = new[] { "objectGuid" };
								break;
							case ObjectNameType.SidOrSidHistoryName:
								attributesToLoad = new[] { "objectSid" };
								break;
							default:
								// An empty attribute list is used because only the entry's DN is
								// needed for the other types.
								attributesToLoad = new string[] { };
								break;
						}

						SearchResultEntryCollection entries = searchHelper.FetchSubtree(rootDse.DefaultNamingContext, filter, false, attributesToLoad);
						// No match gives UnableToTranslate; when several entries match, the first
						// one is used.
						if (entries.Count == 0)
						{
							return new TranslateUpnResult(null, TranslateUpnResultType.UnableToTranslate);
						}

						SearchResultEntry entry = entries[0];
						switch (desiredType)
						{
							case ObjectNameType.Rfc1779:
								return new TranslateUpnResult(entry.DistinguishedName, TranslateUpnResultType.TranslatedToDesiredType);
							case ObjectNameType.Guid:
								byte[] bytesGuid = LdapSearchHelper.GetBinaryValue(entry, "objectGuid", false);
								if (bytesGuid != null)
								{
									Guid guid = new Guid(bytesGuid);
									// Format "B" gives the braced form, for example
									// {00000000-0000-0000-0000-000000000000} for an all-zero GUID.
									return new TranslateUpnResult(guid.ToString("B"), TranslateUpnResultType.TranslatedToDesiredType);
								}
								break;
							case ObjectNameType.SidOrSidHistoryName:
								byte[] bytesSid = LdapSearchHelper.GetBinaryValue(entry, "objectSid", false);
								if (bytesSid != null)
								{
									Sid sid = new Sid(bytesSid, 0);
									return new TranslateUpnResult(sid.ToString(), TranslateUpnResultType.TranslatedToDesiredType);
								}
								break;
						}
						// This is reached for other desired types, or when the binary attribute
						// was missing, so Translate continues from the DN.
						return new TranslateUpnResult(entry.DistinguishedName, TranslateUpnResultType.TranslatedToDN);
					}
				}
				catch (DirectoryException ex)
				{
					throw new DirectoryErrorExceptionBuilder(ex, server).CreateException();
				}
			}
			catch (COMException)
			{
				// A COM failure, for example during the root DSE lookup, is not fatal here;
				// Translate goes on with the COM object.
				return new TranslateUpnResult(null, TranslateUpnResultType.UnableToTranslate);
			}
		}

		/// <summary>
		/// This is an immutable result pair, and Result is null when ResultType is
		/// UnableToTranslate.
		/// </summary>
		private class TranslateUpnResult
		{
			private readonly string result;
			private readonly TranslateUpnResultType resultType;

			public TranslateUpnResult(string result, TranslateUpnResultType resultType)
			{
				this.result = result;
				this.resultType = resultType;
			}

			public string Result
			{
				get { return result; }
			}

			public TranslateUpnResultType ResultType
			{
				get { return resultType; }
			}
		}

		private enum TranslateUpnResultType
		{
			UnableToTranslate,
			TranslatedToDN,
			TranslatedToDesiredType
		}

		// Translates an array of names into another
		public string[] Translate(string[] originalNames, ObjectNameType originalType, ObjectNameType desiredType)
		{
			if (originalNames == null)
			{
				throw new ArgumentNullException("originalNames");
			}

			ADsNameTranslate translate = new ADsNameTranslate();

			try
			{
				IADsNameTranslate iTranslate = (IADsNameTranslate)translate;
				InitTranslate(iTranslate);
				// All names share one original type, and they are handed to SetEx as one converted
				// array; the batch path has no UPN fallback.
				object names = AdsiConvert.ToObject(originalNames);
				iTranslate.SetEx((int)originalType, names);
				object result = iTranslate.GetEx((int)desiredType);
				return AdsiConvert.ToArray<string>(result);
			}
			catch (UnauthorizedAccessException)
			{
				throw new ComExceptionBuilder(ComHresult.E_ACCESSDENIED, null).CreateException();
			}
			finally
			{
				Marshal.ReleaseComObject(translate);
			}
		}

		// Translate a name of an AD object into its distinguished name
		public static string TranslateAccountNameToDN(string accountName, NetworkCredential credential, string serverName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(accountName, "accountName");

			PrincipalCracker crackedPrincipal = new PrincipalCracker(accountName);
			if (String.IsNullOrEmpty(serverName))
			{
				// When no server is given, the domain cracked from the account name is used as the
				// server.
				serverName = crackedPrincipal.NormalizedDomainName;
			}
			// Using DN instead of AdsPath - AdsPath.ToString may fail with non-trivial characters in Server name
			string dn = ObjectNameTranslator.GetObjectDN(accountName, serverName, crackedPrincipal.Style, credential);
			return dn;
		}

		// Translate a name of an AD object into its AdsPath
		public static AdsPath TranslateAccountNameToPath(string accountName, NetworkCredential credential, string serverName = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(accountName, "accountName");

			PrincipalCracker crackedPrincipal = new PrincipalCracker(accountName);
			if (String.IsNullOrEmpty(serverName))
			{
				serverName = crackedPrincipal.NormalizedDomainName;
			}
			string dn = ObjectNameTranslator.GetObjectDN(accountName, serverName, crackedPrincipal.Style, credential);
			// The server part of the path is the domain that Transform extracts from the DN.
			return new AdsPath(Transform.ExtractDomainNameFromDN(new DN(dn)), dn);
		}

		#endregion Public methods

		#region Private methods

		private static string GetObjectDN(
			string accountName,
			string normalizedDomainName,
			PrincipalStyle principalStyle,
			NetworkCredential credential)
		{
			// A Kerberos-style name is sent as DomainSimple, which goes through the UPN search
			// path in Translate; any other style is sent as NT4.
			ObjectNameType originalType = (principalStyle == PrincipalStyle.Kerberos) ? ObjectNameType.DomainSimple : ObjectNameType.NT4;
			ObjectNameTranslator translator = new ObjectNameTranslator(normalizedDomainName, credential);
			string dn = translator.Translate(accountName, originalType, ObjectNameType.Rfc1779);
			return dn;
		}

		private void InitTranslate(IADsNameTranslate translate)
		{
			// Referrals are never chased by the COM object, which keeps it on the given server
			// just as the LDAP searches are.
			translate.ChaseReferral = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

			try
			{
				// attempt initialization as a member of a domain
				InitTranslate(translate, InitTypeDomain);
			}
			catch (ExternalException exDomain)
			{
				try
				{
					// attempt initialization as a standalone server
					InitTranslate(translate, InitTypeServer);
				}
				catch (ExternalException)
				{
					// if no domain could be found, report the standalone server error,
					// otherwise report the error of the domain initialization
					// ERROR_NO_SUCH_DOMAIN
					if (exDomain.ErrorCode == ComHresult.FromWin32(1355))
					{
						throw;
					}
					else
					{
						throw exDomain;
					}
				}
			}
		}

		private void InitTranslate(IADsNameTranslate translate, int initType)
		{
			// Init and InitEx receive the server name without its port.
			NtdsDirectoryIdentifier identifier = new NtdsDirectoryIdentifier(server);
			if (credential == null)
			{
				translate.Init(initType, identifier.ServerWithoutPort);
			}
			else
			{
				translate.InitEx(initType, identifier.ServerWithoutPort, credential.UserName, credential.Domain, credential.Password);
			}
		}

		private bool TryResolveImplicitUpn(string originalName, ObjectNameType desiredType, out string result)
		{
			try
			{
				PrincipalCracker principal = new PrincipalCracker(originalName);
				// Only search for objects which contain sAMAccountName in their schema.
				// We try another way only if search in Global Catalog by UPN failed, so we assume that objects of interest
				// have sAMAccountName attribute.
				// WinNT:// paths don't have objects with the same sAMAccountName in the same domain, so they should be unique.
				string filter = FilterBuilder.Create("sAMAccountName", principal.Username);
				LdapDirectoryIdentifier identifier = new LdapDirectoryIdentifier(server);

				NtdsRootDse rootDse = NtdsRootDse.GetRootDse(identifier);
				string dn;
				using (LdapConnection connection = new LdapConnectionBuilder(identifier).Build())
				{
					connection.Bind(credential);
					LdapSearchHelper searchHelper = new LdapSearchHelper(connection);
					// Exactly one match is required; zero or several matches return false, so
					// Translate rethrows the original not-unique error.
					SearchResultEntryCollection entries = searchHelper.FetchSubtree(rootDse.DefaultNamingContext, filter, true, new string[] { });
					if (entries.Count != 1)
					{
						result = null;
						return false;
					}
					dn = entries[0].DistinguishedName;
				}

				if (desiredType == ObjectNameType.Rfc1779)
				{
					result = dn;
					return true;
				}

				// Resolve further
				result = this.Translate(dn, ObjectNameType.Rfc1779, desiredType);
				return true;
			}
			catch (Exception)
			{
				result = null;
				return false;
			}
		}

		// Represents the IADsNameTranslate COM interface
		// described at http://msdn2.microsoft.com/en-us/library/ms675484.aspx
		[ComImport]
		[Guid("B1B272A3-3625-11D1-A3A4-00C04FB950DC")]
		[InterfaceType(ComInterfaceType.InterfaceIsDual)]
		private interface IADsNameTranslate
		{
			// Properties
			ADS_CHASE_REFERRALS_ENUM ChaseReferral
			{
				set;
			}
			// Methods
			void Init(int type, string serverName);

			void InitEx(int type, string serverName, string userName, string domain, string password);

			void Set(int type, string objectName);

			string Get(int type);

			void SetEx(int type, object objectNames);

			object GetEx(int type);
		}

		#endregion Private methods

		#region Private data members

		private readonly string server;
		private readonly NetworkCredential credential;

		/// <summary>
		/// These values are passed as the init type to Init and InitEx; InitTranslate tries the
		/// domain type first and the server type second.
		/// </summary>
		private const int InitTypeDomain = 1;
		private const int InitTypeServer = 2;

		#endregion Private data members
	}
}
