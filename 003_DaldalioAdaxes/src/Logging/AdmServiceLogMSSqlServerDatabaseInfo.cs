using System;

using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Contains MSSql access database server parameters.
	/// </summary>
	[Serializable()]
	class AdmServiceLogMSSqlServerDatabaseInfo : IAdmServiceLogMSSqlServerDatabaseInfo
	{
		private string server;
		private string databaseName;
		/// <summary>
		/// Stays null until SetReplicationPartnersFetcher is called; until then
		/// GetReplicationPartners throws.
		/// </summary>
		private IMSSqlServerReplicationPartnerFetcher replicationPartnerFetcher;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceLogMSSqlServerDatabaseInfo"/> class.
		/// </summary>
		public AdmServiceLogMSSqlServerDatabaseInfo(string server, string databaseName)
		{
			this.server = server;
			this.databaseName = databaseName;
		}

		#region IServiceLogMSSqlServerDatabaseInfo Members

		/// <summary>
		/// Database server name.
		/// </summary>
		public string Server
		{
			get { return server; }
		}

		/// <summary>
		/// Name of the Database.
		/// </summary>
		public string DatabaseName
		{
			get { return databaseName; }
		}

		/// <summary>
		/// Gets the database replication partners.
		/// </summary>
		/// <exception cref="InvalidOperationException">Replication partners fetcher is not initialized yet.</exception>
		/// <inheritdoc cref="IMSSqlServerReplicationPartnerFetcher.FetchReplicationPartners"/>
		public IAdmServiceLogMSSqlServerDatabaseInfo[] GetReplicationPartners()
		{
			if (replicationPartnerFetcher == null)
				throw new InvalidOperationException();
			// Passes this instance so the fetcher can find the partners of this particular
			// database.
			return replicationPartnerFetcher.FetchReplicationPartners(this);
		}

		#endregion

		#region Public members
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			// For example, database "Log" on server "SQL1" prints as "Log(SQL1)".
			return databaseName + "(" + server + ")";
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (null == obj)
				return false;

			var otherObj = obj as AdmServiceLogMSSqlServerDatabaseInfo;
			if (null == otherObj)
				return false;

			// Server names compare case-insensitively, while database names compare with exact
			// case.
			if(!StringComparer.OrdinalIgnoreCase.Equals(this.server, otherObj.Server))
				return false;

			if(!StringComparer.Ordinal.Equals(this.databaseName, otherObj.DatabaseName))
				return false;

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hashes with the same comparers as Equals (server name ignores case); a null server
			// or database name throws here.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(this.server) * 397 ^ StringComparer.Ordinal.GetHashCode(this.databaseName);
		}
		#endregion

		#region Internal members
		/// <summary>
		/// Sets a replication partners fetcher.
		/// </summary>
		/// <exception cref="ArgumentNullException"> <paramref name="fetcher"/> is null</exception>
		internal void SetReplicationPartnersFetcher(IMSSqlServerReplicationPartnerFetcher fetcher)
		{
			if (null == fetcher)
				throw new ArgumentNullException("fetcher");
			this.replicationPartnerFetcher = fetcher;
		}
		#endregion
	}
}
