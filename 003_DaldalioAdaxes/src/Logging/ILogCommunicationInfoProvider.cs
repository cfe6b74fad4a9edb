/*
 * Contract for log database connectivity: a ping, the current status of one database, and
 * communication info for several database descriptions of one type.
 */
using Castle.Core;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	public interface ILogCommunicationInfoProvider
	{
		void Ping();
		ADM_COMUNICATIONSTATUS_ENUM GetCurrentStatus(ADM_LOGDATABASETYPE_ENUM databaseType,  object databaseInfo);
		IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo(ADM_LOGDATABASETYPE_ENUM databaseType, object[] databaseInfoItems);
	}
}
