/*
 * Provides the shared run loop and message log for Exchange operations. Execute asks the API
 * manager for candidate Exchange APIs and tries them in order until one reports success. An API
 * that fails for lack of power is skipped, while any other exception ends the run. Subclasses add
 * their own inputs and results and may override Execute to skip the run. Log entries gathered
 * through AddLogEntry during the successful attempt are what GetWarnings reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Base class for all Exchange operations.
    /// </summary>
    internal abstract class ExchangeOperation
    {
        /// <summary>
        /// Holds only the entries from the latest API attempt, because Execute clears it before
        /// each try.
        /// </summary>
        private readonly List<AdmExecutionLogEntry> logEntries = new List<AdmExecutionLogEntry>();

        /// <summary>
        /// Exchange organization for operation.
        /// </summary>
        public abstract ExchangeOrganization ExchangeOrganization
        {
            get;
        }

        /// <summary>
        /// Gets log.
        /// </summary>
        public List<AdmExecutionLogEntry> LogEntries
        {
            get { return logEntries; }
        }

        /// <summary>
        /// Adds warning message.
        /// </summary>
        /// <param name="warning">Warning message.</param>
        public void AddWarning(string warning)
        {
            AddLogEntry(MessageType.Warning, warning);
        }

        /// <summary>
        /// Adds log entry.
        /// </summary>
        /// <param name="msgType">Message type.</param>
        /// <param name="message">Message text.</param>
        public void AddLogEntry(MessageType msgType, string message)
        {
            // Result code stored with error entries and with any message type the switch does not
            // list.
            const int E_FAIL = unchecked((int)0x80004005);

            // Null or empty messages are dropped and no entry is created.
            if (string.IsNullOrEmpty(message))
                return;

            // Prevent duplicates

            for (int i = 0; i < logEntries.Count; i++)
            {
                // A duplicate needs both the same type and ordinal-equal text: adding "Quota low"
                // twice as a warning keeps one entry, but adding it once as a warning and once as
                // an error keeps two.
                AdmExecutionLogEntry entry = logEntries[i];
                if (entry.Type == msgType && StringComparer.Ordinal.Equals(entry.Message, message))
                    return;
            }

            int resultCode;

            // Maps the type to a code: Error gives E_FAIL, Warning gives 1, Information gives 0,
            // and any other type gives E_FAIL.
            switch (msgType)
            {
                case MessageType.Error:
                    resultCode = E_FAIL;
                    break;
                case MessageType.Warning:
                    resultCode = 1;
                    break;
                case MessageType.Information:
                    resultCode = 0;
                    break;
                default:
                    resultCode = E_FAIL;
                    break;
            }

            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(resultCode, msgType, message, source: null);
            logEntries.Add(logEntry);
        }

        /// <summary>
        /// Returns array of warning messages.
        /// </summary>
        public IList<string> GetWarnings()
        {
            // With no entries a shared zero-length array is returned, which cannot be added to;
            // otherwise the result is a new list of warning texts in insertion order.
            if (logEntries.Count == 0)
                return Array.Empty<string>();
            List<string> result = new();

            foreach (AdmExecutionLogEntry logEntry in logEntries)
            {
                if (logEntry.Type == MessageType.Warning)
                    result.Add(logEntry.Message);
            }

            return result;
        }

        /// <summary>
        /// Executes operation.
        /// </summary>
        /// <exception cref="PowerlessExchangeApiException"/>
        /// <exception cref="DirectoryComException">No Exchange API is able to execute the operation.</exception>
        public virtual void Execute()
        {
            // The order of this list is the order in which the APIs are tried.
            IList<ExchangeApi> exchangeApis = ExchangeApiManager.Instance.GetExchangeApis(this);

            // Try to execute using exchange API; if API throws insufficient operation permissions exception, try the next one
            Exception powerlessApiException = null;

            foreach (ExchangeApi exchangeApi in exchangeApis)
            {
                try
                {
                    // Clearing before each attempt keeps messages from a failed API out of the
                    // successful API's log.
                    logEntries.Clear();

                    // A false return without an exception simply moves on to the next API.
                    if (exchangeApi.TryExecuteOperation(this))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Logging happens first, so even exceptions that are rethrown get logged
                    // unless a subclass declines them.
                    if (this.DoesExecuteOperationExceptionHaveToBeLogged(ex))
                    {
                        Logger.Log(1311,
                            new object[] { exchangeApi.Name, this },
                            new LogMessageOptions { Exception = ex });
                    }

                    if (ex is PowerlessExchangeApiException)
                    {
                        // Later powerless failures are dropped; the first one is the exception
                        // thrown if no API succeeds.
                        powerlessApiException ??= ex; // keep only the 1st error

                        continue;
                    }

                    // Any other exception stops the loop and reaches the caller unchanged.
                    throw;
                }
            }

            // Reached when the list is empty or every API returned false or was powerless; if no
            // powerless failure was recorded, a generic no-API error is thrown instead.
            powerlessApiException ??= new DirectoryComException(
                    AdsiStrings.ErrorExecuteOperationNoApi, ComHresult.FromWin32(8245));

            throw powerlessApiException;
        }

        /// <summary>
        /// Determines whether exception, thrown while executing operation, should be logged. Could be overridden to decline logging.
        /// </summary>
        protected virtual bool DoesExecuteOperationExceptionHaveToBeLogged(Exception exception)
        {
            // By default every exception is logged; overrides can return false for expected ones.
            return true;
        }

        protected static DirectoryComException CreateExchangeNotAvailableInDomain(IAdmObject admObj)
        {
            // The domain may come back null; the overload below then passes null names to the
            // helper.
            ManagedDomain domain = ManagedDomainServices.GetManagedDomainFor(admObj);

            return CreateExchangeNotAvailableInDomain(domain);
        }

        protected static DirectoryComException CreateExchangeNotAvailableInDomain(ManagedDomain domain)
        {
            // Null-conditional access lets a null domain reach the name helper instead of throwing
            // here.
            string domainName = ObjectNameHelper.GetDomainNameForErrorMessage(domain?.Name, domain?.DisplayName);

            return new DirectoryComException(
                string.Format(
                    CultureInfo.CurrentCulture, Strings.ErrorNoExchangeOrganizationFoundInDomain, domainName),
                ComHresult.FromWin32(8245), null);
        }
    }
}
