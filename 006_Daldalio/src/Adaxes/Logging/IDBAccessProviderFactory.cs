/*
 * Builds a log database accessor from type, connection info and credential, or returns the current
 * one.
 */
using System.Net;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal interface IDBAccessProviderFactory
{
	IDBAccessProvider GetProvider(ADM_LOGDATABASETYPE_ENUM databaseType, object databaseInfo, NetworkCredential credential);
	IDBAccessProvider GetCurrentProvider();
}
