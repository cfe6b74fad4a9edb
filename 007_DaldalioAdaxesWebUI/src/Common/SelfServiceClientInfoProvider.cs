/*
 * Answers a query-string user name with one plain-text line saying whether that user still has to
 * enroll for password self-service, after a fixed delay. BeginProcessRequest returns a pending
 * async result and starts a one-shot timer. When the timer fires, DelayTimerCallback builds the
 * response on the timer's thread and completes the async result. EndProcessRequest then ends the
 * result and disposes the timer. CalculateNeedPssEnrollFieldValue asks the nearest service for a
 * reset manager for the user and reads enrollment from whether that succeeds or fails with a
 * not-enrolled reason.
 */
using System;
using System.Web;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Text;

using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Apm;

using AdmService = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;
using AdmService4 = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService4;
using AdmSelfPasswordResetManagerFactory = Daldalio.Adaxes.Adsi.PasswordSelfService.IAdmSelfPasswordResetManagerFactory;
using AdmSelfPasswordResetManagerFactory3 = Daldalio.Adaxes.Adsi.PasswordSelfService.IAdmSelfPasswordResetManagerFactory3;

namespace Daldalio.Adaxes.Web.UI.Common
{
    #region SelfServiceClientInfoProvider class

    /// <summary>
    /// Self service info provider for clients that can't use postbacks (e.g. Windows Gadget).
    /// </summary>
    public class SelfServiceClientInfoProvider : IHttpAsyncHandler
    {
        #region private constants
        
        /// <summary>
        /// Milliseconds the timer waits before the response is written; every request waits this
        /// long, even when the answer comes back quickly.
        /// </summary>
        private const int ResponseDelayMSec = 2500;

        /// <summary>
        /// Key written when the enrollment check succeeds, e.g. "NeedPssEnroll=True" or
        /// "NeedPssEnroll=False", because a bool is formatted as True or False.
        /// </summary>
        private const string NeedPssEnrollField = "NeedPssEnroll";
        /// <summary>
        /// Key written instead of the enrollment key when the check throws; the value is the
        /// exception message.
        /// </summary>
        private const string GetPssDataErrorField = "GetPssDataError";

        #endregion

        #region IHttpAsyncHandler implementation
    
        /// <summary>
        /// False makes ASP.NET create a new handler for each request, so the single delayTimer
        /// field belongs to one request only.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Only the asynchronous Begin/End path handles requests; a synchronous call is rejected.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Kept so the one-shot timer stays referenced until EndProcessRequest disposes it.
        /// </summary>
        private Timer delayTimer;
        
        /// <summary>
        /// Returns at once without writing anything; the response is produced later by
        /// DelayTimerCallback, which receives the context and async result through
        /// ProcessRequestState.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        { 
            if (context == null)
                throw new ArgumentNullException("context");

            // ASP.NET is told the request is finished only when this result is set as completed in
            // DelayTimerCallback.
            AsyncResultNoResult asyncResult = new AsyncResultNoResult(cb, extraData);

            // do the work in a separate thread, so we can postpone the response
            ProcessRequestState workState = new ProcessRequestState(context, 
                                                                    asyncResult);

            // block the timeout timer from calling our callback no sooner than after the delay
            delayTimer = new Timer(DelayTimerCallback, workState, ResponseDelayMSec, 0);
            
            // Still incomplete here; completion comes from the timer thread after the delay.
            return asyncResult; 
        }

        /// <summary>
        /// Ends the async result, then disposes the timer in finally so this happens even if
        /// EndInvoke throws.
        /// </summary>
        public void EndProcessRequest(IAsyncResult result)
        {
            try
            {
                ((AsyncResultNoResult)result).EndInvoke();
            }
            finally
            {
                // Disposal happens only after the request has completed, so the timer callback has
                // already run by then.
                delayTimer.Dispose();
                delayTimer = null;
            }
        }
        
        #endregion

