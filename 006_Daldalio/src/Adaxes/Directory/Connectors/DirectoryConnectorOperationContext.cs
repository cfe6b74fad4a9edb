/*
 * Carries per-call state for directory connector operations: the caller's client context, a DN
 * recover helper, an optional logging callback and security info flags. Settable properties let
 * callers fill only what an operation needs, while the factory method fills just the first two
 * from an admin object.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using System;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Context for <see cref="IDirectoryConnector"/> operations.
    /// </summary>
    internal class DirectoryConnectorOperationContext
    {
        /// <summary>
        /// Creates instance of <see cref="DirectoryConnectorOperationContext"/> from IAdmObject.
        /// </summary>
        /// <param name="admObject">The IAdmObject to create the context for.</param>
        /// <returns>A new instance of <see cref="DirectoryConnectorOperationContext"/>.</returns>
        public static DirectoryConnectorOperationContext CreateFromAdmObject(IAdmObject admObject)
        {
            // Only ClientContext and DNRecover are set here, so LogMessageAction stays null and
            // logging through a context built this way is skipped until a callback is assigned;
            // SecurityInfo keeps its default enum value.
            return new DirectoryConnectorOperationContext
            {
                ClientContext = admObject.ObjectInfo.ClientContext,
                DNRecover = new AdmObjectDNRecover(admObject)
            };
        }

        private ClientContext clientContext;
        private IDirectoryObjectDNRecover dnRecover;
        private Action<AdmExecutionLogEntry> logMessageAction;
        private ADS_SECURITY_INFO_ENUM securityInfo;


        public ClientContext ClientContext
        {
            get { return clientContext; }
            set { clientContext = value; }
        }

        public IDirectoryObjectDNRecover DNRecover
        {
            get { return dnRecover; }
            set { dnRecover = value; }
        }

        public Action<AdmExecutionLogEntry> LogMessageAction
        {
            get { return logMessageAction; }
            set { logMessageAction = value; }
        }

        public ADS_SECURITY_INFO_ENUM SecurityInfo
        {
            get { return securityInfo; }
            set { securityInfo = value; }
        }

        public void LogWarning(string warning)
        {
            // Without a callback the warning is dropped rather than throwing, so callers may log
            // unconditionally.
            if (logMessageAction == null)
                return;

            var logEntry = new AdmExecutionLogEntry(1, Adaxes.MessageType.Warning, warning, null);
            logMessageAction(logEntry);
        }

        public void LogMessage(string message)
        {
            if (logMessageAction == null)
                return;

            var logEntry = new AdmExecutionLogEntry(0, Adaxes.MessageType.Information, message, null);
            logMessageAction(logEntry);
        }
    }
}
