/*
 * Models an approval request stored as a directory object, and lets a pending request's action be
 * edited before anyone decides on it. On creation, it fills in a creation time if the caller gave
 * none and always adds newly generated encryption data to the same write. On modification, it
 * writes first and then starts approver stamping if any approver-defining attribute was in the
 * caller's original property set. Deletion is refused until the request is marked processed. Most
 * properties are thin reads and writes of directory attributes, and approve, deny and cancel go
 * through AdmApprovalRequestHelper. ModifyAction edits the action, finds the waiting and original
 * commands in the command queue, swaps in the new action, saves both commands, then rewrites this
 * request's description and display attributes and commits them with SetInfo.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Represents a request for approval of an operation performed by a user in a directory.
    /// </summary>
    [DirectoryObjectType("adm-ApprovalRequest")]
    public class AdmApprovalRequest : AdmContainer, IAdmApprovalRequest5, IApprovalRequestInternal, IApprovalRequestEncryptionDataHolder, IModifyActionToApprove
    {
        /// <summary>
        /// A single static instance shared by all requests; it pairs the pipelined wrapper type
        /// with the IAdmApprovalRequest interface and is returned by ObjectTypeInfo.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmApprovalRequestPipelined), typeof (IAdmApprovalRequest));

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmApprovalRequest"/> class.
        /// </summary>
        public AdmApprovalRequest() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmApprovalRequest"/> class.
        /// </summary>
        /// <param name="objectInfo">A set of common properties of the object.</param>
        /// <param name="entry">An entry that was obtained from a search result.</param>
        public AdmApprovalRequest(AdmObjectInfo objectInfo, Daldalio.Adaxes.Adsi.Search.AdmSearchResult entry)
            : base(objectInfo, entry) { }

        #endregion

        #region IAdmObject implementation

        /// <inheritdoc/>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        /// <inheritdoc />
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            // The context must be checked before PropertiesToWrite is read below.
            if (writePropertiesContext == null)
            {
                throw new ArgumentNullException("writePropertiesContext");
            }

            #region Set creation time

            var propertiesToWrite = writePropertiesContext.PropertiesToWrite;

            // A creation time the caller supplies is kept. Only when the key is missing is the
            // current local time (DateTime.Now) converted to an ADSI large integer and added as an
            // update.
            if (!propertiesToWrite.ContainsKey("adm-ApprovalRequestCreationTime"))
            {
                IADsLargeInteger value = AdsiConvert.ToAdsLargeInteger(DateTime.Now);

                var modification = new PropertyModification(
                    "adm-ApprovalRequestCreationTime",
                    ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { value });

                propertiesToWrite.Add("adm-ApprovalRequestCreationTime", modification);
            }

            #endregion

            #region Encrypt protected properties

            // Fresh encryption data is generated for every created request and stored as an octet
            // string in adm-ApprovalRequestData. GetEncryptionData later reads it back from that
            // attribute.
            byte[] encryptionDataBytes = ApprovalRequestEncryptionData.GenerateEncryptionData();

            var encryptionDataModification = new PropertyModification(
                "adm-ApprovalRequestData",
                ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                new object[] { encryptionDataBytes });

            propertiesToWrite.Add("adm-ApprovalRequestData", encryptionDataModification);

            #endregion

            // Runs after both entries are added, so the creation time and encryption data go out
            // in the same create write as the caller's properties.
            base.CreateObject(writePropertiesContext);
        }

        #endregion

        #region AdmObject method implementations

        /// <inheritdoc />
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmApprovalRequestPipelined(this);
        }

        /// <inheritdoc />
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            // The base write comes first, so approver stamping only starts after the modified
            // attributes have been written.
            base.ModifyObject(writePropertiesContext);

            // These are the attributes that decide who may approve the request; changing any of
            // them means the approvers must be worked out again.
            var criticalProperties = new[]
            {
                "adm-GroupApproversGuid",
                "adm-TrusteeApproversGuid",
                "adm-ManagerOfTrusteeIsApprover",
                "adm-OwnerOfRequestorOUIsApprover",
                "adm-ManagerOfTargetObjectIsApprover",
                "adm-OwnerOfTargetObjectOUIsApprover",
            };

            bool isModificationOfCriticalPropertiesDetected = false;
            foreach (string criticalProperty in criticalProperties)
            {
                // This checks OriginalPropertiesToWrite, not PropertiesToWrite. The loop stops at
                // the first match, so stamping is started once even when several of these
                // attributes change together.
                if (writePropertiesContext.OriginalPropertiesToWrite.ContainsKey(criticalProperty))
                {
                    isModificationOfCriticalPropertiesDetected = true;
                    break;
                }
            }

            if (isModificationOfCriticalPropertiesDetected)
            {
                // Stamping is keyed by this object's GUID, and its return value is not used here.
                ApproverStamper.StampApprovalRequestAsync(ObjectInfo.ObjectGuid);
            }
        }

        /// <inheritdoc />
        protected override void DeleteEntry(bool deleteSubtree)
        {
            // When the attribute is missing the value defaults to false, so a request with no
            // processed flag cannot be deleted.
            bool isProcessed = this.GetAttributeValue("adm-RequestProcessed", false);
            if (!isProcessed)
            {
                throw new InvalidOperationException(Strings.ErrorApprovalRequestHasNotBeenProcessedYet);
            }

            base.DeleteEntry(deleteSubtree);
        }

        #endregion

        #region IAdmApprovalRequest implementation

        /// <inheritdoc/>
        public IAdmTop Requestor
        {
            get
            {
                // The requestor is stored as two attributes, a GUID and a domain; the getter
                // resolves the object from both, and the setter writes both.
                return AdsiHelper.GetObjectByGuidAndDomainAttributes(this,
                    "adm-ApprovalRequestorGuid",
                    "adm-ApprovalRequestorDomain");
            }

            set
            {
                AdsiHelper.SetObjectGuidAndDomainAttributes(this,
                    value,
                    "adm-ApprovalRequestorGuid",
                    "adm-ApprovalRequestorDomain");
            }
        }

        /// <summary>
        /// Gets the object that reviewed the request.
        /// </summary>
        /// <value>
        /// The object that reviewed the request.
        /// </value>
        public IAdmTop ProcessedBy
        {
            get
            {
                // Same GUID-plus-domain storage as Requestor, using the ProcessedBy attribute
                // pair.
                return AdsiHelper.GetObjectByGuidAndDomainAttributes(this,
                    "adm-ProcessedByGuid",
                    "adm-ProcessedByObjectDomain");
            }

            set
            {
                AdsiHelper.SetObjectGuidAndDomainAttributes(this,
                    value,
                    "adm-ProcessedByGuid",
                    "adm-ProcessedByObjectDomain");
            }
        }

        /// <inheritdoc/>
        public string DescriptionOfOperationToApprove
        {
            // The "as string" cast yields null when the attribute is missing or holds something
            // other than a string.
            get { return Get("adm-DescriptionOfOperationToApprove") as string; }
            set { Put("adm-DescriptionOfOperationToApprove", value); }
        }

        /// <inheritdoc/>
        public string DescriptionOfOperationToApproveXml
        {
            get { return Get("adm-DescriptionOfOperationToApproveXml") as string; }
            set { Put("adm-DescriptionOfOperationToApproveXml", value); }
        }

        /// <inheritdoc/>
        public ADM_APPROVALSTATE_ENUM ApprovalState
        {
            // The state is read as the enum and written as an int, so the attribute holds the
            // numeric enum value.
            get { return (ADM_APPROVALSTATE_ENUM)Get("adm-ApprovalState"); }
            set { Put("adm-ApprovalState", (int)value); }
        }

        /// <inheritdoc/>
        public DateTime CreationDate
        {
            get { return AdmApprovalRequestHelper.GetRequestCreationDate(this); }
        }

        /// <inheritdoc/>
        public IAdmTop TargetObject
        {
            get { return AdmApprovalRequestHelper.GetObjectByGuidAttribute(this, "adm-TargetObjectGuid"); }
            set { AdmApprovalRequestHelper.SetTargetObject(this, value); }
        }

        /// <inheritdoc/>
        public IAdmTop TargetObjectParent
        {
            get { return AdmApprovalRequestHelper.GetObjectByGuidAttribute(this, "adm-TargetObjectParentGuid"); }
            set { AdmApprovalRequestHelper.SetGuidAttributeByObject(this, value, "adm-TargetObjectParentGuid"); }
        }

        /// <inheritdoc/>
        public string DenialOrCancelingReason
        {
            get
            {
                // adm-DenialOrCancelingReason is returned only for denied or canceled requests;
                // any other state gives an empty string. ApprovingReason reads the same attribute
                // for approved requests.
                if (ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED ||
                    ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED)
                {
                    return Get("adm-DenialOrCancelingReason") as string;
                }

                return string.Empty;
            }
        }

        /// <inheritdoc/>
        public void Approve()
        {
            // Plain approval passes a null reason; ApproveEx passes a reason through the same
            // helper call.
            AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED, null);
        }

        /// <inheritdoc/>
        public void Deny(string reason)
        {
            AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED, reason);
        }

        /// <inheritdoc/>
        public void Cancel(string reason)
        {
            AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED, reason);
        }

        /// <inheritdoc/>
        public IAdmRequestApproversInfo GetApproversInfo()
        {
            return AdmApprovalRequestHelper.GetApproversInfo(this);
        }

        /// <inheritdoc/>
        public void SetApproversInfo(IAdmRequestApproversInfo info)
        {
            AdmApprovalRequestHelper.SetApproversInfo(this, info);
        }

        /// <inheritdoc/>
        public void NotifyApprovers()
        {
            // Notification goes through the command processor with this request object, not
            // through AdmApprovalRequestHelper.
            ApprovalRequestsCommandProcessor.NotifyApprovers(this);
        }

        #endregion

        #region IAdmApprovalRequest2 implementation

        /// <summary>
        /// Allows the object to be cast into IAdmApprovalRequest2 from scripts.
        /// </summary>
        public void PingIAdmApprovalRequest2()
        {
        }

        /// <summary>
        /// Gets or sets the list of type names of directory object type which is being modified in the request.
        /// </summary>
        /// <value>
        /// An array containing names of the directory object types which are being modified in the approval request.
        /// </value>
        public string[] TypeNamesOfOperationToApprove
        {
            // Reading and writing of the type-name list are both handled by
            // AdmApprovalRequestHelper.
            get { return AdmApprovalRequestHelper.GetTypeNamesOfOperationToApprove(this); }
            set { AdmApprovalRequestHelper.SetTypeNamesOfOperationToApprove(this, value); }
        }

        #endregion

        #region IAdmApprovalRequest3 implementation

        /// <summary>
        /// Allows the object to be cast into IAdmApprovalRequest3 from scripts.
        /// </summary>
        public void PingIAdmApprovalRequest3()
        {
        }

        /// <summary>
        /// Gets or sets a descriptor of an action to approve.
        /// </summary>
        /// <value>
        /// The action to approve.
        /// </value>
        public IAdmAction ActionToApprove
        {
            get
            {
                // The action is kept as a serialized value; a missing attribute gives null without
                // deserializing anything.
                object serializedAction = this.GetAttributeValue<object>("adm-ActionToApprove", null);

                if (serializedAction == null)
                {
                    return null;
                }

                // The value is passed to the deserializer as a byte array and the result is cast
                // to IAdmAction, so other stored types fail that cast.
                return (IAdmAction)(XmlSerializationHelper.DeserializeObject(serializedAction as byte[]));
            }

            set
            {
                // The action is serialized by the same XmlSerializationHelper that the getter uses
                // to read it back.
                byte[] serializedAction = XmlSerializationHelper.SerializeObject(value);
                Put("adm-ActionToApprove", serializedAction);
            }
        }

        #endregion

        #region IAdmApprovalRequest4 implementation

        /// <inheritdoc />
        public string ApprovingReason
        {
            get
            {
                // The approving reason shares the adm-DenialOrCancelingReason attribute; it is
                // returned only when the state is approved, otherwise an empty string.
                if (ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
                {
                    return Get("adm-DenialOrCancelingReason") as string;
                }

                return string.Empty;
            }
        }

        /// <inheritdoc />
        public DateTime ProcessingDateUtc
        {
            get { return AdmApprovalRequestHelper.GetRequestProcessingDateUtc(this); }
        }

        /// <inheritdoc />
        public void ApproveEx(string reason)
        {
            AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED, reason);
        }

        /// <summary>
        /// Allows the object to be cast into IAdmApprovalRequest4 from scripts.
        /// </summary>
        public void PingIAdmApprovalRequest4()
        {
        }

        #endregion

        #region IAdmApprovalRequest5 implementation

        public string BuildDescriptionOfOperationToApprove(bool formatForXml)
        {
            // The formatForXml flag is passed straight to the helper, which builds the
            // description.
            return AdmApprovalRequestHelper.BuildDescriptionOfOperationToApprove(this, formatForXml);
        }

        /// <inheritdoc />
        public OperationReasonInfo OperationReason
        {
            get { return AdmApprovalRequestHelper.GetOperationReason(this); }
        }

        #endregion

        /// <inheritdoc />
        public ApprovalRequestEncryptionData GetEncryptionData()
        {
            // Returns null when adm-ApprovalRequestData is absent, and only builds
            // ApprovalRequestEncryptionData from bytes that are present.
            byte[] dataBytes = this.GetAttributeValue<byte[]>("adm-ApprovalRequestData", null);
            if (dataBytes == null)
            {
                return null;
            }

            return ApprovalRequestEncryptionData.Build(dataBytes);
        }

        /// <summary>
        /// Checks whether modification is allowed for a certain property.
        /// </summary>
        /// <param name="name">Name of the property to modify or requested modification rights in the default access mask format.</param>
        /// <param name="mask">Bit mask with requested scopes.</param>
        /// <returns>True if modification is allowed, otherwise false.</returns>
        public bool CanModifyProperty(string name, int? mask = null)
        {
            // The name must be non-empty, and a client context is required because the check is
            // made for the calling client.
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            if (ObjectInfo.ClientContext == null)
            {
                throw new InvalidOperationException(AdsiStrings.ErrorNoClientContext);
            }

            AdmSerializablePropertyList modifications = new AdmSerializablePropertyList();
            // With a mask, an integer update carrying that mask is checked, so the requested
            // scopes are tested. Without one, a string update is checked. The entry values are
            // fixed; only the name, the type and the mask come from the arguments.
            if (mask != null)
            {
                modifications.PutPropertyItem(new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { 0 }));
                modifications.PutPropertyItemMask(name, mask.Value);
            }
            else
            {
                modifications.PutPropertyItem(new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { "CABFA278-4C4C-4E14-B61A-85EEA1435229" }));
            }

            var modificationApplier = new ActionToApproveModificationApplier(this);
            // CanApplyModifications only checks the modifications against the client context;
            // nothing is written here.
            return modificationApplier.CanApplyModifications(modifications, ObjectInfo.ClientContext);
        }

        /// <summary>
        /// Applies modifications to the descriptor of an action to approve and runs checks.
        /// </summary>
        /// <param name="modifications">The modifications.</param>
        public void ModifyAction(IAdmPropertyList modifications)
        {
            ExceptionHelper.ThrowIfNull(modifications, "modifications");

            // An empty list returns before the state check, so it succeeds silently even on a
            // processed request.
            if (modifications.PropertyCount == 0)
            {
                return;
            }

            // Only pending requests can have their action changed; approved, denied or canceled
            // ones throw.
            if (ApprovalState != ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                throw new UnwillingToPerformException(Strings.ErrorCantProcessProcessedRequest);
            }

            var modificationApplier = new ActionToApproveModificationApplier(this);
            // The modifications are applied to the action to approve, and the resulting action is
            // used for every update that follows.
            IAdmAction action = modificationApplier.ApplyModifications(modifications);

            // The waiting command is found through adm-WaitingCommandGuid. Its request-approval
            // action holds ApprovalCommandID, which names the queued command that carries the
            // original operation.
            ICommand requestApprovalCommand = GetCommandWithRequestApprovalAction();
            if (requestApprovalCommand == null)
            {
                // NOTE: this should never happen.
                throw new UnwillingToPerformException();
            }

            var requestApprovalAction = requestApprovalCommand.Action as IAdmRequestApprovalAction3;
            if (requestApprovalAction == null)
            {
                // NOTE: this should never happen.
                throw new UnwillingToPerformException();
            }

            if (requestApprovalAction.ApprovalCommandID == null)
            {
                // NOTE: this should never happen.
                throw new UnwillingToPerformException();
            }

            // ApprovalCommandID is parsed with new Guid(string), which throws FormatException if
            // the text is not a valid GUID.
            ICommand originalActionCommand = GetCommandById(new Guid(requestApprovalAction.ApprovalCommandID));
            if (originalActionCommand == null)
            {
                // NOTE: this should never happen.
                throw new UnwillingToPerformException();
            }

            // set modified action
            originalActionCommand = Command.OverrideAction(originalActionCommand, (ICommandAction)action);

            // The descriptions are recomputed from the command that now holds the new action. This
            // runs before the queue updates and before those descriptions are copied onto this
            // request below.
            RequestApprovalAction.UpdateDescriptionOfOperationToApprove(requestApprovalAction, originalActionCommand);

            // Both commands are written back to the queue under this request's path, so later
            // processing of the request uses the edited action.
            CommandQueue.UpdateCommand(ObjectInfo.Path, requestApprovalCommand);
            CommandQueue.UpdateCommand(ObjectInfo.Path, originalActionCommand);

            // update approval request attributes
            ActionToApprove = action;

            // Display data is built from the new action and the target object of the original
            // command.
            OperationDisplayDataDto displayData = AdmApprovalRequestHelper.BuildOperationDisplayData((ICommandAction)action, originalActionCommand.TargetObject);
            AdmApprovalRequestHelper.SetDisplayData(this, displayData);

            string operationNameXml2 = AdmApprovalRequestHelper.GetOperationNameXml2((ICommandAction)action, originalActionCommand.TargetObject);
            // The second XML operation name is written directly with Put; there is no property for
            // it on this class.
            Put("adm-DescriptionOfOperationToApproveXml2", operationNameXml2);

            // Both descriptions are taken from requestApprovalAction, after
            // UpdateDescriptionOfOperationToApprove has refreshed them.
            DescriptionOfOperationToApprove = requestApprovalAction.DescriptionOfOperationToApprove;
            DescriptionOfOperationToApproveXml = requestApprovalAction.DescriptionOfOperationToApproveXml;

            // All the Put calls above stay pending on this object until SetInfo writes them out
            // together.
            SetInfo();
        }

        /// <summary>
        /// Allows the object to be cast into IModifyActionToApprove from scripts.
        /// </summary>
        public void PingIModifyActionToApprove()
        {
        }

        /// <summary>
        /// Gets the command which contains <see cref="A:IAdmAction"/> that triggered the approval request.
        /// </summary>
        /// <returns>A command containing request approval action or <see langword="null"/> if there is no waiting command.</returns>
        private ICommand GetCommandWithRequestApprovalAction()
        {
            // Returns null when the request has no waiting-command GUID attribute.
            Guid? waitingCommandId = this.GetGuidAttributeValue("adm-WaitingCommandGuid");
            if (waitingCommandId == null)
            {
                return null;
            }

            return GetCommandById(waitingCommandId.Value);
        }

        /// <summary>
        /// Gets the command by its id and returns <see langword="null"/> if the command is not found.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Command or <see langword="null"/> if it is not found.</returns>
        private ICommand GetCommandById(Guid id)
        {
            try
            {
                // A COMException from the queue lookup becomes null, so callers only see "not
                // found"; any other exception type still propagates.
                return CommandQueue.GetCommand(ObjectInfo.Path, id);
            }
            catch (COMException)
            {
                return null;
            }
        }
    }
}
