/*
 * Implements the directory group object: membership reads and edits, rule-based membership
 * settings, Exchange mail operations and group member queries. Most calls hand off to
 * AdmGroupHelper or to the directory connector's group and Exchange operations, each with a new
 * connector operation context. Creation and modification check that rule-based settings are
 * complete before the base write, then register the group owner and update schedule afterwards. A
 * static set of custom property handlers intercepts reads and writes of computed and redirected
 * attributes. Each handler passes data from its Prepare phase to its Read or Write phase through
 * the state it saves in the read or write context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.RuleBasedGroups;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Properties;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop.Adsi.Search;

using SearchResult = Daldalio.Adaxes.Adsi.Search.AdmSearchResult;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents the "group" directory object.
    /// </summary>
    [DirectoryObjectType("group", Extending = "adm-ExtendingGroup")]
    public class AdmGroup : AdmContainer,
        IAdmGroup2,
        IAdmExchangeMailParametersOps2,
        IAdmExchangeMailOps2,
        IAdmExchangeRecipientVersion,
        IExchangeParametersLoader,
        IDirectoryGroupMemberQueries,
        IExchangeRecipient
    {
        #region Lifecycle
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmGroup"/> class.
        /// </summary>
        public AdmGroup()
        {
        }

        /// <summary>
        /// Constructor for deferred properties loading.
        /// </summary>
        public AdmGroup(AdmObjectInfo objectInfo, SearchResult entry)
            : base(objectInfo, entry)
        {
        }
        #endregion

        /// <summary>
        /// Retrieves or sets the description.
        /// </summary>
        public string Description
        {
            // Reads through Get and casts the stored value to string; the setter only stages the
            // value with Put and does not commit it.
            get { return (string)Get("description"); }
            set { Put("description", value); }
        }

        /// <summary>
        /// [In real AD environment] Retrieves a collection representing the members of the group.
        /// </summary>
        /// <returns>The collection containing all the members of this group.</returns>
        public IADsMembers Members()
        {
            // Wraps the "member" attribute of this object in an AdsMembers collection; no
            // directory query runs here.
            return new AdsMembers(this, "member");
        }

        /// <summary>
        /// [In adam environment] Checks whether the specified user is a member of this group.
        /// </summary>
        /// <param name="member">User to check.</param>
        /// <returns>"true" if the user is a member of this group, otherwise "false".</returns>
        public bool IsMember(string member)
        {
            // Membership checks and edits go through AdmGroupHelper, which takes this group as the
            // object to act on.
            return AdmGroupHelper.IsMember(this, member);
        }

        /// <summary>
        /// [In adam environment] Adds the specified user to members of the group.
        /// </summary>
        public void Add(string newObject)
        {
            AdmGroupHelper.AddMember((IAdmGroup)this, newObject);
        }

        /// <summary>
        /// [In adam environment] Removes the specified user from the group members.
        /// </summary>
        public void Remove(string objectToRemove)
        {
            AdmGroupHelper.RemoveMember(this, objectToRemove);
        }

        /// <summary>
        /// [In adam environment] Returns all direct members of the group.
        /// </summary>
        public object DirectMembers
        {
            // Served by the MembersGuidPropertyHandler registered for "adm-DirectMembersGuid",
            // which yields binary member GUIDs or nothing when the group has no members.
            get { return this.GetEx("adm-DirectMembersGuid"); }
        }

        /// <summary>
        /// [In adam environment] Returns all members of the group.
        /// </summary>
        public object AllMembers
        {
            // Same as DirectMembers, but the handler for "adm-MembersGuid" passes directOnly as
            // false.
            get { return this.GetEx("adm-MembersGuid"); }
        }

        /// <summary>
        /// Gets or sets the membership management type of the group.
        /// </summary>
        /// <remarks><see cref="Interop.Adsi.PersistentObjects.ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_FIXED"/> is used by default.</remarks>
        public ADM_GROUPMEMBERSHIPTYPE_ENUM MembershipType
        {
            // Membership type, rules and schedule are all read and written through AdmGroupHelper;
            // the write path below checks that rules and schedule exist when the type becomes
            // rule-based.
            get { return AdmGroupHelper.GetMembershipType((IAdmObject)this); }
            set { AdmGroupHelper.SetMembershipType(this, value); }
        }

        /// <inheritdoc />
        public IAdmBusinessUnitMembershipRules MembershipRules
        {
            // Getting or setting the rules goes through AdmGroupHelper; the write-time check below
            // rejects a rule-based group whose rules deserialize to an empty collection.
            get { return AdmGroupHelper.GetMembershipRules(this); }
            set { AdmGroupHelper.SetMembershipRules(this, value); }
        }

        /// <inheritdoc />
        public IAdmRecurrencePattern MembershipUpdateSchedule
        {
            // Backed by the "adm-GroupMembershipUpdateScheduleXml" attribute, which the schedule
            // property handlers below deserialize.
            get { return AdmGroupHelper.GetMembershipUpdateSchedule(this); }
            set { AdmGroupHelper.SetMembershipUpdateSchedule(this, value); }
        }

        /// <inheritdoc />
        public DateTime MembershipLastUpdateDateUtc
        {
            get { return AdmGroupHelper.GetMembershipLastUpdateDateUtc(this); }
        }

        /// <inheritdoc />
        public TimeSpan MembershipLastUpdateDuration
        {
            get { return AdmGroupHelper.GetMembershipLastUpdateDuration(this); }
        }

        /// <inheritdoc />
        public IAdmUpdateGroupMembersStatus UpdateStatus
        {
            get
            {
                // Builds the status through AdmGroupHelper each time the property is read.
                return AdmGroupHelper.GetUpdateMembershipStatus(this);
            }
        }

        /// <inheritdoc />
        public bool IsGroupMembershipUpdating()
        {
            // Answered by AdmGroupHelper each call; the result is not cached on this object.
            return AdmGroupHelper.IsGroupMembershipUpdating(this);
        }

        /// <inheritdoc />
        public void UpdateMembershipNow()
        {
            // Hands the manual update to AdmGroupHelper; writing true to
            // "adm-GroupMembershipUpdateNow" reaches the same kind of update through
            // AdmGroupMembershipUpdateNowPropertyHandler.
            AdmGroupHelper.UpdateMembershipNow(this);
        }

        #region IAdmGroup2 implementation

        /// <see cref="IAdmGroup2.Ping()"/>
        public void PingIAdmGroup2()
        {
            // Intentionally blank.
        }

        /// <inheritdoc />
        public ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType
        {
            get
            {
                // FastResult is the option passed by every recipient-info property in this class;
                // the info comes from the connector's Exchange operations for this object's path.
                var info = GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);

                return info.ToAdmRecipientType();
            }
        }
        #endregion

        #region IAdmExchangeMailOps implementation

        /// <summary>
        /// Blank body, like the other Ping methods here; calling it has no effect.
        /// </summary>
        public void Ping()
        {
            // Intentionally blank.
        }

        /// <see cref="IAdmExchangeMailOps.MailEnable"/>
        public void MailEnable(string aliasArg, string mailAddressArg, string mailAddressTypeArg, string administrativeGroupPathArg)
        {
            // The operation gets the arguments in a different order than this method's signature:
            // the administrative group path comes before the alias.
            var operation = new MailEnableOperation((IAdmObject)this, administrativeGroupPathArg, aliasArg, mailAddressArg, mailAddressTypeArg);
            // Passing true sends the operation's log entries to the execution log, even when the
            // operation throws.
            ExecuteExchangeOperation(operation, true);
        }

        /// <see cref="IAdmExchangeMailOps.MailDisable"/>
        public void MailDisable()
        {
            // Runs the disable through the same path as MailEnable, so its warnings also reach the
            // execution log.
            var operation = new MailDisableOperation(this);
            ExecuteExchangeOperation(operation, true);
        }

        /// <see cref="IAdmExchangeMailOps.RemoveExchangeAttributes()"/>
        [Obsolete("The operation is not supported anymore.")]
        public void RemoveExchangeAttributes()
        {
            // Calls AdmExchangeHelper directly, not through an ExchangeOperation, so nothing is
            // added to the execution log here.
            AdmExchangeHelper.RemoveExchangeAttributes(this);
        }
        #endregion

        #region IAdmExchangeMailParametersOps2 implementation

        /// <see cref="IAdmExchangeMailParametersOps.Ping()"/>
        public void PingIAdmExchangeMailParametersOps()
        {
            // Intentionally blank.
        }

        /// <see cref="IAdmExchangeMailParametersOps.GetMailParameters()"/>
        public IAdmExchangeMailParameters GetMailParameters()
        {
            // With no flags given, only local parameters are returned, which maps to
            // GetExchangeParameterMode.Initial below.
            return this.GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_RETURN_ONLY_LOCAL_PARAMS);
        }

        /// <see cref="IAdmExchangeMailParametersOps.SetMailParameters(IAdmExchangeMailParameters,ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM)"/>
        public void SetMailParameters(IAdmExchangeMailParameters parametersArg, ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            // Checked before the cast below so a null argument fails with ArgumentNullException,
            // not a NullReferenceException.
            if (parametersArg == null)
            {
                throw new ArgumentNullException("parametersArg");
            }

            // Only AdmExchangeMailParameters instances are accepted; any other implementation of
            // the interface makes this cast throw InvalidCastException.
            var parametersInternal = (AdmExchangeMailParameters)parametersArg;

            // Do not accept the flag. The group in the Exchange recipient, its target does not make sense.
            if ((flagsArg & ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_UPDATE_TARGET) != 0)
            {
                // Thrown before any operation is built, so a call with this flag changes nothing
                // in the directory.
                throw new NotSupportedException();
            }

            // The operation is kept in a variable because its ExchangeOrganization is read after
            // it runs.
            var operation = new SetMailParametersOperation(this, parametersInternal);

            // If the operation throws, the exception leaves this method and the event below is not
            // published.
            ExecuteExchangeOperation(operation, true);

            // Publishes the change only after a successful write, carrying the organization the
            // operation resolved and the parameters that were applied.
            EventBus.Instance.Publish(new MailParametersChangedEvent(ObjectInfo, operation.ExchangeOrganization, parametersInternal));
        }

        /// <see cref="IAdmExchangeMailParametersOps.GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM)"/>
        public IAdmExchangeMailParameters GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            // Example: flags of 0 leave mode at All; flags that include RETURN_ONLY_LOCAL_PARAMS
            // switch it to Initial.
            var mode = GetExchangeParameterMode.All;

            if ((flagsArg & ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_RETURN_ONLY_LOCAL_PARAMS) != 0)
            {
                mode = GetExchangeParameterMode.Initial;
            }

            // Any other flag bits are ignored; only the local-params bit changes the mode.
            return FetchParameters(mode);
        }

        /// <see cref="IAdmExchangeMailParametersOps2.Ping()"/>
        public void PingIAdmExchangeMailParametersOps2()
        {
            // Intentionally blank.
        }
        #endregion

        #region IAdmExchangeMailOps2 implementation

        /// <see cref="IAdmExchangeMailOps2.Ping()"/>
        public void PingIAdmExchangeMailOps2()
        {
            // Intentionally blank.
        }
        #endregion

        #region Exchange recipient properties

        /// <summary>
        /// Resolved through the same FastResult recipient-info lookup as RecipientType.
        /// </summary>
        public ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation
        {
            get
            {
                var info = GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);

                return info.ToAdmRecipientLocation();
            }
        }

        /// <summary>
        /// Returns the sync source options carried in the recipient info from the connector.
        /// </summary>
        public ExchangeRecipientSyncSourceOptions SyncSourceInfo
        {
            get
            {
                var info = GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);

                return info.SyncSourceOptions;
            }
        }
        #endregion

        #region IAdmExchangeRecipientVersion implementation

        /// <see cref="IAdmExchangeRecipientVersion.ExchangeVersion"/>
        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get
            {
                var info = GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);

                // A null info maps to ADM_EXCHANGE_UNKNOWN, so callers get a value and no
                // exception when no recipient info exists.
                if (info == null)
                {
                    return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN;
                }

                return info.Version;
            }
        }

        /// <see cref="IAdmExchangeRecipientVersion.Ping()"/>
        public void PingIAdmExchangeRecipientVersion()
        {
            // Intentionally blank.
        }
        #endregion

        /// <inheritdoc />
        public AdmExchangeMailParameters FetchParameters(GetExchangeParameterMode mode)
        {
            // Runs without forwarding log entries to the execution log, unlike the mail enable,
            // disable and set operations.
            var operation = new GetMailParametersOperation(mode, this);
            ExecuteExchangeOperation(operation, false);

            var result = operation.MailParameters;

            // Only full results get this group as their Loader; Initial results are returned as
            // the operation produced them.
            if (mode == GetExchangeParameterMode.All)
            {
                result.Loader = this;
            }

            return result;
        }

        #region Daldalio.Adaxes.Adsi.Exchange.IExchangeRecipient Members

        string IExchangeRecipient.GetExchangeOnlineRecipientId()
        {
            // Each IExchangeRecipient call below gets the connector and a new operation context,
            // then passes this object's path.
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();

            return connector.ExchangeOperations.GetExchangeOnlineRecipientId(ObjectInfo.Path, ctx);
        }

        ExchangeRecipientInfo IExchangeRecipient.GetRecipientInfo(GetExchangeRecipientInfoOptions options)
        {
            return GetRecipientInfo(options);
        }

        void IExchangeRecipient.UpdateRecipientInfoCache()
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();

            connector.ExchangeOperations.UpdateRecipientInfoCache(ObjectInfo.Path, ctx);
        }

        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeMailboxDatabase IExchangeRecipient.GetMailboxDatabase()
        {
            // This member and the archive and linked-mailbox members return null for a group
            // without contacting the connector.
            return null;
        }

        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeMailboxDatabase IExchangeRecipient.GetArchiveMailboxDatabase()
        {
            return null;
        }

        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeOrganization IExchangeRecipient.GetOrganization(Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeLocation location)
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();

            return connector.ExchangeOperations.GetRecipientOrganization(
                ObjectInfo.Path,
                location,
                ctx);
        }

        /// <summary>
        /// Returns null; propertiesToLoad is not used.
        /// </summary>
        SearchResult IExchangeRecipient.FindLinkedMailbox(string[] propertiesToLoad)
        {
            return null;
        }

        void IExchangeRecipient.SendMessage(ExchangeRecipientMessage message)
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();

            connector.ExchangeOperations.SendMessage(ObjectInfo.Path, message, ctx);
        }
        #endregion

        /// <inheritdoc />
        public IDictionary<Guid, AdsPath> GetMembers(bool directOnly, bool includeAdsPath, bool removeSelfFromResult, CancellationToken cancellationToken)
        {
            // Returns the connector's map from member GUID to path; the flags and the cancellation
            // token go to the connector unchanged.
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();
            return connector.GroupOperations.GetGroupMembers(ObjectInfo.Path, directOnly, includeAdsPath, removeSelfFromResult, ctx, cancellationToken);
        }

        /// <inheritdoc />
        public ICollection<string> FilterByMembership(ICollection<string> objectDNs, bool directOnly)
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();
            // Hands the candidate DNs to the connector together with this group's path; the
            // filtering itself happens in the connector.
            return connector.GroupOperations.FilterByMembership(ObjectInfo.Path, objectDNs, directOnly, ctx);
        }

        /// <inheritdoc />
        public bool CanHaveMembersInDomain(string domainName)
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();
            return connector.GroupOperations.CanHaveMembersInDomain(ObjectInfo.Path, domainName, ctx);
        }

        #region AdmObject members

        /// <summary>
        /// Shared by all instances; pairs the pipelined class that CreatePipelinedObject also
        /// builds with the IAdmGroup interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmGroupPipelined), typeof(IAdmGroup));

        /// <summary>
        /// The information about the COM class implementing this type of objects.
        /// </summary>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }
        #endregion

        #region Properties
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            // The checks run before base.CreateObject so that a rule-based group with missing
            // rules or schedule is never created in the directory.
            ExceptionHelper.ThrowIfNull(writePropertiesContext, "writePropertiesContext");
            // True only when the staged "adm-GroupMembershipType" append or update carries the
            // rule-based value.
            var isRuleBased = IsMembershipTypeSetToRuleBased(writePropertiesContext);
            if (isRuleBased)
            {
                ValidateMembershipRulesProperty(writePropertiesContext, "adm-GroupMembershipRulesXml");
                ValidateUpdateScheduleProperty(writePropertiesContext, "adm-GroupMembershipUpdateScheduleXml");
            }

            // Owner and schedule registration below run only after the base creation succeeds; an
            // exception from the base skips them.
            base.CreateObject(writePropertiesContext);

            if (isRuleBased)
            {
                // Sets the owner of the new rule-based group, then UpdateSchedule runs on the
                // shared manager.
                RuleBasedGroupManager.SetOwnerToGroup((AdmObject)this);
                RuleBasedGroupManager.Instance.UpdateSchedule();
            }

            // The rest applies only to Azure AD groups; all other directory types return here.
            if (DirectoryType != DirectoryType.AzureAD)
            {
                return;
            }

            // Pre-create info stored for this object is read and cast to the group variant; if
            // none is stored there is nothing more to create.
            var preCreateInfo = (PreCreateAzureADGroupInfo)PreCreateAzureADObjectInfo.GetFor(this);
            if (preCreateInfo == null)
            {
                return;
            }

            // Creates the synced group through the on-premises connector, not through this
            // object's own connector.
            try
            {
                DirectoryConnectorProvider.Instance.OnPremiseConnector.GroupOperations.CreateAzureADSyncedGroup(
                    ObjectInfo.Path,
                    preCreateInfo,
                    CreateConnectorOperationContext());
            }
            catch (Exception ex)
            {
                // A failure here is logged with the exception and swallowed, so the Azure AD group
                // creation still counts as successful.
                Logger.Log(
                    1201,
                    ObjectNameHelper.GetObjectNameForErrorMessage(ObjectInfo.Path),
                    new LogMessageOptions
                    {
                        Exception = ex
                    });
            }
        }

        /// <summary>
        /// Runs the same rule-based checks as CreateObject before the base write, so an incomplete
        /// rule-based setup is rejected before anything is modified.
        /// </summary>
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            ExceptionHelper.ThrowIfNull(writePropertiesContext, "writePropertiesContext");
            bool rulesPropertiesModified = IsMembershipTypeSetToRuleBased(writePropertiesContext);
            if (rulesPropertiesModified)
            {
                ValidateMembershipRulesProperty(
                    writePropertiesContext,
                    "adm-GroupMembershipRulesXml");

                ValidateUpdateScheduleProperty(
                    writePropertiesContext,
                    "adm-GroupMembershipUpdateScheduleXml");
            }

            // Evaluated before base.ModifyObject runs, while the staged schedule modification is
            // still in PropertiesToWrite.
            var updateScheduleChanged = IsPropertyModified(
                writePropertiesContext,
                "adm-GroupMembershipUpdateScheduleXml");
            base.ModifyObject(writePropertiesContext);

            // The owner is set only when the membership type itself was set to rule-based in this
            // write, not when only the rules or schedule changed.
            if (rulesPropertiesModified)
            {
                RuleBasedGroupManager.SetOwnerToGroup((AdmObject)this);
            }

            // The schedule is re-registered when its XML changed or the membership type was set to
            // rule-based, and the group is rule-based after the write. A schedule change on a fixed
            // group does nothing here.
            if ((updateScheduleChanged || rulesPropertiesModified) && this.MembershipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
            {
                RuleBasedGroupManager.Instance.UpdateSchedule();
            }
        }
        #endregion

        #region AdmContainer members

        /// <summary>
        /// Builds the pipelined variant named in objectTypeInfo.
        /// </summary>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmGroupPipelined(this);
        }

        /// <summary>
        /// Base handlers are added first, then this class's static collection, which every group
        /// instance shares.
        /// </summary>
        protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
        {
            base.AddCustomPropertyHandlers(handlers);
            handlers.Add(customPropertyHandlers);
        }
        #endregion

        /// <summary>
        /// Runs an Exchange operation and optionally copies its log entries to this object's
        /// execution events.
        /// </summary>
        internal void ExecuteExchangeOperation(ExchangeOperation exchangeOperation, bool addWarningsToExecutionLog)
        {
            try
            {
                // If Execute throws, the finally block below still forwards the entries gathered
                // so far, then the exception propagates.
                exchangeOperation.Execute();
            }
            finally
            {
                // FetchParameters passes false, so only the operations that change mail settings
                // report their entries.
                if (addWarningsToExecutionLog)
                {
                    foreach (var entry in exchangeOperation.LogEntries)
                    {
                        OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
                    }
                }
            }
        }

        /// <summary>
        /// Example: an update that sets "adm-GroupMembershipType" to the rule-based value returns
        /// true, while a clear, a delete or a fixed value returns false.
        /// </summary>
        private static bool IsMembershipTypeSetToRuleBased(WritePropertiesContext writePropertiesContext)
        {
            PropertyModification modification;
            if (!IsPropertyModified(writePropertiesContext, "adm-GroupMembershipType", out modification))
            {
                return false;
            }

            // Only the first value is read through GetValue<int> and compared with the rule-based
            // enum value.
            return modification.GetValue<int>() == (int)ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
        }

        /// <summary>
        /// Passes when the staged rules deserialize to at least one rule, or, if the rules are not
        /// being written, when the attribute already holds a value.
        /// </summary>
        private void ValidateMembershipRulesProperty(WritePropertiesContext writePropertiesContext, string propertyName)
        {
            PropertyModification modification;
            // A staged value takes precedence over anything stored; stored values are checked only
            // when the property is not in this write.
            if (writePropertiesContext.PropertiesToWrite.TryGetValue(propertyName, out modification))
            {
                string rulesXml = modification.GetValue<string>();
                // A null XML is passed as null data instead of being encoded; the rule count from
                // that decides whether the write is accepted.
                byte[] rulesData = rulesXml != null ? Encoding.UTF8.GetBytes(rulesXml) : null;
                // Example: XML that deserializes to zero rules throws here even though the
                // property is present in the write.
                if (AdmBusinessUnitHelper.DeserializeMembershipRules(this, null, rulesData).Count == 0)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorMembershipRulesAreNotSpecified);
                }

                return;
            }

            // Reads the stored attribute values without a fresh query parameter set to true; any
            // non-empty value is accepted without being parsed.
            if (!AdsiHelper.GetAttributeValues<object>(this, propertyName, false).IsNullOrEmpty())
            {
                return;
            }

            // Reached when the rules are neither being written nor already stored.
            throw new InvalidOperationException(AdsiStrings.ErrorMembershipRulesAreNotSpecified);
        }

        /// <summary>
        /// Unlike the rules check, this only requires the schedule to be present; its content is
        /// not deserialized here.
        /// </summary>
        private void ValidateUpdateScheduleProperty(WritePropertiesContext writePropertiesContext, string propertyName)
        {
            // Any staged modification counts, whatever its control code.
            if (writePropertiesContext.PropertiesToWrite.ContainsKey(propertyName))
            {
                return;
            }

            // Falls back to the stored schedule attribute; a non-empty value passes.
            if (!AdsiHelper.GetAttributeValues<object>(this, propertyName, false).IsNullOrEmpty())
            {
                return;
            }

            throw new InvalidOperationException(AdsiStrings.ErrorUpdateScheduleIsNotDefined);
        }

        /// <summary>
        /// Overload for callers that need only the yes-or-no answer and not the modification.
        /// </summary>
        private static bool IsPropertyModified(WritePropertiesContext writePropertiesContext, string propertyName)
        {
            PropertyModification modification;
            return IsPropertyModified(writePropertiesContext, propertyName, out modification);
        }

        /// <summary>
        /// A property counts as modified only when it is staged with APPEND or UPDATE; a staged
        /// CLEAR or DELETE returns false while still producing the modification.
        /// </summary>
        private static bool IsPropertyModified(WritePropertiesContext writePropertiesContext, string propertyName, out PropertyModification modification)
        {
            if (!writePropertiesContext.PropertiesToWrite.TryGetValue(propertyName, out modification))
            {
                return false;
            }

            return modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                   modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
        }

        /// <summary>
        /// Shared by the recipient-type, location, sync-source and version properties and by the
        /// IExchangeRecipient member.
        /// </summary>
        private ExchangeRecipientInfo GetRecipientInfo(GetExchangeRecipientInfoOptions options)
        {
            IDirectoryConnector connector = GetDirectoryConnector();
            var ctx = CreateConnectorOperationContext();
            return connector.ExchangeOperations.GetRecipientInfo(ObjectInfo.Path, options, ctx);
        }

        #region Helpers

        /// <summary>
        /// Handlers registered for every group. Read and write calls pass each handler only its
        /// context, so per-call data travels through the context's saved handler state, not through
        /// handler fields.
        /// </summary>
        private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
            new CustomPropertyHandlerCollection(
                new MembersGuidPropertyHandler("adm-MembersGuid", false),
                new MembersGuidPropertyHandler("adm-DirectMembersGuid", true),
                new AdmAssignedRoleAssignmentsPropertyHandler(),
                new MemberCustomPropertyHandler(),
                new ManagerCanUpdateMembershipPropertyHandler(),
                new MembershipTypePropertiesHandler(),
                new PlainReadonlyGroupMembershipPropertyHandler<IADsLargeInteger>(
                    "adm-GroupMembershipLastUpdateDate",
                    ADSTYPEENUM.ADSTYPE_LARGE_INTEGER),
                new PlainReadonlyGroupMembershipPropertyHandler<IADsLargeInteger>(
                    "adm-GroupMembershipLastUpdateDuration",
                    ADSTYPEENUM.ADSTYPE_LARGE_INTEGER),
                new AdmGroupMembershipUpdateScheduleDescriptionPropertyHandler(),
                new AdmGroupMembershipUpdateRecurrenceTypePropertyHandler(),
                new AdmGroupMembershipUpdateNowPropertyHandler(),
                new TokenGroupsPropertyHandler(),
                new TokenGroupsGlobalAndUniversalPropertyHandler());

        /// <summary>
        /// A custom handler for reading all or all direct group members.
        /// </summary>
        private class MembersGuidPropertyHandler : SingleCustomPropertyHandler
        {
            #region State
            /// <summary>
            /// Chooses between direct members only and all members when querying the connector.
            /// </summary>
            private readonly bool directOnly;
            #endregion

            #region Lifecycle
            /// <summary>
            /// The base receives the property name, true and the octet-string type, matching the
            /// GUID byte arrays returned below.
            /// </summary>
            public MembersGuidPropertyHandler(string propertyName, bool directOnly)
                : base(propertyName, true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
            {
                this.directOnly = directOnly;
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Produces one 16-byte GUID array per member, or null when there is nothing to report.
            /// </summary>
            protected override object[] FetchPropertyValues(ReadPropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // An unbound object has no directory path to query yet, so no values are produced.
                if (!context.TargetObject.ObjectInfo.Bound)
                {
                    return null;
                }

                // Asks for member GUIDs without paths and with the group itself removed from the
                // result.
                IDictionary<Guid, AdsPath> members = ((IDirectoryGroupMemberQueries)context.TargetObject).GetMembers(directOnly, false, true, CancellationToken.None);
                // No members gives null instead of an empty array.
                if (members.Count == 0)
                {
                    return null;
                }

                // Example: two members yield an object array of length 2, each element the 16-byte
                // array from Guid.ToByteArray, in the dictionary's enumeration order.
                var memberBinaryGuids = new object[members.Count];
                var index = 0;
                foreach (KeyValuePair<Guid, AdsPath> pair in members)
                {
                    memberBinaryGuids[index] = pair.Key.ToByteArray();
                    ++index;
                }

                return memberBinaryGuids;
            }
            #endregion
        }

        /// <summary>
        /// Intercepts writes to "member" that add or remove a single value, and retries a failed
        /// write once with another form of the member's identifier.
        /// </summary>
        private class MemberCustomPropertyHandler : CustomPropertyHandler
        {
            #region State
            private static readonly string[] properties =
                {
                    "member"
                };
            #endregion

            #region Public Methods
            public override IEnumerable<string> GetPropertyNames()
            {
                return properties;
            }

            /// <summary>
            /// Reads of "member" are left untouched; this handler acts only on writes.
            /// </summary>
            public override void PrepareRead(ReadPropertiesContext context)
            {
            }

            public override void ReadProperties(ReadPropertiesContext context)
            {
            }

            /// <summary>
            /// Carries out the single-value member change immediately, outside the normal write,
            /// and takes it out of the pending write.
            /// </summary>
            public override void PrepareWrite(WritePropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                const string memberDNPropertyName = "member";

                PropertyModification propertyModification;
                // Only a staged "member" modification is handled; without one this method does
                // nothing.
                if (context.PropertiesToWrite.TryGetValue(memberDNPropertyName, out propertyModification))
                {
                    var pendingControlCode = propertyModification.ControlCode;
                    // The pattern binds as (APPEND or DELETE) && single value; updates, clears and
                    // multi-value changes stay in PropertiesToWrite for the normal write.
                    if (pendingControlCode is ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND or ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE && propertyModification.Values.Count == 1)
                    {
                        // Removed before the write so the normal write phase does not apply the
                        // same change again.
                        context.PropertiesToWrite.Remove(memberDNPropertyName);

                        try
                        {
                            // Applies the change in the directory right away, within PrepareWrite.
                            context.TargetObject.ModifyObjectInDirectory(new[]
                                                                         {
                                                                             propertyModification
                                                                         });
                        }
                        catch (COMException originalException)
                        {
                            // If modification fails, retrying with the object SID instead of a DN or GUID, or with the DN otherwise.
                            string oldModificationValue = propertyModification.GetValue<string>();
                            // Binds to the object named by the failed value so an alternate
                            // identifier for it can be read.
                            var oldObject = AdmObjectBinder.BindToObject(new AdsPath(null, oldModificationValue), null, false, "dn", "objectSid");
                            string newModificationValue;
                            // A DN or a "<GUID=" value (matched case-insensitively) is retried
                            // with the SID; any other form, such as a SID value, is retried with
                            // the distinguished name.
                            if (DN.IsValid(oldModificationValue) || oldModificationValue.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    var objectSid = (byte[])((IADs)oldObject).Get("objectSid");
                                    // Builds the value by wrapping the hex form of the objectSid
                                    // bytes in "<SID=" and ">".
                                    newModificationValue = "<SID=" + Transform.ToHexString(objectSid) + ">";
                                }
                                catch (COMException)
                                {
                                    // If the SID cannot be read, the first failure is rethrown
                                    // instead of this lookup's error.
                                    throw originalException;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Reads the distinguished name as the replacement value; a
                                    // failure rethrows the original exception as in the SID
                                    // branch.
                                    newModificationValue = (string)((IADs)oldObject).Get("distinguishedName");
                                }
                                catch (COMException)
                                {
                                    throw originalException;
                                }
                            }

                            // The retry keeps the property name and control code but sends the new
                            // value as a case-ignore string.
                            propertyModification = new PropertyModification(
                                propertyModification.PropertyName,
                                ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                propertyModification.ControlCode,
                                new object[]
                                {
                                    newModificationValue
                                });

                            // A failure of this second attempt is not caught here and propagates
                            // to the caller.
                            context.TargetObject.ModifyObjectInDirectory(new[]
                                                                             {
                                                                                 propertyModification
                                                                             });
                        }
                    }
                }
            }

            public override void WriteProperties(WritePropertiesContext context)
            {
            }
            #endregion
        }

        /// <summary>
        /// Exposes "adm-ManagerCanUpdateMembershipViaNativeTools" through the connector, in both
        /// directions, and not as a stored attribute.
        /// </summary>
        private class ManagerCanUpdateMembershipPropertyHandler : CustomPropertyHandler
        {
            #region State
            private static readonly string[] properties =
                {
                    "adm-ManagerCanUpdateMembershipViaNativeTools"
                };

            private const string propertyName = "adm-ManagerCanUpdateMembershipViaNativeTools";
            #endregion

            #region Public Methods
            public override IEnumerable<string> GetPropertyNames()
            {
                return properties;
            }

            /// <summary>
            /// Marks the property for reading only when it was explicitly requested on a bound
            /// object.
            /// </summary>
            public override void PrepareRead(ReadPropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                var targetObject = context.TargetObject;
                if (!targetObject.ObjectInfo.Bound)
                {
                    return;
                }

                // The saved state is the flag that ReadProperties checks, and the name is removed
                // from the explicit request list because ReadProperties fills it in.
                if (context.ExplicitlyRequestedProperties.ContainsKey(propertyName))
                {
                    context.SaveCustomPropertyHandlerState(this, true);
                    context.ExplicitlyRequestedProperties.Remove(propertyName);
                }
            }

            /// <summary>
            /// Fills in the value only when PrepareRead saved the flag for this handler.
            /// </summary>
            public override void ReadProperties(ReadPropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // A missing state (not requested, or unbound object) leaves the property list
                // unchanged.
                var readAllProperties = context.LoadCustomPropertyHandlerState(this);
                if (readAllProperties != null && (bool)readAllProperties)
                {
                    var connector = context.TargetObject.GetDirectoryConnector();
                    var ctx = context.TargetObject.CreateConnectorOperationContext();
                    bool value;

                    // Asks the connector for the current setting of this group's path.
                    try
                    {
                        value = connector.GroupOperations.GetManagerCanUpdateMembersViaNativeTools(context.TargetObject.ObjectInfo.Path, ctx);
                    }
                    catch (NotSupportedException)
                    {
                        // A connector that does not support the setting leaves the property absent
                        // and raises no error.
                        return;
                    }

                    var propertyEntry = new AdsPropertyEntry(
                        propertyName,
                        ADSTYPEENUM.ADSTYPE_BOOLEAN,
                        0,
                        new object[]
                        {
                            value
                        });
                    // The entry is created here and stored without a copy, with the boolean as its
                    // single value.
                    context.TargetObject.PropertyList.SetEntryWithoutCloning(propertyEntry);
                }
            }

            /// <summary>
            /// Captures the manager before the write, stores it with the modification, and removes
            /// the property from the normal write.
            /// </summary>
            public override void PrepareWrite(WritePropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                var targetObject = context.TargetObject;

                PropertyModification modification;
                if (context.PropertiesToWrite.TryGetValue(propertyName, out modification))
                {
                    string oldManagedBy = null;
                    // An unbound object (one being created) has no previous manager, so
                    // oldManagedBy stays null.
                    if (targetObject.ObjectInfo.Bound)
                    {
                        // Reads managedBy on a clone so this object's own property cache, which
                        // may hold staged changes, is not overwritten.
                        var clone = (AdmObject)targetObject.Clone();
                        clone.GetInfoEx(new[]
                                        {
                                            "managedBy"
                                        }, 0);
                        oldManagedBy = AdsiHelper.GetAttributeValue<string>((IADsPropertyList)clone, "managedBy", null);
                    }

                    // The old manager and the original modification are handed to WriteProperties
                    // through the context.
                    context.SaveCustomPropertyHandlerState(this, new WritePropertiesState(oldManagedBy, modification));
                    // Removed so the property is not written as a regular attribute;
                    // WriteProperties applies it through the connector.
                    context.PropertiesToWrite.Remove(propertyName);
                }
            }

            /// <summary>
            /// Runs after the other properties, including any new managedBy, have been written.
            /// </summary>
            public override void WriteProperties(WritePropertiesContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // Null when PrepareWrite found no staged modification of this property, in which
                // case nothing is done.
                var state = (WritePropertiesState)context.LoadCustomPropertyHandlerState(this);
                if (state != null)
                {
                    try
                    {
                        var targetObject = context.TargetObject;
                        var connector = targetObject.GetDirectoryConnector();
                        var ctx = targetObject.CreateConnectorOperationContext();

                        // Re-reads managedBy on a fresh clone to get the manager after the write,
                        // so the connector sees both the old and the new manager.
                        var clone = (AdmObject)context.TargetObject.Clone();
                        clone.GetInfoEx(new[]
                                        {
                                            "managedBy"
                                        }, 0);
                        var newManagedBy = AdsiHelper.GetAttributeValue<string>((IADsPropertyList)clone, "managedBy", null);

                        // Example: an UPDATE with true sets true; a CLEAR or DELETE falls through
                        // the switch and leaves false.
                        bool value = false;
                        switch (state.Modification.ControlCode)
                        {
                            case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                            case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                                value = state.Modification.GetValue<bool>();
                                break;
                        }

                        // Passing both managers lets the connector apply the setting against the
                        // manager before and after this write.
                        connector.GroupOperations.SetManagerCanUpdateMembershipViaNativeTools(
                            targetObject.ObjectInfo.Path, state.OldManagedBy, newManagedBy, value, ctx);
                    }
                    catch (COMException ex)
                    {
                        // During creation the failure is logged as an execution error and the new
                        // object is kept; on modification the exception is rethrown.
                        if (context.IsObjectBeingCreated)
                        {
                            string message = ExceptionHelper.FormatMessage(AdsiStrings.ErrorPropertyWasNotSetTemplate, propertyName, ex.Message);
                            AdmExecutionLogEntry log = new AdmExecutionLogEntry(ex.ErrorCode, MessageType.Error, message, null);
                            context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(log));
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            #endregion

            /// <summary>
            /// Carries the pre-write manager and the original modification from PrepareWrite to
            /// WriteProperties.
            /// </summary>
            private class WritePropertiesState
            {
                /// <summary>
                /// Null when the object was unbound in PrepareWrite.
                /// </summary>
                public readonly string OldManagedBy;

                /// <summary>
                /// The original modification.
                /// </summary>
                public readonly PropertyModification Modification;

                public WritePropertiesState(string oldManagedBy, PropertyModification modification)
                {
                    this.OldManagedBy = oldManagedBy;
                    this.Modification = modification;
                }
            }
        }

        /// <summary>
        /// Handles the membership type, rules XML and schedule XML; for Azure synced groups it
        /// redirects their writes to the sync source object.
        /// </summary>
        private class MembershipTypePropertiesHandler : CustomAttributesPropertyHandler
        {
            #region State
            private static readonly string[] properties =
                {
                    "adm-GroupMembershipType",
                    "adm-GroupMembershipRulesXml",
                    "adm-GroupMembershipUpdateScheduleXml"
                };
            #endregion

            public MembershipTypePropertiesHandler()
                : base(properties)
            {
            }

            /// <summary>
            /// For an Azure synced group the three properties are taken out of the write and saved
            /// for WriteProperties; other groups go through the base handler.
            /// </summary>
            public override void PrepareWrite(WritePropertiesContext context)
            {
                // The helper also supplies the object that writes must be sent to, which becomes
                // the state's SyncSource.
                if (AdmGroupHelper.IsAzureSyncedGroup(context.TargetObject, out IAdmObject targetForWrite))
                {
                    var state = new AzureSyncedGroupWritePropertiesState
                    {
                        SyncSource = targetForWrite
                    };

                    // Dictionary.Remove with an out value takes each staged property out and keeps
                    // its modification in one step.
                    foreach (var property in properties)
                    {
                        if (context.PropertiesToWrite.Remove(property, out var modification))
                        {
                            state.Modifications.Add(modification);
                        }
                    }

                    // State is saved only if at least one property was staged, so WriteProperties
                    // does nothing when none of them is written.
                    if (state.Modifications.Count != 0)
                    {
                        context.SaveCustomPropertyHandlerState(this, state);
                    }

                    // Returns without calling the base, so the base handler never sees these
                    // properties for a synced group.
                    return;
                }

                base.PrepareWrite(context);
            }

            /// <summary>
            /// Writes redirected modifications to the sync source if PrepareWrite saved them;
            /// otherwise writes normally and, for Azure AD targets, tries to synchronize the
            /// membership type.
            /// </summary>
            public override void WriteProperties(WritePropertiesContext context)
            {
                // The as cast gives null when no state was saved, which sends the call to the base
                // path.
                var writeState = context.LoadCustomPropertyHandlerState(this) as AzureSyncedGroupWritePropertiesState;
                if (writeState != null)
                {
                    // Collects the names so that SetInfoEx commits only the redirected properties
                    // on the sync source.
                    var propertyNames = new List<string>(properties.Length);
                    foreach (var modification in writeState.Modifications)
                    {
                        propertyNames.Add(modification.PropertyName);
                        ((IADsPropertyList)writeState.SyncSource).PutPropertyItem(modification.ToPropertyEntry());
                    }

                    ((IAdmTop)writeState.SyncSource).SetInfoEx(propertyNames.ToArray());

                    return;
                }

                // The synchronization below runs only after the base write returns without an
                // exception.
                base.WriteProperties(context);

                // Called for every Azure AD target that reaches this path, not only when the
                // membership type changed.
                if (context.TargetObject.DirectoryType == DirectoryType.AzureAD)
                {
                    AzureADSyncedGroupMembershipTypeSynchronizer.TrySynchronizeFrom(context.TargetObject);
                }
            }

            /// <summary>
            /// Holds the sync source object and the modifications removed from the target's write.
            /// </summary>
            private class AzureSyncedGroupWritePropertiesState
            {
                public required IAdmObject SyncSource { get; init; }

                public List<PropertyModification> Modifications { get; } = [];
            }
        }

        /// <summary>
        /// Handles "adm-GroupMembershipUpdateNow", a trigger property: writing true starts a
        /// membership update, and reads never return a value.
        /// </summary>
        private class AdmGroupMembershipUpdateNowPropertyHandler : SingleCustomPropertyHandler
        {
            #region Lifecycle
            public AdmGroupMembershipUpdateNowPropertyHandler()
                : base("adm-GroupMembershipUpdateNow", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
            {
            }
            #endregion

            /// <summary>
            /// Always null, so the property never has a value on read.
            /// </summary>
            protected override object[] FetchPropertyValues(ReadPropertiesContext context)
            {
                return null;
            }

            protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
            {
                ExceptionHelper.ThrowIfNull(propertyModification, "propertyModification");
                ExceptionHelper.ThrowIfNull(context, "context");

                // The base write runs first; the update below starts only for a true value.
                base.WriteProperty(propertyModification, context);

                // Writing false only runs the base write and starts no update.
                if (!propertyModification.GetValue<bool>())
                {
                    return;
                }

                // For an Azure synced group the update is started on the sync source, which must
                // be a group that supports UpdateMembershipNow.
                if (AdmGroupHelper.IsAzureSyncedGroup(context.TargetObject, out IAdmObject syncSource))
                {
                    // A sync source that is not an IAdmGroup2 fails the write with
                    // UnwillingToPerformException.
                    if (syncSource is not IAdmGroup2 syncSourceGroup)
                    {
                        throw new UnwillingToPerformException();
                    }

                    syncSourceGroup.UpdateMembershipNow();
                    return;
                }

                if (context.TargetObject is not AdmGroup targetAdmGroup)
                {
                    // Should never happen, since this handler is only applied to AdmGroup.
                    throw new InvalidOperationException();
                }

                // Starts a manual update of this group through the shared rule-based group
                // manager.
                RuleBasedGroupManager.Instance.UpdateGroupManually(targetAdmGroup);
            }
        }

        /// <summary>
        /// Returns a stored membership-update attribute as a single value, and only for rule-based
        /// groups; T is a reference type so absence can be returned as null.
        /// </summary>
        private class PlainReadonlyGroupMembershipPropertyHandler<T> : SingleCustomPropertyHandler where T : class
        {
            public PlainReadonlyGroupMembershipPropertyHandler(string propertyName, ADSTYPEENUM adsPropertyType)
                : base(propertyName, true, adsPropertyType)
            {
            }

            /// <summary>
            /// Asks the extending object for both this property and the membership type, because
            /// FetchPropertyValues needs the type to decide whether to return anything.
            /// </summary>
            protected override void OnPropertyRequesting(ReadPropertiesContext context)
            {
                ExceptionHelper.ThrowIfNull(context, "context");
                base.OnPropertyRequesting(context);
                context.ExtendingObjectRequestedProperties[this.PropertyName] = this.PropertyName;
                context.ExtendingObjectRequestedProperties["adm-GroupMembershipType"] = "adm-GroupMembershipType";
            }

            /// <summary>
            /// Returns one value for a bound IAdmGroup2 whose extending object result marks it
            /// rule-based and holds the property, and null otherwise.
            /// </summary>
            protected override object[] FetchPropertyValues(ReadPropertiesContext context)
            {
                ExceptionHelper.ThrowIfNull(context, "context");
                if (!context.TargetObject.ObjectInfo.Bound)
                {
                    return null;
                }

                // Objects that are not IAdmGroup2 get no value.
                if (context.TargetObject is not IAdmGroup2)
                {
                    return null;
                }

                // Null when the extending result is missing, the group is not rule-based, or the
                // property has no values.
                var propertyValue = GetRuleBasedPropertyValue(context, this.PropertyName);
                if (propertyValue == null)
                {
                    return null;
                }

                // A one-element array with the first raw value.
                return [propertyValue];
            }

            /// <summary>
            /// Example: with a stored membership type equal to the rule-based value and one stored
            /// large integer, that integer is returned; a fixed group returns null even if the
            /// attribute exists.
            /// </summary>
            private static T GetRuleBasedPropertyValue(ReadPropertiesContext context, string propertyName)
            {
                var searchResult = context.ExtendingObjectSearchResult;
                if (searchResult == null)
                {
                    return null;
                }

                if (!IsRuleBasedGroup(searchResult))
                {
                    return null;
                }

                return GetPropertyValue(searchResult, propertyName);
            }

            /// <summary>
            /// A missing membership type counts as not rule-based.
            /// </summary>
            private static bool IsRuleBasedGroup(IAdmSearchResult searchResult)
            {
                var membershipTypeValue = SearchResult.ExtractValue(searchResult, "adm-GroupMembershipType");
                if (membershipTypeValue == null)
                {
                    return false;
                }

                // The extracted value is unboxed to int; it must be a boxed int for this cast to
                // succeed.
                var membershipType = (int)membershipTypeValue;

                return membershipType == (int)ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
            }

            /// <summary>
            /// Returns the first raw value of the property cast to T, or null when the property is
            /// absent or empty.
            /// </summary>
            private static T GetPropertyValue(IAdmSearchResult searchResult, string propertyName)
            {
                if (!searchResult.ContainsProperty(propertyName))
                {
                    return default(T);
                }

                // Converts the search-result property to a property-list entry before extracting
                // raw values as T.
                var values = AdsPropertyEntry.ExtractRawValues<T>(
                    ConvertToPropertyListEntry((AdmSearchResultProperty)searchResult.GetPropertyByName(propertyName)));

                if (!values.IsNullOrEmpty())
                {
                    return values[0];
                }

                return default(T);
            }
        }

        /// <summary>
        /// Base for computed columns derived from the update schedule: it requests the schedule XML
        /// instead of its own name and passes the deserialized pattern to the subclass.
        /// </summary>
        private abstract class AdmGroupMembershipUpdateSchedulePropertyHandler : SingleCustomPropertyHandler
        {
            private const string updateScheduleProperty = "adm-GroupMembershipUpdateScheduleXml";

            protected AdmGroupMembershipUpdateSchedulePropertyHandler(string propertyName, ADSTYPEENUM adsPropertyType)
                : base(propertyName, true, adsPropertyType)
            {
            }

            /// <summary>
            /// Replaces the request for the computed property with one for the schedule XML, the
            /// only stored input the column needs.
            /// </summary>
            protected override void OnPropertyRequesting(ReadPropertiesContext context)
            {
                ExceptionHelper.ThrowIfNull(context, "context");

                base.OnPropertyRequesting(context);
                // The computed name is removed from the extending-object request list and the
                // schedule XML is requested instead.
                context.ExtendingObjectRequestedProperties.Remove(PropertyName);
                context.ExtendingObjectRequestedProperties[updateScheduleProperty] = updateScheduleProperty;
            }

            /// <summary>
            /// Unlike the read-only membership handler, this one does not check whether the group
            /// is rule-based; any stored schedule produces a value.
            /// </summary>
            protected override object[] FetchPropertyValues(ReadPropertiesContext context)
            {
                ExceptionHelper.ThrowIfNull(context, "context");
                if (!context.TargetObject.ObjectInfo.Bound)
                {
                    return null;
                }

                if (context.TargetObject is not IAdmGroup2)
                {
                    return null;
                }

                if (context.ExtendingObjectSearchResult == null)
                {
                    return null;
                }

                var searchResult = context.ExtendingObjectSearchResult;
                if (searchResult == null)
                {
                    return null;
                }

                // Null when the search result lacks the schedule property or it has no values.
                string updateScheduleXml = GetUpdateSchedulePropertyValue(searchResult);
                if (updateScheduleXml == null)
                {
                    return null;
                }

                // The XML is encoded as UTF-8 and deserialized, then cast to a recurrence pattern;
                // data of another type fails the cast.
                var updateSchedule = (IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(Encoding.UTF8.GetBytes(updateScheduleXml));

                // The subclass turns the pattern into the single column value.
                object propertyValue = BuildColumnValue(updateSchedule, context);
                return [propertyValue];
            }

            /// <summary>
            /// Returns the first string value of the schedule XML property, or null when it is
            /// absent or empty.
            /// </summary>
            private static string GetUpdateSchedulePropertyValue(IAdmSearchResult searchResult)
            {
                if (!searchResult.ContainsProperty(updateScheduleProperty))
                {
                    return null;
                }

                var values = AdsPropertyEntry.ExtractRawValues<string>(
                    ConvertToPropertyListEntry((AdmSearchResultProperty)searchResult.GetPropertyByName(updateScheduleProperty)));

                if (!values.IsNullOrEmpty())
                {
                    return values[0];
                }

                return null;
            }

            /// <summary>
            /// Derives the column value from a deserialized schedule; called only with a non-null
            /// pattern.
            /// </summary>
            protected abstract object BuildColumnValue(IAdmRecurrencePattern updateSchedule, ReadPropertiesContext context);
        }

        /// <summary>
        /// Exposes the schedule as readable text, in a case-ignore string column.
        /// </summary>
        private class AdmGroupMembershipUpdateScheduleDescriptionPropertyHandler : AdmGroupMembershipUpdateSchedulePropertyHandler
        {
            public AdmGroupMembershipUpdateScheduleDescriptionPropertyHandler()
                : base("adm-GroupMembershipUpdateScheduleDescription", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
            {
            }

            protected override object BuildColumnValue(IAdmRecurrencePattern updateSchedule, ReadPropertiesContext context)
            {
                // The localization context is built from the requesting client's context, so the
                // description comes out in that client's localization; it is reset when the using
                // block ends.
                using (LocalizationContext.SetCustom(new Remoting.ClientLocalizationContext(context.TargetObject.ObjectInfo.ClientContext)))
                {
                    return UpdateScheduleDescriptionBuilder.BuildScheduleDescription(updateSchedule);
                }
            }
        }

        /// <summary>
        /// Exposes the schedule's recurrence type as an integer column.
        /// </summary>
        private class AdmGroupMembershipUpdateRecurrenceTypePropertyHandler : AdmGroupMembershipUpdateSchedulePropertyHandler
        {
            public AdmGroupMembershipUpdateRecurrenceTypePropertyHandler()
                : base("adm-GroupMembershipUpdateRecurrenceType", ADSTYPEENUM.ADSTYPE_INTEGER)
            {
            }

            protected override object BuildColumnValue(IAdmRecurrencePattern updateSchedule, ReadPropertiesContext context)
            {
                // The enum is cast to int to match the integer ADS type given to the base
                // constructor.
                return (int)updateSchedule.RecurrenceType;
            }
        }
        #endregion
    }
}
