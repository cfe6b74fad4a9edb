/*
 * Lists ADAM instance hosts and maps host names to DS service names and back.
 */
namespace Daldalio.Adaxes.Management;

internal interface IAdamInfrastructureQueries
{
	string[] GetInstancesDnsHostNames();
	string GetDSServiceName(string dnsHostName);
	string GetDnsHostName(string dsServiceName);
}
