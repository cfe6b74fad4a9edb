using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Provides information about configured Adaxes service databases connectivity statuses.
	/// </summary>
	[System.Serializable]
	class AdmServiceLogDatabaseServerCommunicationInfo : IAdmServiceLogDatabaseServerCommunicationInfo
	{
		/// <summary>
		/// Holds the outcome of one service's attempt to reach its log database; all values are
		/// fixed at construction.
		/// </summary>
		private string adaxesServiceHostName;
		private string accountName;
		/// <summary>
		/// Typed as object so it can hold either the local or the SQL Server database info.
		/// </summary>
		private object databaseInfo;
		private ADM_COMUNICATIONSTATUS_ENUM status;
		private string errorMessage;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceLogDatabaseServerCommunicationInfo"/> class.
		/// </summary>
		/// <param name="adaxesServiceHostName">The Adaxes service host name.</param>
		/// <param name="accountName">Name of the Adaxes service account.</param>
		/// <param name="databaseInfo">The database server information.</param>
		/// <param name="status">Communication Status.</param>
		/// <param name="errorMessage">Message that describes connection problem(s)</param>
		public AdmServiceLogDatabaseServerCommunicationInfo(
			string adaxesServiceHostName,
			string accountName,
			object databaseInfo,
			ADM_COMUNICATIONSTATUS_ENUM status,
			string errorMessage)
		{
			this.adaxesServiceHostName = adaxesServiceHostName;
			this.accountName = accountName;
			this.databaseInfo = databaseInfo;
			this.status = status;
			this.errorMessage = errorMessage;
		}

		#region IServiceLogDatabaseServerCommunicationInfo Members

		/// <summary>
		/// Gets the Adaxes service host name.
		/// </summary>
		/// <value>The Adaxes service host name.</value>
		public string AdaxesServiceHostName
		{
			get { return adaxesServiceHostName; }
		}

		/// <summary>
		/// Name of the Adaxes service account.
		/// </summary>
		public string AccountName
		{
			get { return accountName; }
		}

		/// <summary>
		/// Database server information.
		/// </summary>
		public object DatabaseInfo
		{
			get { return databaseInfo; }
		}

		public ADM_COMUNICATIONSTATUS_ENUM Status
		{
			get { return status; }
		}

		/// <summary>
		/// <see cref="ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_FAILED"/>, <see cref="ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_ACCESSDENIED"/>
		/// <see cref="ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_DBDOESNOTEXIST"/> status message(s).
		/// </summary>
		public string ErrorMessage
		{
			// Meant to carry text only for the failure statuses listed above.
			get { return errorMessage; }
		}

		#endregion
	}
}
