/*
 * Gives scripts a context object that binds to directory objects, builds searchers, writes log
 * entries, sends mail and SMS and reaches cloud services on behalf of the client who started the
 * script. Binding and searching wrap the stored client context in a service command sender
 * context, so scripted operations are sent under that client. Log messages and SMS errors become
 * execution log entries raised through the ExecutionEventOccur event. InitScriptSession must run
 * before AddCleanupAction: it points the localhost object factory at this context, and
 * CleanupScriptSession later runs the registered actions and disposes the handle returned by that
 * call. Subclasses supply the context variable name, post-execution tasks and optional init
 * scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Management.Automation;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    /// <summary>
    /// Provides context for execution scripts.
    /// </summary>
    public abstract class ExecuteScriptContextBase : IExecutionEventNotifier
    {
        /// <summary>
        /// Stays null when the constructor receives a null client context, so Initiator can return
        /// null.
        /// </summary>
        private readonly ExecuteScriptInitiatorInfo initiator;

        /// <summary>
        /// Not readonly because the ClientContext setter can replace it; bindings, searchers and
        /// the session's object factory read the value current at call time.
        /// </summary>
        private Daldalio.Adaxes.ClientContext clientContext;

        // ReSharper disable once InconsistentNaming
        private readonly NetworkCredential runAs;

        /// <summary>
        /// Null outside a script session: InitScriptSession sets it and CleanupScriptSession swaps
        /// it back to null, so its nullness tells whether a session is open.
        /// </summary>
        private ScriptSessionCleanup sessionCleanup;

        /// <summary>
        /// Filled on the first read of CloudServices and reused afterwards.
        /// </summary>
        private ExecuteScriptCloudServicesBase cloudServices;

        internal abstract void PerformPostExecutionTasks();

        /// <summary>
        /// Backs ContextVariableName; each subclass decides the name.
        /// </summary>
        internal abstract string GetContextVariableName();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecuteScriptContextBase" /> class.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        /// <param name="runAs">Run-as account</param>
        protected ExecuteScriptContextBase(ClientContext clientContext, NetworkCredential runAs)
        {
            this.clientContext = clientContext;
            this.runAs = runAs;

            // A null context is tolerated here because ExecuteScriptInitiatorInfo throws on null;
            // the initiator is then simply absent.
            if (clientContext != null)
            {
                this.initiator = new ExecuteScriptInitiatorInfo(clientContext);
            }
        }

        protected virtual void OnExecutionEventOccur(ExecutionEventOccurEventArgs args)
        {
            // Raising the event with no subscribers would throw a NullReferenceException, so it is
            // skipped.
            if (ExecutionEventOccur != null)
            {
                ExecutionEventOccur.Invoke(this, args);
            }
        }

        /// <summary>
        /// Overridable factory for the services that CloudServices caches; it runs at most once per
        /// instance through that property.
        /// </summary>
        protected virtual ExecuteScriptCloudServicesBase CreateCloudServices()
        {
            return new ExecuteScriptCloudServicesBase(this, AzureADAuthClient.Instance, M365TenantManager.Instance);
        }

        internal void AddExecutionLogEntry(IAdmExecutionLogEntry logEntry)
        {
            var eventArgs = new ExecutionEventOccurEventArgs(logEntry);
            OnExecutionEventOccur(eventArgs);
        }

        internal virtual void AddInitScripts(System.Management.Automation.PowerShell ps) { }

        /// <summary>
        /// Throws unless InitScriptSession has run and CleanupScriptSession has not yet cleared the
        /// session; actions run later in the order they were added.
        /// </summary>
        internal void AddCleanupAction(Action action)
        {
            if (sessionCleanup == null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
            }

            sessionCleanup.AddCleanupAction(action);
        }

        // NOTE: This class is instance-specific, because AdmService.SetObjectFactoryForLocalhost of one
        // instance will reset object factory of any other instance, which makes code confusing.
        private class ScriptSessionCleanup
        {
            private readonly IDisposable resetObjectFactory;

            private readonly List<Action> cleanupActions = new List<Action>();

            public ScriptSessionCleanup(IDisposable resetObjectFactory)
            {
                this.resetObjectFactory = resetObjectFactory;
            }

            internal void AddCleanupAction(Action action)
            {
                cleanupActions.Add(action);
            }

            /// <summary>
            /// Runs each action in insertion order and swallows its exceptions, so one failing
            /// action neither stops the later ones nor prevents the factory handle from being
            /// disposed last.
            /// </summary>
            public void Cleanup()
            {
                foreach (var action in cleanupActions)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception)
                    {
                    }
                }

                resetObjectFactory.Dispose();
            }
        }

        #region Properties

        /// <summary>
        /// Occurs when some event relating to script execution occurs.
        /// </summary>
        // ReSharper disable once EventNeverSubscribedTo.Global
        public event EventHandler<ExecutionEventOccurEventArgs> ExecutionEventOccur;

        /// <summary>
        /// Gets information about the user who started current script execution.
        /// </summary>
        public ExecuteScriptInitiatorInfo Initiator
        {
            get { return this.initiator; }
        }

        /// <summary>
        /// Gets run-as account.
        /// </summary>
        public NetworkCredential RunAs
        {
            get { return this.runAs; }
        }

        public ExecuteScriptCloudServicesBase CloudServices
        {
            // Creates the services on the first read and returns the same instance on later reads.
            get { return cloudServices ?? (cloudServices = CreateCloudServices()); }
        }

        /// <summary>
        /// Gets the name of the context variable.
        /// </summary>
        internal string ContextVariableName
        {
            get { return GetContextVariableName(); }
        }

        /// <summary>
        /// Gets or sets the client context.
        /// </summary>
        /// <value>The client context.</value>
        protected internal Daldalio.Adaxes.ClientContext ClientContext
        {
            get
            {
                return this.clientContext;
            }
            set
            {
                // A new context affects later bindings, searches and objects made by the session
                // factory, but not Initiator, which was captured in the constructor.
                this.clientContext = value;
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Binds to the object.
        /// </summary>
        /// <param name="adsPath">The ADsPath of the object to return.</param>
        /// <returns>AdmObject</returns>
        // ReSharper disable once InconsistentNaming
        public IAdmTop BindToObject(string adsPath)
        {
            // Non-pipelined form of BindToObjectEx.
            return BindToObjectEx(adsPath, false);
        }

        public IAdmTop BindToObjectByDN(string dn)
        {
            return BindToObjectByDNEx(dn, false);
        }

        // ReSharper disable once InconsistentNaming
        public IAdmTop BindToObjectEx(string adsPath, bool pipelined)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(adsPath, "adsPath");
            // This local shadows the field; it wraps the current context so the bind is sent on
            // behalf of the script's client.
            var clientContext = new CommandPipeline.ServiceCommandSenderClientContext(this.ClientContext);
            return AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined, null);
        }

        public IAdmTop BindToObjectByDNEx(string dn, bool pipelined)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(dn, "dn");

            // Wraps the DN in an ADsPath with the Adaxes: provider and reuses BindToObjectEx, so
            // validation and binding stay in one place.
            var adsPath = new AdsPath("Adaxes:", null, dn);
            var adsPathStr = adsPath.ToString();
            return BindToObjectEx(adsPathStr, pipelined);
        }

        public IAdmTop BindToObjectBySearchResult(IAdmSearchResult searchResult)
        {
            return BindToObjectBySearchResultEx(searchResult, false);
        }

        public IAdmTop BindToObjectBySearchResultEx(IAdmSearchResult searchResult, bool pipelined)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }

            // Converts the interface to the concrete AdmSearchResult and binds with a wrapped
            // client context, as BindToObjectEx does.
            return AdmObjectBinder.BindToObject(AdmSearchResult.ToAdmSearchResult(searchResult),
                                                new CommandPipeline.ServiceCommandSenderClientContext(this.clientContext),
                                                pipelined);
        }

        /// <summary>
        /// Gets all values of the specified (multivalued) attribute.
        /// </summary>
        /// <param name="obj">An object that attribute's values are fetched from.</param>
        /// <param name="propertyName">Name of the attribute.</param>
        /// <returns>Array of attribute values.</returns>
        // ReSharper disable once InconsistentNaming
        public object[] FetchAllPropertyValues(IAdmTop obj, string propertyName)
        {
            ExceptionHelper.ThrowIfNull(obj, "obj");
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            // The cast means an IAdmTop that does not also implement IAdmObject fails with
            // InvalidCastException.
            return AdsiHelper.GetRangeValue<object>((IAdmObject)obj, propertyName);
        }

        /// <summary>
        /// Gets display name from ADsPath.
        /// </summary>
        public string GetDisplayNameFromAdsPath(// ReSharper disable once InconsistentNaming
                                                string adsPath,
                                                bool includePath = true)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(adsPath, "adsPath");

            // For example includePath true gives IncludeParentPath, so the parent path is part of
            // the returned name; false gives None.
            var flags = includePath
                            ? ObjectNameFormattingOptions.IncludeParentPath
                            : ObjectNameFormattingOptions.None;

            return ObjectNameHelper.GetObjectName(new AdsPath(adsPath), flags);
        }

        public DirectorySearcher CreateGuidBasedSearcher(IList objectGuids)
        {
            // Copies the GUIDs into a List<object> so any non-generic IList is accepted; the
            // searcher built below spans everywhere reachable from the client context and takes
            // its results from this GUID-based source.
            var resultSourceFactory = new ObjectGuidSearchResultSourceFactory(objectGuids.Cast<object>().ToList(), false);

            var searcher = DirectorySearcherBuilder.Everywhere(this.ClientContext, false)
                                                   .SearchResultSourceFactory(resultSourceFactory)
                                                   .Build();
            return searcher;
        }

        [Obsolete("Use methods of CloudServices property instead of this method.")]
        public object GetOffice365Credential(IAdmTop obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Three outcomes follow: null when the object has no associated tenant, an exception
            // when the tenant has no credential, and null when the credential is not a username
            // and password pair.
            var tenant = M365TenantManager.Instance.GetAssociatedTenant((IAdmObject)obj);
            if (tenant == null)
            {
                return null;
            }
            if (tenant.Credential == null)
            {
                var msg = string.Format(CultureInfo.CurrentCulture,
                                        Microsoft365Strings.ErrorNoCredentialForTenantTemplate, tenant.Name);

                throw new Adaxes.Adsi.Exceptions.DirectoryComException(msg);
            }

            var umcredential = tenant.Credential as M365UsernamePwdTenantCredential;
            if (umcredential == null)
            {
                return null;
            }

            // The password is converted to a SecureString because PSCredential requires one.
            return new PSCredential(umcredential.Username, AdsiConvert.ConvertToSecureString(umcredential.GetPassword()));
        }

        public string GetWellKnownContainerPath(string containerAlias)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(containerAlias, "containerAlias");

            // Resolves the alias through BackendInfo and returns the container's ADsPath as a
            // string.
            var adsPath = BackendInfo.GetContainerPath(containerAlias).ToString();

            return adsPath;
        }

        /// <summary>
        /// Gets a domain of the specified object.
        /// </summary>
        public string GetObjectDomain(string dn)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(dn, "dn");

            // The string is parsed into a DN before the domain is looked up.
            return AdsiHelper.GetObjectDomain(new Ldap.DN(dn));
        }

        public string GetDomainController(string domain)
        {
            var connector = DirectoryConnectorProvider.Instance.GetConnector(domain);

            return connector.GetGetPreferredDomainController(domain, true);
        }

        public void LogMessage(string message, ExecuteScriptLogMessageType messageType)
        {
            int number;
            MessageType mType;
            // Maps the script-facing level to a log number and message type: Information gives 0,
            // Warning gives 1, Error gives a negative code; any other enum value throws.
            switch (messageType)
            {
                case ExecuteScriptLogMessageType.Information:
                    number = 0;
                    mType = MessageType.Information;
                    break;
                case ExecuteScriptLogMessageType.Warning:
                    number = 1;
                    mType = MessageType.Warning;
                    break;
                case ExecuteScriptLogMessageType.Error:
                    // The hex literal exceeds int.MaxValue, so unchecked reinterprets its bits as
                    // a negative int instead of failing compilation.
                    number = unchecked((int)0x80004005);
                    mType = MessageType.Error;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("messageType");
            }

            var logEntry = new AdmExecutionLogEntry(
                number, mType, message, null);

            this.AddExecutionLogEntry(logEntry);
        }

        public void LogException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Approval-required exceptions get their own error code so they can be told apart from
            // generic errors, which go through LogMessage with the Error level.
            if (PowerShellHelper.IsApprovalRequiredException(exception))
            {
                var error = new AdmExecutionLogEntry(unchecked((int)0x8000400A),
                                                     MessageType.Error, exception.Message, null);
                this.AddExecutionLogEntry(error);
            }
            else
            {
                this.LogMessage(
                    exception.Message, ExecuteScriptLogMessageType.Error);
            }
        }

        public void SendMail(string toAddress, string subject, string textBody, string htmlBody)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(toAddress, "toAddress");

            // A new mailer is created for each message.
            var mailer = MailerFactory.Instance.Create();
            mailer.Send(toAddress, subject, textBody, htmlBody, null);
        }

        public void SendSms(string mobileNumber, string smsText, IAdmTop objectToResolveValueReferences)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(mobileNumber, "mobileNumber");
            ExceptionHelper.ThrowIfNullOrEmpty(smsText, "smsText");

            var sms = new SmsSender();
            string[] errors;

            // Errors reported through the out array do not throw; the loop below turns each into a
            // Warning entry numbered 1, the same number LogMessage uses for warnings.
            sms.Send(mobileNumber, smsText, (IAdmObject)objectToResolveValueReferences, out errors);
            if (errors != null && errors.Length > 0)
            {
                foreach (var errorText in errors)
                {
                    var error = new AdmExecutionLogEntry(1, MessageType.Warning, errorText, null);
                    // Equivalent to AddExecutionLogEntry, which wraps the entry in the same event
                    // arguments.
                    OnExecutionEventOccur(new ExecutionEventOccurEventArgs(error));
                }
            }
        }

        public bool IsApprovalRequiredException(Exception exception)
        {
            return PowerShellHelper.IsApprovalRequiredException(exception);
        }

        public void InitScriptSession()
        {
            // A second call before CleanupScriptSession throws, so one session's cleanup is never
            // overwritten and lost.
            if (sessionCleanup != null)
            {
                throw new InvalidOperationException();
            }

            // The lambda builds a logon session for each authOps and reads ClientContext when it
            // runs, not when the factory is set, so a context replaced mid-session is used by
            // objects created afterwards.
            var resetObjectFactory = AdmService.SetObjectFactoryForLocalhost(new AdmObjectFactory(authOps =>
                                                                                                  new ServiceSenderClientContextLogonSession(authOps,
                                                                                                      new CommandPipeline.ServiceCommandSenderClientContext(
                                                                                                          this.ClientContext))));
            this.sessionCleanup = new ScriptSessionCleanup(resetObjectFactory);
        }

        public void CleanupScriptSession()
        {
            // Interlocked.Exchange takes and clears the field in one step, so repeated or
            // concurrent calls run Cleanup at most once; with no open session this does nothing.
            var cleanup = Interlocked.Exchange(ref sessionCleanup, null);
            cleanup?.Cleanup();
        }
        #endregion
    }
}