        // called when the delay timer wakes
        private static void DelayTimerCallback(object state)
        {
            // Unpacks the context and async result that BeginProcessRequest passed as the timer
            // state.
            ProcessRequestState requestState = (ProcessRequestState)state;

            try
            {
                // UTF-8 headers and the UTF-8 writer below keep non-ASCII user names and error
                // messages intact.
                requestState.HttpContext.Response.HeaderEncoding = Encoding.UTF8;
                requestState.HttpContext.Response.ContentType = "text/plain";

                // Disposing this writer at the end of the using block flushes the line into the
                // response stream.
                StreamWriter sw = new StreamWriter(requestState.HttpContext.Response.OutputStream, Encoding.UTF8);
                // A missing parameter gives null, which the calculation turns into false, so the
                // output is "NeedPssEnroll=False".
                string userName = requestState.HttpContext.Request.QueryString["userName"];
                using (sw)
                {
                    try
                    {
                        // Any exception from the check, including the rethrown logged one, becomes
                        // an error line rather than a failed request.
                        bool needPssEnroll = CalculateNeedPssEnrollFieldValue(requestState.HttpContext, userName);
                        sw.WriteLine("{0}={1}", NeedPssEnrollField, needPssEnroll);
                    }
                    catch (Exception errEx)
                    {
                        // For example, a service outage produces "GetPssDataError=" followed by
                        // the exception's message.
                        sw.WriteLine("{0}={1}", GetPssDataErrorField, errEx.Message);
                    }
                }
                
                // The request completes normally after the line has been written, even when that
                // line reports an error.
                requestState.AsyncResult.SetAsCompleted(null, false);
            }
            catch (Exception ex)
            {
                // Failures outside the inner catch, such as setting headers or opening the writer,
                // are handed to the async result instead of the response body.
                requestState.AsyncResult.SetAsCompleted(ex, false);
            }
        }

        /// <summary>
        /// Returns true only when the service reports that the user is not enrolled; a successful
        /// reset-manager creation means enrolled (false). Failures locating or reaching the
        /// service, or a service without the factory3 interface, are logged and rethrown.
        /// </summary>
        private static bool CalculateNeedPssEnrollFieldValue(HttpContext httpContext, string userName)
        {
            // With no user name there is nothing to check, so no service call is made.
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            try
            {
                //looking for Self Service Object
                var service = (AdmService4)AdaxesServiceFactory.Instance.GetNearestService(HttpContextImpl.GetCurrent(httpContext));
                ((AdmService)service).EnsureAvailable();

                // see if need to enroll the user for PSS
                AdmSelfPasswordResetManagerFactory pssManagerFactory = null;
                // The ReleaseManager call and the version check require the factory3 interface of
                // the same object.
                AdmSelfPasswordResetManagerFactory3 pssManagerFactory3 = null;

                pssManagerFactory = service.GetSelfPasswordResetManagerFactory();
                try
                {
                    // A failed cast or ping means the service lacks this interface, and that is
                    // reported as an unsupported feature.
                    pssManagerFactory3 = (AdmSelfPasswordResetManagerFactory3)pssManagerFactory;
                    pssManagerFactory3.PingIAdmSelfPasswordResetManagerFactory3();
                }
                catch (Exception)
                {
                    // This exception passes to the outer catch, which logs it and rethrows it to
                    // the caller's error line.
                    throw Daldalio.Adaxes.Web.ManageDirectory.FeatureNotSupportedException.Create(service);
                }

                string userRef;
                try
                {
                    // Creating a manager only succeeds for an enrolled user; the manager is
                    // released right away because only the success or failure matters.
                    pssManagerFactory.CreateManager(userName, null, out userRef);
                    pssManagerFactory3.ReleaseManager(userRef);

                    // user enrolled
                    return false;
                }
                catch (Daldalio.Adaxes.Adsi.PasswordSelfService.SelfPasswordResetException pssExc)
                {
                    // Only the UserIsNotEnrolled reason means enrollment is needed; any other reset
                    // failure is reported as false.
                    if (pssExc.Reason == Daldalio.Adaxes.Adsi.PasswordSelfService.SelfPasswordResetExceptionReason.UserIsNotEnrolled)
                    {
                        // Only this case produces "NeedPssEnroll=True".
                        return true;
                    }
                    // Any other reset failure reason counts as not needing enrollment.
                    return false;
                }
                catch (Exception)
                {
                    // return silently, and display error message from user interface window
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Write to log file
                string message = string.Format(CultureInfo.CurrentCulture, global::Resources.CommonStrings.ErrorGetSelfServiceInfoTemplate, userName);

                // Logs the formatted message, built with the user name, and the exception before
                // rethrowing.
                Logger.Log(MessageType.Error, message, ex);

                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        #region ProcessRequestState class

        /// <summary>
        /// Bundles the request context and its async result so that both travel as the single timer
        /// state object.
        /// </summary>
        private class ProcessRequestState
        {
            private HttpContext httpContext;
            private AsyncResultNoResult asyncResult;
            
            public ProcessRequestState(HttpContext httpContext, AsyncResultNoResult asyncResult)
            {
                this.httpContext = httpContext;
                this.asyncResult = asyncResult;
            }

            public HttpContext HttpContext
            {
                get { return this.httpContext; }
            }

            public AsyncResultNoResult AsyncResult
            {
                get { return this.asyncResult; }
            }            
        }
        #endregion
    }
    #endregion
}
