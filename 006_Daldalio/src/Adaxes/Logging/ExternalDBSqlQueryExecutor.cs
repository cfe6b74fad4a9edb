/*
 * Runs SQL through the base SqlQueryExecutor overloads that take a ready command, while this class
 * controls where connections come from and how long they live. The select, non-query and scalar
 * methods each create a connection, open it, build one command, call the base, and dispose the
 * command and then the connection when the call returns or fails. BeginTransaction instead passes
 * an opened connection to a TransactionSqlQueryExecutor. Every failure after the connection is
 * created passes through CreateExternalDatabaseException, whose text BuildMessage builds from the
 * factory's current Database and UserName.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// Opens a new connection for each query and turns any error into ExternalDatabaseException
    /// carrying the database and user name.
    /// </summary>
    internal class ExternalDBSqlQueryExecutor: SqlQueryExecutor, IExternalDBSqlQueryExecutor
    {
        /// <summary>
        /// The only source of connections, and of the database and user name shown in errors. No
        /// connection is kept between calls.
        /// </summary>
        private readonly IExternalDBConnectionFactory connectionFactory;

        public ExternalDBSqlQueryExecutor(IExternalDBConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public string UserName
        {
            get { return connectionFactory.UserName; }
        }

        public ExternalDatabase Database
        {
            get { return connectionFactory.Database; }
        }

        public override ITransactionSqlQueryExecutor BeginTransaction()
        {
            // CreateConnection is called outside the try. An exception from it is therefore not
            // wrapped, and there is no connection to dispose.
            IDbConnection connection = connectionFactory.CreateConnection();
            try
            {
                connection.Open();
                // The connection now belongs to the transaction executor; it is disposed here only
                // if opening fails.
                return new TransactionSqlQueryExecutor(connection, true);
            }
            catch (Exception ex)
            {
                connection.Dispose();
                // The original exception is passed as the inner exception, so callers can still
                // see its type and stack.
                throw CreateExternalDatabaseException(ex.Message, Database, UserName, ex);
            }
        }

        public override IList<T> ExecuteSelectQuery<T>(string query, IList<SqlQueryParameter> parameters, IDataRecordConverter<T> converter)
        {
            // The catch throws before the using block ends, so the wrapped exception is created
            // first and the connection is disposed afterward.
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                try
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        return ExecuteSelectQuery<T>(query, parameters, converter, command);
                    }
                }
                catch (Exception ex)
                {
                    throw CreateExternalDatabaseException(ex.Message, Database, UserName, ex);
                }
            }
        }

        /// <summary>
        /// maxRetries is passed to the base unchanged, and any retries reuse this one open
        /// connection and command. Whatever the base finally throws is wrapped once.
        /// </summary>
        public override int ExecuteNonQuery(string query, IList<SqlQueryParameter> parameters, int? maxRetries = null)
        {
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                try
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        return ExecuteNonQuery(query, parameters, command, maxRetries);
                    }
                }
                catch (Exception ex)
                {
                    throw CreateExternalDatabaseException(ex.Message, Database, UserName, ex);
                }
            }
        }

        /// <summary>
        /// The catch takes every Exception, so a failure converting the scalar to T inside the base
        /// is wrapped the same way as a database error.
        /// </summary>
        public override T ExecuteScalarQuery<T>(string query, IList<SqlQueryParameter> parameters)
        {
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                try
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        return ExecuteScalarQuery<T>(query, parameters, command);
                    }
                }
                catch (Exception ex)
                {
                    throw CreateExternalDatabaseException(ex.Message, Database, UserName, ex);
                }
            }
        }

        /// <summary>
        /// Only Open is attempted and no command is sent, so success shows only that a connection
        /// could be opened.
        /// </summary>
        public void EnsureCanConnect()
        {
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    // No inner exception is kept here, so only the message, database and user name
                    // come through.
                    throw CreateExternalDatabaseException(ex.Message, Database, UserName);
                }
            }
        }

        static ExternalDatabaseException CreateExternalDatabaseException(string message, ExternalDatabase database, string username,
                                                                         Exception inner)
        {
            return new ExternalDatabaseException(BuildMessage(message, database, username), inner);
        }

        /// <summary>
        /// Same as the overload above but without an inner exception. EnsureCanConnect uses this
        /// one.
        /// </summary>
        static ExternalDatabaseException CreateExternalDatabaseException(string message, ExternalDatabase database, string username)
        {
            return new ExternalDatabaseException(BuildMessage(message, database, username));
        }

        /// <summary>
        /// Builds the error message followed by a database line and a user line, using a
        /// not-available text when either is missing.
        /// </summary>
        static string BuildMessage(string message, ExternalDatabase database, string username)
        {
            StringBuilder errorMessage = new StringBuilder();
            // The original message comes first, then the database line, then the user line, with
            // no newline after the user line.
            errorMessage.AppendLine(message);
            errorMessage.AppendFormat(CultureInfo.CurrentCulture, LoggingStrings.DatabaseTemplate,
                                      database != null ? database.ToString() : Strings.NotAvailable);
            errorMessage.AppendLine();
            errorMessage.AppendFormat(CultureInfo.CurrentCulture, LoggingStrings.UsernameTemplate,
                                      !String.IsNullOrEmpty(username) ? username : Strings.NotAvailable);

            return errorMessage.ToString();
        }
    }
}
