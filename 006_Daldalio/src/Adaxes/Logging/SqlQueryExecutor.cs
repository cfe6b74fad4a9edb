/*
 * Base for query executors. Subclasses supply the connection and the commands, and the protected
 * static helpers here prepare and run an IDbCommand. Each helper sets the command text, adds the
 * parameters in list order and applies the Logging.SqlQueryTimeout value, which is read from the
 * configuration cache on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MSSqlException = Microsoft.Data.SqlClient.SqlException;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging
{
	internal abstract class SqlQueryExecutor : ISqlQueryExecutor
	{
		public abstract ITransactionSqlQueryExecutor BeginTransaction();

		public abstract IList<T> ExecuteSelectQuery<T>(string query, IList<SqlQueryParameter> parameters, IDataRecordConverter<T> converter);

		public abstract int ExecuteNonQuery(string query, IList<SqlQueryParameter> parameters, int? maxRetries = null);
		public abstract T ExecuteScalarQuery<T>(string query, IList<SqlQueryParameter> parameters);

		/// <summary>
		/// Reads every row, passing the reader to the converter while it is on that row. The reader
		/// is disposed even if a conversion throws, and an empty result gives an empty list.
		/// </summary>
		protected static IList<T> ExecuteSelectQuery<T>(string query, IList<SqlQueryParameter> parameters, IDataRecordConverter<T> converter, IDbCommand command)
		{
			List<T> list = new List<T>();

			command.CommandText = query;
			if (parameters != null)
			{
				AddParameters(parameters, command);
			}
			command.CommandTimeout = GetCommandExecutionTimeout();

			IDataReader reader = command.ExecuteReader();
			using (reader)
			{
				while (reader.Read())
				{
					T value = converter.Convert(reader);
					list.Add(value);
				}
			}

			return list;
		}

		/// <summary>
		/// Retries only on a SQL timeout (error -2), doubling the timeout each time. With
		/// maxRetries 2 and a 30-second setting, the attempts run with 30, 60 and 120 seconds, and
		/// the third timeout is rethrown. With maxRetries null, the first timeout is rethrown.
		/// </summary>
		protected static int ExecuteNonQuery(string query, IList<SqlQueryParameter> parameters, IDbCommand command, int? maxRetries = null)
		{
			int retriesAttempted = 0;
			int timeout = GetCommandExecutionTimeout();
			while (true)
			{
				try
				{
					// Parameters are added on the first pass only; a retry reuses the same
					// collection.
					command.CommandText = query;
					if (parameters != null && retriesAttempted == 0)
					{
						AddParameters(parameters, command);
					}
					command.CommandTimeout = timeout;
					return command.ExecuteNonQuery();
				}
				// Timeout-related error
				catch (MSSqlException e) when (e.Number == -2)
				{
					retriesAttempted += 1;
					if (maxRetries is not null && retriesAttempted <= maxRetries)
					{
						timeout *= 2;
					}
					else
					{
						throw;
					}
				}
			}
		}

		protected static T ExecuteScalarQuery<T>(string query, IList<SqlQueryParameter> parameters, IDbCommand command)
		{
			command.CommandText = query;
			if (parameters != null)
			{
				AddParameters(parameters, command);
			}
			command.CommandTimeout = GetCommandExecutionTimeout();

			// Null and DBNull both map to default(T), so a missing int result reads as 0. Any
			// other value is cast to T, which needs the value's exact boxed type.
			object value = command.ExecuteScalar();
			if (value == null || DBNull.Value == value)
			{
				return default(T);
			}

			return (T)value;
		}

		private static void AddParameters(IList<SqlQueryParameter> parameters, IDbCommand command)
		{
			foreach (SqlQueryParameter parameter in parameters)
			{
				parameter.AddTo(command);
			}
		}

		private static int GetCommandExecutionTimeout()
		{
			return (int)ConfigurationParameterCache.Instance.GetParameter("Logging.SqlQueryTimeout");
		}
	}
}
