using System;
using System.Globalization;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Operations with Exchange mailbox
    /// </summary>
    public class ExchangeMailboxOps : ExchangeRecipientOps, IExchangeMailboxOps
    {
        /// <summary>
        /// Adaxes service object
        /// </summary>
        private IAdaxesService service;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeMailboxOps"/> class.
        /// </summary>
        /// <param name="admTopWrapper">The ADM top wrapper.</param>
        /// <param name="mailParametersConverter">The mail parameters converter.</param>
        /// <param name="mailParametersCache">The mail parameters cache.</param>
        /// <param name="resourceProvider">The resource provider.</param>
        /// <param name="adsiConvert">The ADSI converter.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="service">Adaxes service object.</param>
        /// <param name="autoMappingUtils">The auto mapping utils.</param>
        /// <param name="admObjectProvider"> The ADM object provider.</param>
        public ExchangeMailboxOps(AdmTopWrapper admTopWrapper, IExchangeMailParametersConverter mailParametersConverter, IExchangeMailParametersCache mailParametersCache, IResourceProvider resourceProvider, IAdsiConvert adsiConvert, ILogger logger, IAdaxesService service, IExchangeAutoMappingUtils autoMappingUtils, IAdmObjectProvider admObjectProvider)
            : base(admTopWrapper, mailParametersConverter, mailParametersCache, resourceProvider, adsiConvert, logger, autoMappingUtils, admObjectProvider)
        {
            // The service is used later to name the host in the not-supported error, so it is
            // required up front.
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.service = service;
        }

        /// <summary>
        /// Creates the move mailbox request.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>New move mailbox request task.</returns>
        public Task<OperationResult> CreateMoveMailboxRequest(ExchangeCreateMoveMailboxRequestParameters parameters)
        {
            // Casting the wrapped object to the move-mailbox interface throws InvalidCastException
            // here if the object does not implement it.
            var executor = new CreateMoveMailboxRequestExecutor((IAdmMoveExchangeMailboxOps)AdmTopWrapper.GetWrappedObject());
            // This wraps the Begin/End pair in a task using the classic async pattern; parameters
            // is passed through as the Begin argument.
            var task = Task.Factory.FromAsync(executor.BeginCreateRequest, executor.EndCreateRequest, parameters, null);

            // The operation name is the label handed to ExecuteTaskSafe together with the task.
            return AdmTopWrapper.ExecuteTaskSafe(task, "ExchangeMailboxOps.CreateMoveMailboxRequest");
        }

        /// <summary>
        /// Gets the storage path.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <returns>Storage database path</returns>
        private static string GetStoragePath(MailboxDatabase storage)
        {
            // A null database yields a null path, so a missing database is passed on as null
            // rather than failing here.
            if (storage == null)
            {
                return null;
            }

            DirectoryObjectKey key;
            // The distinguished name takes precedence; the GUID is used only when the DN is null
            // or empty.
            if (!string.IsNullOrEmpty(storage.DN))
            {
                key = new DNDirectoryObjectKey(storage.DN);
            }
            else
            {
                key = new GuidDirectoryObjectKey(storage.ObjectGuid);
            }

            return key.ToAdsPath().ToString();
        }

        /// <summary>
        /// Gets a mailbox operations inteface instance
        /// </summary>
        /// <returns>A Mailbox operations interface instance.</returns>
        private IAdmExchangeMailboxOps2 GetExchangeMailboxOps2()
        {
            // This cast must succeed; only the later cast to the version 2 interface is turned
            // into NotSupportedException.
            var baseOperations = (IAdmExchangeMailboxOps)AdmTopWrapper.GetWrappedObject();
            try
            {
                // A failing cast or ping both land in the catch below, so any failure is reported
                // as a feature the service lacks.
                var result = (IAdmExchangeMailboxOps2)baseOperations;
                result.PingIAdmExchangeMailboxOps2();
                return result;
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and the message names the
                // service host.
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, service.DnsHostName), e);
            }
        }

        /// <summary>
        /// Move mailbox request executor
        /// </summary>
        private class CreateMoveMailboxRequestExecutor
        {
            /// <summary>
            /// Create move mailbox request action
            /// </summary>
            private Action<string, string, int, int> createMoveMailboxRequestDelegate;

            /// <summary>
            /// Initializes a new instance of the <see cref="CreateMoveMailboxRequestExecutor"/> class.
            /// </summary>
            /// <param name="moveMailboxOps">The move mailbox ops.</param>
            public CreateMoveMailboxRequestExecutor(IAdmMoveExchangeMailboxOps moveMailboxOps)
            {
                // Binding the interface method to a delegate lets BeginInvoke run it on a
                // thread-pool thread.
                createMoveMailboxRequestDelegate = new Action<string, string, int, int>(moveMailboxOps.CreateMoveMailboxRequest);
            }

            /// <summary>
            /// Begins the request creation.
            /// </summary>
            /// <param name="parameters">The parameters.</param>
            /// <param name="callback">The callback executed on request creation complete.</param>
            /// <param name="state">The state object.</param>
            /// <returns>Async task result.</returns>
            public IAsyncResult BeginCreateRequest(ExchangeCreateMoveMailboxRequestParameters parameters, AsyncCallback callback, object state)
            {
                // The primary database path is sent as the first argument and the archive database
                // path as the second; either may be null.
                var sourceDatabase = GetStoragePath(parameters.PrimaryDB);
                var targetDatabase = GetStoragePath(parameters.ArchiveDB);
                // Delegate BeginInvoke is supported only on .NET Framework, not on .NET Core.
                return createMoveMailboxRequestDelegate.BeginInvoke(sourceDatabase, targetDatabase, parameters.BadItemlimit, parameters.LargeItemlimit, callback, state);
            }

            /// <summary>
            /// Ends the request creation.
            /// </summary>
            /// <param name="asyncResult">The async result.</param>
            public void EndCreateRequest(IAsyncResult asyncResult)
            {
                // EndInvoke rethrows any exception raised by the call, which then faults the task.
                createMoveMailboxRequestDelegate.EndInvoke(asyncResult);
            }
        }
    }
}
