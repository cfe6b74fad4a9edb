/*
 * Shared base for user and contact objects that adds Exchange mail operations on top of the
 * container behaviour. Change operations such as mail-enable, mail-disable and setting mail
 * parameters are built as operation objects and run through ExecuteExchangeOperation, which turns
 * their log entries into execution events. Recipient facts (type, location, sync source, Exchange
 * version) come from a lazily fetched ExchangeRecipientInfo. That info is queried once through the
 * object's directory connector and discarded after these changes and whenever the property cache
 * is reset or purged. The other Exchange queries each obtain the connector and a fresh operation
 * context and pass this object's path.
 */
using System;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Serves as a base for the implementation of person object classes (User, Contact).
    /// </summary>
    /// <remarks>Use this class to add support for Exchange operations for a person object.</remarks>
    /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='ClassNote']"/>
    public abstract class AdmPerson : AdmContainer, IAdmExchangeMailParametersOps2, IAdmExchangeMailParametersOps, IAdmExchangeMailOps, IAdmExchangeMailOps2, IAdmExchangeRecipientVersion, IExchangeParametersLoader, IExchangeRecipient
    {
        /// <summary>
        /// Not readonly because ResetRecipientInfo swaps in a new Lazy; the old cached value is
        /// simply dropped.
        /// </summary>
        private Lazy<ExchangeRecipientInfo> recipientInfoCache;

        /// <summary>
        /// Initializes a new element of the <see cref="AdmPerson" /> class.
        /// </summary>
        protected AdmPerson()
        {
            // The connector is not contacted until RecipientInfo is first read, and the cached
            // value is always fetched with the fast-result option.
            this.recipientInfoCache = new Lazy<ExchangeRecipientInfo>(() => this.GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult));
        }

        /// <summary>
        /// Initializes a new element of the <see cref="AdmPerson" /> class.
        /// </summary>
        /// <param name="objectInfo">The object information.</param>
        /// <param name="entry">The entry.</param>
        protected AdmPerson(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
        {
            // Same lazy factory as the parameterless constructor, so both construction routes
            // cache recipient info the same way.
            this.recipientInfoCache = new Lazy<ExchangeRecipientInfo>(() => this.GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult));
        }

        #region IAdmExchangeMailParametersOps2 Members

        /// <summary>
        /// Gets the type of the mail-enabled recipient.
        /// </summary>
        public ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType
        {
            get
            {
                // The first read after construction or a reset triggers the connector call.
                return RecipientInfo.ToAdmRecipientType();
            }
        }

        /// <include file="doc/CommonDoc.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps2.Ping']/*"/>
        public void Ping()
        {
        }

        /// <summary>
        /// Exchange-enables the object by creating a corresponding user or contact Exchange 2000/2003 object.
        /// </summary>
        /// <param name="aliasArg">The unique alias.</param>
        /// <param name="mailAddressArg">The main SMTP e-mail address.</param>
        /// <param name="mailAddressTypeArg">The main e-mail address type to be used. Use "SMTP" before system is upgraded.</param>
        /// <param name="administrativeGroupPathArg">The administrative group path.</param>
        public void MailEnable(
            string aliasArg,
            string mailAddressArg,
            string mailAddressTypeArg,
            string administrativeGroupPathArg)
        {
            MailEnableOperation mailEnableOperation = new(this, administrativeGroupPathArg, aliasArg, mailAddressArg, mailAddressTypeArg);
            // Runs as a change operation, so its log entries are raised as execution events even
            // if it throws.
            this.ExecuteExchangeOperation(mailEnableOperation, true);
            // Reached only when the operation returns normally; on an exception the previously
            // cached recipient info remains.
            this.ResetRecipientInfo();
        }

        /// <summary>
        /// Removes the exchange attributes. Mail-disable the object.
        /// </summary>
        public void MailDisable()
        {
            MailDisableOperation mailDisableOperation = new(this);
            this.ExecuteExchangeOperation(mailDisableOperation, true);
            // The next recipient read then queries the connector again and reflects the new state.
            this.ResetRecipientInfo();
        }

        /// <summary>
        /// Removes the exchange attributes. Mail-disable the object.
        /// </summary>        
        [Obsolete("The operation is not supported anymore.")]
        public void RemoveExchangeAttributes()
        {
            // Goes through the helper instead of an operation object, so no execution events are
            // raised here.
            AdmExchangeHelper.RemoveExchangeAttributes(this);
            this.ResetRecipientInfo();
        }
        #endregion

        #region IAdmExchangeMailParametersOps Members

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps.PingIAdmExchangeMailParametersOps']/*" />
        public void PingIAdmExchangeMailParametersOps()
        {
        }

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps.GetMailParameters']/*" />
        public IAdmExchangeMailParameters GetMailParameters()
        {
            // The parameterless overload passes the cache flag, which the overload below maps to
            // Initial mode.
            return GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_USE_CACHE);
        }

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps.SetMailParameters']/*" />
        public void SetMailParameters(IAdmExchangeMailParameters parametersArg, ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            if (parametersArg is null)
            {
                throw new ArgumentNullException(nameof(parametersArg));
            }
            // The argument must be the concrete AdmExchangeMailParameters; any other
            // implementation makes this cast throw InvalidCastException before the flags are
            // checked.
            AdmExchangeMailParameters exchangeParameters = (AdmExchangeMailParameters)parametersArg;
            // Deletion is rejected before any operation is built, so nothing is executed or
            // logged.
            if ((flagsArg & ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_DELETE) != 0)
            {
                throw new NotSupportedException();
            }
            SetMailParametersOperation operation = new(this, exchangeParameters);
            this.ExecuteExchangeOperation(operation, true);
            // Published only after the operation returns normally; the organization is read from
            // the operation after it ran.
            EventBus.Instance.Publish(new MailParametersChangedEvent(this.ObjectInfo, operation.ExchangeOrganization, exchangeParameters));
        }

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps.GetMailParameters2']/*" />
        public IAdmExchangeMailParameters GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            // Flags 0 give All and USE_CACHE gives Initial; any other bits do not affect the mode.
            GetExchangeParameterMode mode = GetExchangeParameterMode.All;
            if ((flagsArg & ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_USE_CACHE) != 0)
            {
                mode = GetExchangeParameterMode.Initial;
            }
            return FetchParameters(mode);
        }
        #endregion

        #region IAdmExchangeMailParametersOps2 Members

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailParametersOps2.PingIAdmExchangeMailParametersOps2']/*" />
        public void PingIAdmExchangeMailParametersOps2()
        {
        }

        #endregion

        #region IAdmExchangeMailOps2 Members

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailOps2.RecipientLocation']/*"/>
        public ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation
        {
            get
            {
                return RecipientInfo.ToAdmRecipientLocation();
            }
        }

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailOps2.SyncSourceInfo']/*"/>        
        public ExchangeRecipientSyncSourceOptions SyncSourceInfo
        {
            get
            {
                return RecipientInfo.SyncSourceOptions;
            }
        }

        /// <include file="doc/AdmPerson.xdoc" path="/doc/member[@name='IAdmExchangeMailOps2.PingIAdmExchangeMailOps2']/*" />
        public void PingIAdmExchangeMailOps2()
        {
        }

        #endregion

        #region IAdmExchangeRecipientVersion Members

        /// <summary>
        /// Gets the version of Exchange with which the recipient was created.
        /// </summary>
        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get
            {
                // A null recipient info is reported as an unknown version instead of throwing.
                return this.RecipientInfo?.Version ?? ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN;
            }
        }

        /// <summary>
        /// Ensures that the object implements the <see cref="IAdmExchangeRecipientVersion" /> interface.
        /// </summary>
        public void PingIAdmExchangeRecipientVersion()
        {
        }
        #endregion              

        /// <summary>
        /// Fetch Exchange recipient parameters.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public AdmExchangeMailParameters FetchParameters(GetExchangeParameterMode mode)
        {
            // Runs as a non-change operation, so no execution events are raised for this read.
            GetMailParametersOperation getParametersOp = new(mode, this);
            this.ExecuteExchangeOperation(getParametersOp, false);
            AdmExchangeMailParameters parameters = getParametersOp.MailParameters;
            // Only a full fetch gets this object as its Loader; parameters fetched in Initial mode
            // are returned without one.
            if (mode == GetExchangeParameterMode.All)
            {
                parameters.Loader = this;
            }
            return parameters;
        }

        #region IExchangeRecipient Members

        string IExchangeRecipient.GetExchangeOnlineRecipientId()
        {           
            // Each of these members obtains the connector and a fresh context per call; nothing
            // from the connector is kept on the object.
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetExchangeOnlineRecipientId(this.ObjectInfo.Path, context);                                  
        }

        ExchangeRecipientInfo IExchangeRecipient.GetRecipientInfo(GetExchangeRecipientInfoOptions options)
        {
            return this.GetRecipientInfo(options);
        }

        void IExchangeRecipient.UpdateRecipientInfoCache()
        {
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            connector.ExchangeOperations.UpdateRecipientInfoCache(this.ObjectInfo.Path, context);                      
        }

        ExchangeMailboxDatabase IExchangeRecipient.GetMailboxDatabase()
        {
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetMailboxDatabase(this.ObjectInfo.Path, context);      
        }

        ExchangeMailboxDatabase IExchangeRecipient.GetArchiveMailboxDatabase()
        {
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetArchiveMailboxDatabase(this.ObjectInfo.Path, context);    
        }

        ExchangeOrganization IExchangeRecipient.GetOrganization(ExchangeLocation location)
        {
            return this.GetOrganization(location);
        }

        AdmSearchResult? IExchangeRecipient.FindLinkedMailbox(string[]? propertiesToLoad)
        {
            // Uses the CallConnectorMethod helper, which supplies the connector and context to the
            // lambda.
            return this.CallConnectorMethod<AdmSearchResult?>((connector, context) => connector.ExchangeOperations.FindLinkedMailbox(this.ObjectInfo.Path, propertiesToLoad, context));
        }

        void IExchangeRecipient.SendMessage(ExchangeRecipientMessage message)
        {
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            connector.ExchangeOperations.SendMessage(this.ObjectInfo.Path, message, context);      
        }
        #endregion

        #region ResetPropertyItem

        /// <include file="doc/CommonDoc.xdoc" path="/doc/member[@name='ResetPropertyItem']/*" />
        /// <remarks>This method resets the Exchange mail parameters cache.</remarks>
        public override void ResetPropertyItem(object varData)
        {
            // The recipient cache is reset before the base reset, so the next RecipientInfo read
            // queries the connector again whatever property was reset.
            this.ResetRecipientInfo();
            base.ResetPropertyItem(varData);
        }

        /// <include file="doc/CommonDoc.xdoc" path="/doc/member[@name='PurgePropertyList']/*" />
        /// <remarks>This method resets the cash for the value of <see cref="RecipientType"/> property.</remarks>
        public override void PurgePropertyList()
        {
            // Purging the property list also discards the cached recipient info before the base
            // purge runs.
            this.ResetRecipientInfo();
            base.PurgePropertyList();
        }
        #endregion

        /// <summary>
        /// The first read per Lazy instance makes the connector call; later reads reuse that value
        /// until ResetRecipientInfo replaces the Lazy.
        /// </summary>
        internal ExchangeRecipientInfo RecipientInfo
        {
            get
            {
                return this.recipientInfoCache.Value;
            }
        }

        /// <summary>
        /// isChangeOp defaults to true; callers pass false for read-only operations so they raise
        /// no events.
        /// </summary>
        internal void ExecuteExchangeOperation(ExchangeOperation exchangeOperation, bool isChangeOp = true)
        {
            try
            {
                exchangeOperation.Execute();
            }
            finally
            {
                // The finally block raises events for whatever log entries the operation recorded,
                // also when Execute threw; the exception still propagates afterwards.
                if (isChangeOp)
                {
                    foreach (AdmExecutionLogEntry logEntry in exchangeOperation.LogEntries)
                    {
                        OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                    }
                }
            }
        }

        internal ExchangeOrganization GetOrganization(ExchangeLocation location)
        {
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetRecipientOrganization(this.ObjectInfo.Path, location, context);
        }

        internal void ResetRecipientInfo()
        {
            // A new Lazy with the same factory; nothing is fetched until the next read of
            // RecipientInfo.
            this.recipientInfoCache = new Lazy<ExchangeRecipientInfo>(() => this.GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult));
        }

        private ExchangeRecipientInfo GetRecipientInfo(GetExchangeRecipientInfoOptions options)
        {
            // Queries the connector on every call with the given options; only reads through
            // RecipientInfo are cached, so the explicit IExchangeRecipient.GetRecipientInfo
            // bypasses the cache.
            var connector = this.GetDirectoryConnector();
            DirectoryConnectorOperationContext context = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetRecipientInfo(this.ObjectInfo.Path, options, context);                      
        }        
    }
}
