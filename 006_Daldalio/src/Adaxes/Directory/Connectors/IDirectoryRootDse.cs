/*
 * Root DSE data of a server; the highest committed USN is read through a method, unlike the other
 * values.
 */
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryRootDse
{
	string DnsHostname { get; }

	string DefaultNamingContext { get; }

	ReadOnlyCollection<string> NamingContexts { get; }

	long FetchHighestCommittedUsn();
}
