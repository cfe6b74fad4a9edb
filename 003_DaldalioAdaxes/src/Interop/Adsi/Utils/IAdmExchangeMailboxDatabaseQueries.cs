/*
 * Returns mailbox storage databases as IAdmObjects for an array of recipient paths. It also has a
 * parameterless PingIAdmExchangeMailboxDatabaseQueries member.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("3B462E96-5883-4738-B3F1-0A1352B3C073")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmExchangeMailboxDatabaseQueries
	{
		IAdmObjects GetMailboxStorageDatabases(
			string[] recipientPathsArg);
			
		void PingIAdmExchangeMailboxDatabaseQueries();
	}
}
