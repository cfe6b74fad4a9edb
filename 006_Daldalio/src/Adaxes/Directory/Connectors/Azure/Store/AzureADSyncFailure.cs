/*
 * Base type for Azure AD sync failures: it wraps the causing exception, and each subclass builds
 * the error text through GetError, which ToString returns. The static labels put localized Object,
 * Error and Message captions between tabs, so callers can line up failure reports.
 */
using System;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using System.IO;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal abstract class AzureADSyncFailure
    {
        /// <summary>
        /// The double tab after the Object and Error captions and the single tab after Message let
        /// the three labels line up as columns.
        /// </summary>
        public static string ObjectFailure => "\t" + DirectoryStrings.Object + "\t\t";
        public static string ErrorFailure => "\t" + DirectoryStrings.Error + "\t\t";
        public static string MessageFailure => "\t" + DirectoryStrings.Message + "\t";

        protected AzureADSyncFailure(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; protected set; }

        protected abstract string GetError();

        public override string ToString()
        {
            return GetError();
        }
    }
}
