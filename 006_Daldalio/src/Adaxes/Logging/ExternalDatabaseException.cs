using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// The exception is thrown when exception occurs during external database operation.
    /// </summary>
    /// <remarks>This exception contains information about the external database
    /// the operation was running against and the username with which Adaxes
    /// tried to connect to database in order to perform the operation.
    /// This information is added to the exception message when you call the
    /// Message property of the exception.</remarks>
    [Serializable]
    public class ExternalDatabaseException : System.Runtime.InteropServices.COMException
    {
        /// <summary>
        /// Initializes an instance of the 
        /// ExternalDatabaseException class to unspecified error.
        /// </summary>
        public ExternalDatabaseException()
        {
            // Every constructor sets the same Win32-derived HRESULT, so COM clients see one code
            // for all external database failures.
            this.HResult = ComHresult.FromWin32(8245);
        }

        /// <summary>
        /// Initializes an instance of the 
        /// ExternalDatabaseException class to the provided underlying
        /// exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The underlying exception.</param>
        public ExternalDatabaseException(string message, Exception inner)
            : base(message, inner)
        {
            this.HResult = ComHresult.FromWin32(8245);
        }

        /// <summary>
        /// Initializes an instance of the 
        /// ExternalDatabaseException class to the provided message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ExternalDatabaseException(string message)
            : base(message)
        {
            this.HResult = ComHresult.FromWin32(8245);
        }

        /// <summary>
        /// Creates an exception with message, target database and username information.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="database">The target database.</param>
        /// <param name="username">Database username.</param>
        internal ExternalDatabaseException(string message, ExternalDatabase database, string username)
            : base(BuildMessage(message, database, username))
        {
            this.HResult = ComHresult.FromWin32(8245);
        }

        /// <summary>
        /// Creates an exception with message, target database and username information.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="database">The target database.</param>
        /// <param name="username">Database username.</param>
        /// <param name="inner">Inner exception.</param>
        internal ExternalDatabaseException(string message, ExternalDatabase database,
            string username, Exception inner)
            : base(BuildMessage(message, database, username), inner)
        {
            this.HResult = ComHresult.FromWin32(8245);
        }


        /// <summary>
        /// Initializes a new instance of the ExternalDatabaseException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized 
        /// object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information 
        /// about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The info parameter is null. </exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or HResult is zero (0). </exception>
        protected ExternalDatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        private static string BuildMessage(string message,
            ExternalDatabase database, string username)
        {
            StringBuilder finalMessage = new StringBuilder();

            // The result has the caller's message on the first line, then a database line and a
            // username line, with a placeholder for each missing value.
            finalMessage.AppendLine(message);
            finalMessage.AppendFormat(
                CultureInfo.CurrentCulture, LoggingStrings.DatabaseTemplate,
                (database != null) ? database.ToString() : Strings.NotAvailable);
            finalMessage.AppendLine();
            finalMessage.AppendFormat(
                CultureInfo.CurrentCulture, LoggingStrings.UsernameTemplate,
                (!String.IsNullOrEmpty(username)) ? username : Strings.NotAvailable);
            return finalMessage.ToString();
        }
    }

    internal class ExternalDBCredentialManager : Daldalio.Adaxes.Utils.CredentialManager<string>
    {
        const string name = "ExternalDBCredentialManager";
        const string credentialKey = "DBCredential";
        /// <summary>
        /// A single shared instance, so every caller reads and writes the same stored credential.
        /// </summary>
        private static readonly ExternalDBCredentialManager instance =
            new ExternalDBCredentialManager();

        protected override string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Internally database credentials aren't associated with specific domain
        /// and key is constant. So we can use ordinal comparer.
        /// </summary>
        protected override System.Collections.Generic.IEqualityComparer<string> KeyComparer
        {
            // The key is always the constant credentialKey, so ordinal comparison is enough.
            get { return StringComparer.Ordinal; }
        }

        protected override string ConvertStringToKey(string str)
        {
            return str;
        }

        protected override string ConvertKeyToString(string key)
        {
            return key;
        }

        public static ExternalDBCredentialManager Instance
        {
            get { return instance; }
        }

        public System.Net.NetworkCredential GetCredential()
        {
            // Items is locked so a concurrent set cannot be seen half done; null means no
            // credential is stored.
            lock (Items)
            {
                System.Net.NetworkCredential credential;

                if (Items.TryGetValue(credentialKey, out credential))
                    return credential;

                return null;
            }
        }

        public void SetCredential(System.Net.NetworkCredential credential)
        {
            lock (Items)
            {
                // Passing null clears the stored credential; either way the change is saved while
                // the lock is still held.
                if (credential == null)
                    Items.Remove(credentialKey);
                else
                    Items[credentialKey] = credential;

                SaveItems();
            }
        }
    }
}
