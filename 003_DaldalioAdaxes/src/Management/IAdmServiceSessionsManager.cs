/*
 * Returns the current service sessions, given a DNS host name, a principal name and a password.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Castle.Core;


namespace Daldalio.Adaxes.Management
{
	public interface IAdmServiceSessionsManager
	{
		Interop.Adsi.Management.IAdmServiceSessions GetCurrentSessions(string dnsHostName, string principalName, string userPassword);
	}
}
