using System;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Contains Adaxes service access database server parameters.
	/// </summary>
	[Serializable()]
	class AdmServiceLogLocalDBInfo : IAdmServiceLogLocalDBInfo
	{
		/// <summary>
		/// Read-only holder for the local database file path, fixed at construction.
		/// </summary>
		private string localDatabasePath;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceLogLocalDBInfo"/> class.
		/// </summary>
		public AdmServiceLogLocalDBInfo(string localDatabasePath)
		{
			this.localDatabasePath = localDatabasePath;
		}

		#region IServiceLogLocalDBInfo Members

		/// <summary>
		/// Gets the path to the local database file.
		/// </summary>
		/// <value>The path to the local database file.</value>
		public string LocalDatabasePath
		{
			get { return localDatabasePath; }
		}

		#endregion
	}
}
