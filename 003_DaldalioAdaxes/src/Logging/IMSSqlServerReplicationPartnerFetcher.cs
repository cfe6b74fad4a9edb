using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Provides methods to fetch replication partners of a Microsoft Sql Server database  
	/// </summary>
	public interface IMSSqlServerReplicationPartnerFetcher
	{
		/// <summary>
		/// Returns the databases that replicate with the database described by dbInfo.
		/// </summary>
		IAdmServiceLogMSSqlServerDatabaseInfo[] FetchReplicationPartners(IAdmServiceLogMSSqlServerDatabaseInfo dbInfo);
	}
}
