/*
 * Turns a sign-in name into a normalized account name and, where possible, the managed domain that
 * holds it. Resolve tries several lookups in turn: configured extra properties, a UPN match in one
 * Azure AD domain, name translation against prioritized on-premises domains, and translation
 * against the current environment domain. If all of them fail, it falls back to a name with no
 * domain. Azure AD lookups may follow an account to its synced on-premises source. Instances then
 * use the stored domain and normalized name to query the directory again for properties, the
 * object GUID, the sync source or the hidden-synced state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

using AdaxesEnvironment = Daldalio.Adaxes.AdaxesEnvironment;

namespace Daldalio.Adaxes.AccessControl.Auth
{
	/// <summary>
	/// Describes a username in non-canonical form that was attempted to be resolved.
	/// </summary>
	internal class ResolvedUsername
	{
		private readonly string originalName;
		private readonly string normalizedName;
		/// <summary>
		/// Null when the account was found outside managed domains or not found at all;
		/// GetProperties and GetSyncSourceProperties then return null.
		/// </summary>
		private readonly ManagedDomain domain;
		/// <summary>
		/// Set only for accounts resolved outside managed domains, through object initializers in
		/// the static resolvers, so that GetObjectGuid can answer without a directory query.
		/// </summary>
		private UnmanagedAccountInfo unmanagedAccountInfo;

		/// <summary>
		/// Tries to resolve the given username.
		/// </summary>
		/// <param name="username">The username to resolve.<para></para>
		/// If <paramref name="username"/> is either UPN style or DOMAIN\username style, it must be fully qualified username.<para></para>
		/// If <paramref name="username"/> is SIMPLE style, then <see cref="ResolveUsernameOptions.DefaultDomain"/> must be set in the <paramref name="options"/> parameter.
		/// </param>
		/// <param name="options">Allow resolve a <paramref name="username"/> with several features: retrieve username from custom properties, resolve simple style username.
		/// <para>You specify a value either for <see cref="ResolveUsernameOptions.UsernameProperties"/> or <see cref="ResolveUsernameOptions.DefaultDomain"/> to enable a set of features. Can be <c>null</c> which disables all features. If both are provided, <see cref="ResolveUsernameOptions.UsernameProperties"/> has priority.</para></param>
		/// <returns>The resolved username.</returns>
		public static ResolvedUsername Resolve(string username, ResolveUsernameOptions options = null)
		{
			// The extra-property lookup runs before the name is parsed, so a value that is not a
			// valid principal name can still be resolved; if it finds nothing, resolution
			// continues with the name itself.
			if (options?.UsernameProperties is { Length: > 0 } usernameProperties)
			{
				var resolvedUsername = ResolveByExtraProperties(username, usernameProperties);
				if (resolvedUsername != null)
					return resolvedUsername;
			}

			PrincipalCracker principal;
			try
			{
				principal = new PrincipalCracker(username);
				if (principal.Style == PrincipalStyle.Ntlm && principal.Username.Contains('@'))
					// A DOMAIN\username style name whose username part is UPN style is resolved by that UPN.
					principal = new PrincipalCracker(principal.Username);
			}
			catch (FormatException e)
			{
				// A name that cannot be parsed is treated as a domainless name. That needs options
				// with a non-empty DefaultDomain; otherwise the parse error's message is reported
				// as an invalid username.
				if (options == null)
					throw new InvalidUsernameException(e.Message);

				var defaultDomain = options.DefaultDomain;
				if (string.IsNullOrEmpty(defaultDomain))
					throw new InvalidUsernameException(e.Message);

				return ResolveDomainlessName(username, defaultDomain);
			}

			var prioritizedDomains = PrioritizedDomains.Create(principal);
			if (prioritizedDomains.Azure != null)
			{
				// With PreferAzureAD set, a synced Azure account is returned as the Azure identity
				// instead of being followed to its on-premises source.
				var resolvedUsername = Resolve(username, principal, prioritizedDomains.Azure, ignoreSyncSource: options?.PreferAzureAD ?? false);
				if (resolvedUsername != null)
					return resolvedUsername;
			}

			foreach (var domain in prioritizedDomains.MainOnPremises)
			{
				// A null result means translation against that domain failed or found nothing, so
				// the next domain is tried.
				var resolvedUsername = Resolve(username, principal, domain);
				if (resolvedUsername != null)
					return resolvedUsername;
			}

			foreach (var domain in prioritizedDomains.OtherOnPremises)
			{
				var resolvedUsername = Resolve(username, principal, domain);
				if (resolvedUsername != null)
					return resolvedUsername;
			}

			// As a last resort, the name is translated against the current environment domain,
			// outside the managed domains.
			var resolvedUnmanagedAccount = ResolveUnmanagedAccount(username);
			if (resolvedUnmanagedAccount != null)
				return resolvedUnmanagedAccount;

			if (options?.ThrowIfNotFound == true)
				throw new InvalidUsernameException(string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAccountNotFoundTemplate, username));

			// When nothing is found and no error is requested, the parsed name is kept in
			// user@domain form with a null domain, so the instance's directory lookups return
			// null.
			return new ResolvedUsername(username, PrincipalCracker.ToKerberosStyleName(principal.Username, principal.NormalizedDomainName), null);
		}

		/// <summary>
		/// Fetches a search result for the given username.
		/// </summary>
		/// <param name="props">The properties to load.</param>
		/// <returns>The search result, or null if not found.</returns>
		public AdmSearchResult GetProperties(params string[] props)
		{
			// Accounts without a managed domain cannot be queried.
			if (domain == null)
				return null;

			Criteria criteria;
			// Azure AD objects are matched by the full normalized UPN; on-premises objects by the
			// user part of the normalized name, matched against sAMAccountName.
			if (domain.DirectoryType == DirectoryType.AzureAD)
				criteria = Criteria.Create("userPrincipalName", normalizedName, "*");
			else
			{
				var principal = new PrincipalCracker(normalizedName);
				criteria = Criteria.Create("sAMAccountName", principal.Username, "*");
			}
			var searchBuilder = DirectorySearcherBuilder.Default(domain)
				.Criteria(criteria)
				.PropertiesToLoad(props ?? ["1.1"]);
			if (domain.DirectoryType == DirectoryType.AzureAD)
				searchBuilder.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)domain));

			// Only the first hit is returned; further matches are ignored.
			foreach (AdmSearchResult result in searchBuilder.Build())
				return result;

			return null;
		}

		/// <summary>
		/// Checks if this account is hidden as an Azure AD synced account.
		/// </summary>
		public bool IsAzureADSyncedHiddenAccount()
		{
			if (domain == null || domain.DirectoryType != DirectoryType.AzureAD)
				return false;

			var azureDomain = (AzureADManagedDomain)domain;
			// With no domains configured for hiding, no query is made.
			if (azureDomain.DomainsToHideSyncedObjectsFrom.Count == 0)
				return false;

			const string OnPremisesDomainName = "onPremisesDomainName";
			var result = GetProperties([OnPremisesDomainName]);
			var onPremisesDomainName = result?.GetValue<string>(OnPremisesDomainName);
			if (onPremisesDomainName == null)
				return false;

			// True only when the account's onPremisesDomainName appears in the Azure domain's hide
			// list; an account lacking that attribute yields false.
			return azureDomain.DomainsToHideSyncedObjectsFrom.Contains(onPremisesDomainName);
		}

		/// <summary>
		/// Fetches a corresponding on-premise search result for this username, for Azure AD synced accounts only. Requires that AD managed domains are started.
		/// </summary>
		/// <param name="props">The properties to load from the on-premise directory.</param>
		/// <returns>The on-premise search result, or null if not found or this user is not Azure AD synced.</returns>
		public AdmSearchResult GetSyncSourceProperties(string[] props)
		{
			if (domain == null || domain.DirectoryType != DirectoryType.AzureAD)
				return null;

			const string OnPremisesObjectGuid = "onPremisesObjectGuid";
			const string OnPremisesDomainName = "onPremisesDomainName";
			var result = GetProperties([OnPremisesObjectGuid, OnPremisesDomainName]);
			var onPremisesObjectGuid = result?.GetGuidValue(OnPremisesObjectGuid);
			// Without onPremisesObjectGuid there is no on-premises object to look up.
			if (onPremisesObjectGuid == null)
				return null;
			// The source domain must be managed and operating; otherwise null is returned rather
			// than an error.
			if (!ManagedDomainServices.TryGetManagedDomain(result.GetValue<string>(OnPremisesDomainName), out var onPremisesDomain)
				|| !onPremisesDomain.Status.IsOperating)
				return null;

			// The on-premises object is found by its GUID, and the first hit is returned.
			foreach (AdmSearchResult syncSourceResult in DirectorySearcherBuilder.Default(onPremisesDomain)
				.Criteria(Criteria.Create(onPremisesObjectGuid.Value))
				.PropertiesToLoad(props ?? ["1.1"])
				.Build())
				return syncSourceResult;

			return null;
		}

		/// <summary>
		/// Fetches the objectGuid value for this username. Requires that managed domains are started.
		/// </summary>
		/// <returns>The objectGuid value, or null if not found.</returns>
		public Guid? GetObjectGuid()
		{
			// Accounts resolved outside managed domains carry the GUID captured at resolve time,
			// since they have no domain to query.
			if (unmanagedAccountInfo != null)
				return unmanagedAccountInfo.ObjectGuid;

			var result = GetProperties(["objectGuid"]);
			return result?.GetGuidValue("objectGuid");
		}

		/// <summary>
		/// Properties are tried in order, and because Select is lazy, the lookups stop at the first
		/// property that yields a result. For each property, Azure AD is searched first and that
		/// hit is passed to the on-premises search for cross-checking.
		/// </summary>
		private static ResolvedUsername ResolveByExtraProperties(string username, string[] usernameProperties)
			=> usernameProperties.Select(
				x =>
				{
					var azureADResult = ResolveByExtraPropertyAzureAD(username, x);
					return ResolveByExtraPropertyOnPremise(username, x, azureADResult);
				}).FirstOrDefault(r => r != null);

		/// <summary>
		/// Searches every Azure AD managed domain. A second hit anywhere, in the same domain or
		/// another, throws UsernameIsAmbiguousException, so the result is either unique or null.
		/// </summary>
		private static AdmSearchResult ResolveByExtraPropertyAzureAD(string username, string propertyName)
		{
			var azureDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);
			AdmSearchResult result = null;
			foreach (var domain in azureDomains)
			{
				foreach (AdmSearchResult x in DirectorySearcherBuilder.Default(domain)
					.AddPropertiesToLoad(["userPrincipalName", "onPremisesObjectGuid", "onPremisesDomainName", "adm-AzureId", "objectGuid"])
					.Criteria(Criteria.Create(propertyName, [username], "user"))
					.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)domain))
					.Build())
				{
					if (result != null)
						throw new UsernameIsAmbiguousException();

					result = x;
				}
			}

			return result;
		}

		/// <summary>
		/// Merges on-premises hits for the property with the Azure AD hit and builds the resolved
		/// name, preferring the on-premises account.
		/// </summary>
		private static ResolvedUsername ResolveByExtraPropertyOnPremise(string originalUsername, string propertyName, AdmSearchResult azureADResult)
		{
			var onPremiseDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise);

			AdmSearchResult result = null;
			foreach (var domain in onPremiseDomains)
			{
				foreach (AdmSearchResult x in DirectorySearcherBuilder.Default(domain)
					.AddPropertiesToLoad(["sAMAccountName", "objectGuid"])
					.Criteria(Criteria.Create(propertyName, [originalUsername], "user"))
					.Build())
				{
					// With an Azure hit, each on-premises hit is checked against it. A hit whose
					// msDS-aadObjectId equals adm-AzureId is skipped. The first hit whose
					// objectGuid equals onPremisesObjectGuid becomes the result, and later ones
					// are ignored. Any other hit throws.
					if (azureADResult != null)
					{
						// If both are provided, reaffirm that they refer to the same user.
						var azureId = azureADResult.GetValue<string>("adm-AzureId");
						if (azureId != null)
						{
							var objId = x.GetValue<string>("msDS-aadObjectId");
							// Match by AzureID.
							if (objId != null && azureId.Equals(objId, StringComparison.OrdinalIgnoreCase))
								continue;
						}

						// Match by ObjectGuid.
						var aadOnPremObjectGuid = azureADResult.GetGuidValue("onPremisesObjectGuid");
						if (aadOnPremObjectGuid != null && aadOnPremObjectGuid == x.GetObjectGuid())
						{
							if (result != null)
								continue;

							result = x;
							continue;
						}

						throw new UsernameIsAmbiguousException();
					}

					// With no Azure hit, only one on-premises hit is allowed across all domains.
					if (result != null)
						throw new UsernameIsAmbiguousException();

					result = x;
				}
			}

			// An on-premises hit becomes sAMAccountName@domain, with the domain found from the
			// object's ADsPath.
			if (result != null)
			{
				var sAMAccountName = result.GetValue<string>("sAMAccountName");
				if (sAMAccountName == null)
					return null;

				// Calculate domain name from ADsPath.
				var domain = ManagedDomainServices.GetManagedDomainFor(result.AdsPath, false);
				if (domain == null || !domain.Status.IsOperating)
					return null; // Cannot determine domain name or domain is offline.

				return new ResolvedUsername(originalUsername, PrincipalCracker.ToKerberosStyleName(sAMAccountName, domain.Name), domain);
			}

			// With only an Azure hit, a synced on-premises account that matches the original name
			// is preferred; otherwise the Azure UPN becomes the normalized name.
			if (azureADResult != null)
			{
				if (TryGetResolvedUsernameForSyncSource(originalUsername, azureADResult, out var resolvedUsernameFromSyncSource))
					return resolvedUsernameFromSyncSource;

				const string UserPrincipalNameAttribute = "userPrincipalName";
				var userPrincipal = azureADResult.GetValue<string>(UserPrincipalNameAttribute);
				if (userPrincipal == null)
					return null;

				// Calculate domain name from ADsPath.
				var domain = ManagedDomainServices.GetManagedDomainFor(azureADResult.AdsPath, false);
				if (domain == null || !domain.Status.IsOperating)
					return null; // Cannot determine domain name or domain is offline.

				return new ResolvedUsername(originalUsername, userPrincipal, domain);
			}

			return null;
		}

		/// <summary>
		/// Resolves a name with no domain part within the given default domain, which may be a
		/// managed domain name or an on-premises NetBIOS name.
		/// </summary>
		private static ResolvedUsername ResolveDomainlessName(string username, string domainName)
		{
			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out var domain))
			{
				// Check if domainName is NetbiosName.
				foreach (OnPremiseManagedDomain x in ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise))
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(domainName, x.NetbiosName))
					{
						domain = x;
						break;
					}
				}
			}
			// An unknown domain is reported as unregistered; a known domain must pass
			// EnsureOperating before it is searched.
			if (domain == null)
				throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);

			domain.Status.EnsureOperating();
			if (domain.DirectoryType == DirectoryType.OnPremise)
			{
				foreach (AdmSearchResult result in DirectorySearcherBuilder.Default(domain)
					.Criteria(Criteria.Create("sAMAccountName", username, "*"))
					.PropertiesToLoad(["1.1"])
					.Build())
				{
					return new ResolvedUsername(username, PrincipalCracker.ToKerberosStyleName(username, domain.Name), domain);
				}
			}

			string[] usernames;
			if (domain is AzureADManagedDomain azureDomain)
				usernames = Array.ConvertAll(azureDomain.VerifiedDomains.AllDomains, suffix => PrincipalCracker.ToKerberosStyleName(username, suffix));
			else
				usernames = Array.ConvertAll(domain.UpnSuffixes, suffix => PrincipalCracker.ToKerberosStyleName(username, suffix));

			var searcher = DirectorySearcherBuilder.Default(domain)
				.Criteria(Criteria.Create("userPrincipalName", usernames, "*"))
				.PropertiesToLoad(["sAMAccountName", "userPrincipalName"])
				.Build();

			// Exactly one match is required: a second match throws UsernameIsAmbiguousException,
			// and no match throws InvalidUsernameException.
			AdmSearchResult matchedResult = null;
			foreach (AdmSearchResult result in searcher)
			{
				if (matchedResult != null)
					throw new UsernameIsAmbiguousException();

				matchedResult = result;
			}
			if (matchedResult == null)
				throw new InvalidUsernameException(string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAccountNotFoundTemplate, username));

			// A sAMAccountName yields the user@domain form; without one, the matched UPN is kept
			// as it is.
			var sAMAccountName = matchedResult.GetValue<string>("sAMAccountName");
			if (sAMAccountName != null)
				return new ResolvedUsername(username, PrincipalCracker.ToKerberosStyleName(sAMAccountName, domain.Name), domain);

			var userPrincipalName = matchedResult.GetValue<string>("userPrincipalName");
			if (userPrincipalName != null)
				return new ResolvedUsername(username, userPrincipalName, domain);

			throw new InvalidUsernameException(string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAccountNotFoundTemplate, username));
		}

		/// <summary>
		/// Looks up the principal as a UPN in one Azure domain and uses the first hit. Unless
		/// ignoreSyncSource is set, a hit whose synced on-premises account matches the original
		/// name resolves to that account; otherwise the Azure domain and the looked-up UPN are
		/// used.
		/// </summary>
		private static ResolvedUsername Resolve(string originalUsername, PrincipalCracker usernameCracker, AzureADManagedDomain azureDomain, bool ignoreSyncSource)
		{
			string usernameToLookup = usernameCracker.ToString();
			foreach (AdmSearchResult result in DirectorySearcherBuilder.Default(azureDomain)
				   .AddPropertiesToLoad(["onPremisesObjectGuid", "onPremisesDomainName"])
				   .Criteria(Criteria.Create("userPrincipalName", usernameToLookup, "user"))
				   .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(azureDomain))
				   .Build())
			{
				if (!ignoreSyncSource && TryGetResolvedUsernameForSyncSource(originalUsername, result, out var resolvedUsernameFromSyncSource))
					return resolvedUsernameFromSyncSource;
				else
					return new ResolvedUsername(originalUsername, usernameToLookup, azureDomain);
			}

			return null;
		}

		private static ResolvedUsername Resolve(string originalUsername, PrincipalCracker usernameCracker, OnPremiseManagedDomain domain)
		{
			// Names are translated on a server for this domain, using the domain's credentials.
			var resolver = new ObjectNameTranslator(DirectoryIdentifierPortResolver.Resolve(domain).Server, domain.NetworkCredential);
			// A COMException from any translation returns null, so the caller moves on to the next
			// domain.
			try
			{
				string translatedName;
				if (usernameCracker.Style == PrincipalStyle.Ntlm && !usernameCracker.Domain.Contains("."))
				{
					translatedName = resolver.Translate(
							PrincipalCracker.ToNetbiosName(usernameCracker.Username, usernameCracker.Domain),
							ObjectNameType.NT4, ObjectNameType.NT4);
				}
				else
				{
					translatedName = resolver.Translate(
							PrincipalCracker.ToKerberosStyleName(usernameCracker.Username, usernameCracker.Domain),
							ObjectNameType.UserPrincipalName, ObjectNameType.NT4);
				}
				var netbiosPrincipal = new PrincipalCracker(translatedName);
				if (StringComparer.OrdinalIgnoreCase.Equals(netbiosPrincipal.Domain, domain.NetbiosName))
					return new ResolvedUsername(originalUsername, PrincipalCracker.ToKerberosStyleName(netbiosPrincipal.Username, domain.Name), domain);

				// Match principal name to controlled domains. Translate function above may provide name of another domain
				foreach (var managedDomain in ManagedDomainServices.AllManagedDomains)
				{
					if (!managedDomain.Status.IsOperating || managedDomain.DirectoryType != DirectoryType.OnPremise)
						continue;

					var anotherOnPremiseDomain = (OnPremiseManagedDomain)managedDomain;
					if (StringComparer.OrdinalIgnoreCase.Equals(anotherOnPremiseDomain.NetbiosName, netbiosPrincipal.Domain))
					{
						return new ResolvedUsername(originalUsername,
							PrincipalCracker.ToKerberosStyleName(netbiosPrincipal.Username, anotherOnPremiseDomain.Name),
							anotherOnPremiseDomain);
					}
				}

				// No operating on-premises managed domain has that NetBIOS name, so the DNS domain
				// is taken from the object's distinguished name instead.
				var dn = resolver.Translate(translatedName, ObjectNameType.NT4, ObjectNameType.Rfc1779);
				var domainNameFromDn = Transform.ExtractDomainNameFromDN(new DN(dn));
				if (ManagedDomainServices.TryGetManagedDomain(domainNameFromDn, out var domain2)
					&& domain2.DirectoryType == DirectoryType.OnPremise && domain2.Status.IsOperating)
					return new ResolvedUsername(originalUsername, PrincipalCracker.ToKerberosStyleName(netbiosPrincipal.Username, domainNameFromDn), domain2);

				// need to retain DN and guid for this use case
				var unmanagedAccountDnGuid = new UnmanagedAccountInfo
				{
					DN = dn,
					ObjectGuid = Guid.Parse(resolver.Translate(originalUsername, ObjectNameType.Unknown, ObjectNameType.Guid))
				};
				// The account lies outside operating managed on-premises domains, so the domain
				// stays null and the translated DN and GUID travel with the instance.
				return new ResolvedUsername(originalUsername, PrincipalCracker.ToKerberosStyleName(netbiosPrincipal.Username, domainNameFromDn), null)
				{
					unmanagedAccountInfo = unmanagedAccountDnGuid
				};
			}
			catch (COMException)
			{
				// Names translation failed.
				return null;
			}
		}

		/// <summary>
		/// Asks the current environment domain, without explicit credentials, for the name's NT4
		/// form, DN and GUID. The result has a null domain and a name built from the NT4 user part
		/// plus the DNS domain taken from the DN.
		/// </summary>
		private static ResolvedUsername ResolveUnmanagedAccount(string username)
		{
			try
			{
				var resolver = new ObjectNameTranslator(AdaxesEnvironment.CurrentDomain, null);

				var principalName = resolver.Translate(username, ObjectNameType.Unknown, ObjectNameType.NT4);
				var dnGuid = new UnmanagedAccountInfo
				{
					DN = resolver.Translate(username, ObjectNameType.Unknown, ObjectNameType.Rfc1779),
					ObjectGuid = Guid.Parse(resolver.Translate(username, ObjectNameType.Unknown, ObjectNameType.Guid))
				};

				var principal = new PrincipalCracker(principalName);
				var simpleStyleUsername = PrincipalCracker.ToKerberosStyleName(principal.Username, Transform.ExtractDomainNameFromDN(new DN(dnGuid.DN)));

				return new ResolvedUsername(username, simpleStyleUsername, null)
				{
					unmanagedAccountInfo = dnGuid
				};
			}
			catch (Exception)
			{
				// Exception of any type means that the account is not found, so no need to rethrow.
			}

			// Account is not found.
			return null;
		}

		/// <summary>
		/// Follows an Azure object to its on-premises source. It succeeds only when the source's
		/// sAMAccountName@domain or its UPN equals the original name, ignoring case, and the result
		/// always uses the sAMAccountName@domain form.
		/// </summary>
		private static bool TryGetResolvedUsernameForSyncSource(string originalUsername, AdmSearchResult azureObj, out ResolvedUsername result)
		{
			result = null;
			var onPremisesObjectGuid = azureObj.GetGuidValue("onPremisesObjectGuid");
			var onPremisesDomainName = azureObj.GetValue<string>("onPremisesDomainName");
			// Both attributes are required, and the source domain must be managed and operating.
			if (!onPremisesObjectGuid.HasValue || onPremisesDomainName == null)
				return false;
			if (!ManagedDomainServices.TryGetManagedDomain(onPremisesDomainName, out var onPremisesDomain) || !onPremisesDomain.Status.IsOperating)
				return false;

			foreach (AdmSearchResult onPremisesObj in DirectorySearcherBuilder.Default(onPremisesDomain)
					.AddPropertiesToLoad(["sAMAccountName", "userPrincipalName"])
					.Criteria(Criteria.Create(onPremisesObjectGuid.Value))
					.Build())
			{
				var sAMAccountName = onPremisesObj.GetValue<string>("sAMAccountName");
				// A source object without a sAMAccountName ends the search with false.
				if (sAMAccountName == null)
					break;

				var username = PrincipalCracker.ToKerberosStyleName(sAMAccountName, onPremisesDomain.Name);
				if (StringComparer.OrdinalIgnoreCase.Equals(username, originalUsername))
				{
					result = new ResolvedUsername(originalUsername, username, onPremisesDomain);
					return true;
				}

				var userPrincipalName = onPremisesObj.GetValue<string>("userPrincipalName");
				if (userPrincipalName != null && StringComparer.OrdinalIgnoreCase.Equals(userPrincipalName, originalUsername))
				{
					result = new ResolvedUsername(originalUsername, username, onPremisesDomain);
					return true;
				}
			}

			return false;
		}

		public ResolvedUsername(string originalName, string normalizedName, ManagedDomain domain)
		{
			this.originalName = originalName;
			this.normalizedName = normalizedName;
			this.domain = domain;
		}

		public string OriginalName => originalName;
		public string NormalizedName => normalizedName;
		public ManagedDomain Domain => domain;

		/// <summary>
		/// Groups the operating managed domains by how closely they match the principal's domain
		/// part.
		/// </summary>
		private class PrioritizedDomains
		{
			public List<OnPremiseManagedDomain> MainOnPremises { get; } = [];
			public List<OnPremiseManagedDomain> OtherOnPremises { get; } = [];
			public AzureADManagedDomain Azure { get; private set; }

			public static PrioritizedDomains Create(PrincipalCracker principal)
			{
				var ret = new PrioritizedDomains();
				var principalDomain = principal.Domain;

				foreach (var d in ManagedDomainServices.AllManagedDomains)
				{
					if (!d.Status.IsOperating)
						continue;

					if (d is OnPremiseManagedDomain onPremiseDomain)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(principalDomain, onPremiseDomain.Name)
							|| StringComparer.OrdinalIgnoreCase.Equals(principalDomain, onPremiseDomain.NetbiosName))
						{
							// Exact DNS or NetBIOS matches are inserted at the front, so they are
							// tried before the UPN-suffix matches appended later.
							ret.MainOnPremises.Insert(0, onPremiseDomain);
						}
						else if (principal.Style == PrincipalStyle.Kerberos)
						{
							if (Array.Exists(onPremiseDomain.UpnSuffixes, suffix => suffix.Equals(principalDomain, StringComparison.OrdinalIgnoreCase)))
								ret.MainOnPremises.Add(onPremiseDomain);
							else
								ret.OtherOnPremises.Add(onPremiseDomain);
						}
					}
					else if (d is AzureADManagedDomain azureDomain && principal.Style == PrincipalStyle.Kerberos)
					{
						// Only UPN-style names can select an Azure domain, and only the first
						// operating one whose verified domains include the domain part is kept.
						if (Array.Exists(azureDomain.VerifiedDomains.AllDomains, x => x.Equals(principalDomain, StringComparison.OrdinalIgnoreCase))
							&& ret.Azure == null)
						{
							ret.Azure = azureDomain;
						}
					}
				}

				return ret;
			}
		}

		/// <summary>
		/// Holds the DN and GUID obtained by name translation for accounts outside managed domains.
		/// </summary>
		private class UnmanagedAccountInfo
		{
			public Guid ObjectGuid { get; set; }
			public string DN { get; set; }
		}
	}
}
