/*
 * Builds an MSSqlDatabase from each row of a database-list query. It pairs the row's db_name
 * column with the server name fixed at construction, and the queries alias sys.databases.name as
 * db_name to match.
 */
using System;
using System.Data;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging.MSSql
{
	internal class MSSqlDatabaseDataRecordConverter : DataRecordConverter<MSSqlDatabase>
	{
		public MSSqlDatabaseDataRecordConverter(string serverName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			this.serverName = serverName;
		}

		public override MSSqlDatabase Convert(IDataRecord dataRecord)
		{
			if (dataRecord == null)
			{
				throw new ArgumentNullException("dataRecord");
			}

			string databaseName = (string)dataRecord["db_name"];
			return new MSSqlDatabase(serverName, databaseName);
		}

		private readonly string serverName;
	}
}
