using System.Collections.Generic;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Provides information about managed Active Directory and ADAM domains.
	/// </summary>
	public interface IManagedDomainsUtils
	{
		/// <summary>
		/// With operatingOnly true, only operating domains are returned.
		/// </summary>
		IReadOnlyList<ManagedDomainInfo> GetDomains(DirectoryTypes directoryType, bool operatingOnly);

		/// <summary>
		/// Looks up domains by name.
		/// </summary>
		IReadOnlyList<ManagedDomainInfo> GetDomains(IEnumerable<string> names);

		/// <summary>
		/// Gets information about Active Directory domain by its name.
		/// </summary>
		/// <param name="domainName">AD domain name in DNS format.</param>
		/// <returns>
		/// An object containing information about an AD domain with the specified <paramref name="domainName"/>.
		/// If either the AD domain was not found or the Web Server does not manage it returns <see langword="null" />.
		/// </returns>
		ManagedDomainInfo GetDomain(string domainName);

		/// <summary>
		/// Gets the Active Directory or ADAM domains thet belong to the same forest as the specified domain.
		/// </summary>
		/// <param name="domainName">AD domain name in DNS format.</param>
		/// <returns>
		/// A list of information objects about AD or ADAM domains that belong to the same AD or ADAM forest
		/// as the specified <paramref name="domainName"/>.
		/// If either the specified AD or ADAM domain was not found or the Web Server does not manage it
		/// returns <see langword="null" />.
		/// </returns>
		/// <remarks>
		/// The returned list does not include the specified <paramref name="domainName"/>.
		/// If the <paramref name="domainName"/> is the last domain of the forest,
		/// an empty list is returned.
		/// </remarks>
		IReadOnlyList<ManagedDomainInfo> GetDomainsFromSameForest(string domainName);

		/// <summary>
		/// Gets the Active Directory or ADAM domains thet belong to the same forest as the specified domain.
		/// </summary>
		/// <param name="domain">information about AD or ADAM domain</param>
		/// <returns>
		/// A list of information objects about AD or ADAM domains that belong to the same AD or ADAM forest
		/// as the specified <paramref name="domain"/>.
		/// If the Web Server does not manage some domain or forest it is skipped in the returned list.
		/// </returns>
		/// <remarks>
		/// The returned list does not include the specified <paramref name="domain"/>.
		/// If the <paramref name="domain"/> is the last domain of the forest,
		/// an empty list is returned.
		/// </remarks>
		IReadOnlyList<ManagedDomainInfo> GetDomainsFromSameForest(ManagedDomainInfo domain);

		/// <summary>
		/// Gets the AD or ADAM domain information by directory object distinguished name.
		/// </summary>
		/// <param name="objectDN">
		/// Distinguished name in either LDAP or ADsPath format
		/// of the directory object that belongs to the target AD or ADAM domain.
		/// </param>
		ManagedDomainInfo GetObjectDomain(string objectDN);

		/// <summary>
		/// Gets the AD domain information by directory object distinguished name.
		/// </summary>
		/// <param name="objectDN">
		/// Distinguished name in either LDAP or ADsPath format
		/// of the directory object that belongs to the target AD or ADAM domain.
		/// </param>
		ManagedDomainInfo GetObjectDomain(DN objectDN);

		/// <summary>
		/// Gets the AD or ADAM domains information by directory object distinguished name.
		/// </summary>
		/// <param name="objectDN">
		/// Distinguished name of the directory object that belongs to the target AD or ADAM domain.
		/// </param>
		IReadOnlyList<ManagedDomainInfo> GetObjectForestDomains(string objectDN);

		/// <summary>
		/// Gets directory types for directories and domains that Adaxes operates or manages.
		/// The result can depend on the protocol.
		/// </summary>
		DirectoryTypes GetAllDirectoryTypes();

		/// <summary>
		/// Whether a domain is shown in the web interface.
		/// </summary>
		bool IsDomainVisible(IDirectoryObject domainDns);

		bool IsDomainVisible(DirectoryObjectDto domainDns);
	}
}
