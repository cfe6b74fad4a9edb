/*
 * Wraps a directory approval request object so the web layer can read its details, check who may
 * approve it, act on it and edit the operation it holds. GetApprovalRequestInfoAsync first asks
 * GetInfoAsync for a fixed batch of attributes and then reads each one through the cached-property
 * helpers, so the two lists must stay in step. Each call into the underlying request is traced on
 * entry and exit, and a COMException is traced and rethrown after
 * Context.AdsiConvert.NormalizeException converts it. Approver checks read the requestor and
 * target object. When those cannot be read, IsApproverAsync scans the user's pending approvals
 * instead. Edits to the pending operation go through ConvertModificationToPropertyList, which
 * builds a serializable property list from a DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Directory;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using ApprovalRequestInfo = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestInfo;
using ApprovalRequestState = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestState;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests
{
    /// <summary>
    /// Represents an Adaxes approval request.
    /// </summary>
    [ServiceRegistration(typeof(IApprovalRequest))]
    public class ApprovalRequest : DirectoryObject<IAdmApprovalRequest4>, IApprovalRequest
    {
        /// <summary>
        /// Parses the XML form of the operation description in GetApprovalRequestInfoAsync.
        /// </summary>
        private readonly IApprovalRequestUtils approvalRequestUtils;
        /// <summary>
        /// Detects the content type of binary attribute values so that only images are kept as
        /// description attachments.
        /// </summary>
        private readonly IMimeParser mimeParser;
        /// <summary>
        /// Wraps raw approvers info together with this object's context into the web-layer
        /// approvers object returned by GetApprovers.
        /// </summary>
        private readonly Func<IAdmRequestApproversInfo, AdmTopAdapterContext, IApprovalRequestApprovers> approvalsFactory;

        /// <summary>
        /// Initializes an instance of the <see cref="ApprovalRequest"/> class.
        /// </summary>
        /// <param name="adaptee">An Adaxes approval request to wrap.</param>
        /// <param name="context">The AdmTop adapter context.</param>
        /// <param name="approvalRequestUtils">An approval request utils.</param>
        /// <param name="mimeParser">A MIME parser.</param>
        /// <param name="approvalsFactory">Creates approval requests approvers objects.</param>
        public ApprovalRequest(
            IAdmTop adaptee, AdmTopAdapterContext context,
            IApprovalRequestUtils approvalRequestUtils,
            IMimeParser mimeParser,
            Func<IAdmRequestApproversInfo, AdmTopAdapterContext, IApprovalRequestApprovers> approvalsFactory)
            : base(adaptee, context)
        {
            this.approvalRequestUtils = approvalRequestUtils;
            this.mimeParser = mimeParser;
            this.approvalsFactory = approvalsFactory;
        }

        #region IApprovalRequest members

        /// <summary>
        /// Gets a value of a <see cref="ApprovalRequestInfo"/>.
        /// </summary>
        public async Task<ApprovalRequestInfo> GetApprovalRequestInfoAsync()
        {
            // Every attribute read below with GetCachedPropertyValue or GetCachedPropertyValues is
            // listed here. Add any new read to this array too, so the GetInfoAsync call fetches it
            // with the rest.
            var properties = new[]
            {
                "adm-ApprovalState",
                "adm-DescriptionOfOperationToApproveXml",
                "adm-DescriptionOfOperationToApprove",
                "adm-ApprovalRequestCreationTime",
                "adm-ApprovalRequestorGuid",
                "adm-ProcessedByGuid",
                "adm-DenialOrCancelingReason",
                "adm-TargetObjectGuid",
                "adm-TargetObjectParentGuid",
                "adm-TypeNamesOfOperationToApprove",
                "adm-ApprovalRequestProcessingTime",
            };

            await GetInfoAsync(properties);

            // The raw description XML is handed to approvalRequestUtils for parsing. The parsed
            // form and the plain-text description are then combined with image attachments taken
            // from the action itself.
            string descriptionXml = GetCachedPropertyValue<string>(
                "adm-DescriptionOfOperationToApproveXml", true);
            ApprovalRequestDescriptionXml descriptionXmlParsed =
                approvalRequestUtils.ParseDescriptionXml(descriptionXml);

            var descriptionText = GetCachedPropertyValue<string>(
                "adm-DescriptionOfOperationToApprove", true);
            var description =
                BuildApprovalRequestDescription(descriptionXmlParsed, descriptionText);

            // The stored integer is cast directly to the web-layer state enum, so the numeric
            // values of the two must match.
            var state = (ApprovalRequestState)
                GetCachedPropertyValue<int>("adm-ApprovalState", true);
            // When the timestamp has no specific value, the creation time becomes
            // DateTime.MinValue rather than null.
            var creationTime = GetCachedPropertyValue<TimestampDto>("adm-ApprovalRequestCreationTime",
                true).SpecificValue ?? DateTime.MinValue;
            // Unlike the creation time, the processing time stays nullable. It is null either when
            // the DTO itself is null or when its SpecificValue is null.
            var processingTime = GetCachedPropertyValue<TimestampDto?>("adm-ApprovalRequestProcessingTime",
                true)?.SpecificValue;
            var typeNamesOfOperationToApprove = GetCachedPropertyValues<string>(
                "adm-TypeNamesOfOperationToApprove", true);
            var denialOrCancelingReason = GetCachedPropertyValue<string>(
                "adm-DenialOrCancelingReason", true);
            var requestorGuid = GetCachedPropertyValue<Guid>("adm-ApprovalRequestorGuid", true);
            // The target, its parent and the processor are read as nullable GUIDs, while the
            // requestor GUID is read as a non-nullable Guid.
            var targetObjectGuid = GetCachedPropertyValue<Guid?>("adm-TargetObjectGuid", true);
            var targetObjectParentGuid = GetCachedPropertyValue<Guid?>(
                "adm-TargetObjectParentGuid", true);
            var processedByGuid = GetCachedPropertyValue<Guid?>(
                "adm-ProcessedByGuid", true);

            // The request's own GUID comes from the base object rather than from the batch of
            // properties above.
            return new ApprovalRequestInfo(GetObjectGuid(), description, state, creationTime,
                processingTime, typeNamesOfOperationToApprove, denialOrCancelingReason, requestorGuid, targetObjectGuid,
                targetObjectParentGuid, processedByGuid);
        }

        /// <summary>
        /// Determines if the specified user can approve the request.
        /// </summary>
        /// <param name="user">The user to check.</param>
        /// <returns><b>true</b> if the user in the approver list; otherwise <b>false</b>.</returns>
        public async Task<bool> IsApproverAsync(IDirectoryUser user)
        {
            // A null user fails immediately, before any directory call is made.
            if (user is null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // The user must also expose its raw directory object through IRawAdapteeProvider. Any
            // other IDirectoryUser implementation fails this cast with InvalidCastException.
            IAdmTop userAdaptee = ((IRawAdapteeProvider<IAdmTop>)user).Adaptee;
            IAdmTop? requestor;
            IAdmTop? targetObject;
            // If the requestor cannot be read, the method stops here and does not call
            // IsApproverEx. It checks the user's pending approvals through IsUserApproverHeavy
            // instead.
            try
            {
                requestor = Adaptee.Requestor;
            }
            catch (COMException)
            {
                // if can not get requestor by direct binding, check the approvals of the user
                return await IsUserApproverHeavy(user);
            }
            // Handled the same way as the requestor: a COMException here also switches to the
            // pending-approvals scan rather than failing.
            try
            {
                targetObject = Adaptee.TargetObject;
            }
            catch (COMException)
            {
                // if can not get target object by direct binding, check the approvals of the user
                return await IsUserApproverHeavy(user);
            }
            // The approvers info is cast to the second interface version because IsApproverEx,
            // which takes the requestor and target, is defined there.
            var approvers = (IAdmRequestApproversInfo2)Adaptee.GetApproversInfo();

            const string methodName = "IAdmRequestApproversInfo2.GetApproversInfo";
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
            try
            {
                // Only a COMException from this call is normalized. The result of IsApproverEx is
                // returned unchanged.
                var result = approvers.IsApproverEx(userAdaptee, requestor, targetObject);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
                return result;
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Determines if the user is the initiator of the request.
        /// </summary>
        public bool IsInitiator(IDirectoryUser user)
        {
            ExceptionHelper.ThrowIfNull(user, nameof(user));
            // The requestor GUID is read through GetPropertyValue and compared with the user's
            // GUID, so the answer is true only when they are equal.
            return GetPropertyValue<Guid>("adm-ApprovalRequestorGuid") == user.GetObjectGuid();
        }

        /// <summary>
        /// Gets a set of approver <see cref="Guid"/>s of the approval request.
        /// </summary>
        /// <returns>An array of approver <see cref="Guid"/>s of the approval request.</returns>
        public Task<Guid[]> GetApproverGuidsAsync()
        {
            // Unlike IsApproverAsync, a failure to read the requestor or target is swallowed here.
            // The null value is passed on to GetApproversEx, and there is no fallback.
            IAdmTop? requestor = null;
            try
            {
                requestor = Adaptee.Requestor;
            }
            catch (COMException) { }

            IAdmTop? targetObject = null;
            try
            {
                targetObject = Adaptee.TargetObject;
            }
            catch (COMException) { }


            // The approvers info is cast to the second interface version for GetApproversEx.
            var approvers = (IAdmRequestApproversInfo2)Adaptee.GetApproversInfo();
            const string methodName = "IAdmRequestApproversInfo2.GetApproversInfo";
            IAdmApprovers approversInfo;
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                approversInfo = approvers.GetApproversEx(requestor, targetObject);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }

            var result = new List<Guid>();
            // Count is read once before the loop, and entries are fetched by index from 0 to Count
            // − 1.
            int count = approversInfo.Count;
            for (int i = 0; i < count; ++i)
            {
                Guid objectGuid;
                // An entry whose object or GUID cannot be read is skipped, whatever the exception
                // type. For example, if Count is 4 and one entry throws, the result holds 3 GUIDs.
                try
                {
                    objectGuid = approversInfo.GetObject(i).GetObjectGuid();
                }
                catch (Exception)
                {
                    continue;
                }
                result.Add(objectGuid);
            }

            // The work above runs synchronously. The array is only wrapped in a completed task to
            // fit the async signature.
            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// Approves the request.
        /// </summary>
        /// <param name="reason">Reason of the approval. May be <b>null</b> or empty.</param>
        public void Approve(string? reason)
        {
            // Approval goes through the fourth interface version so that ApproveEx can receive the
            // reason. Deny and Cancel call the base adaptee directly. As in the other action
            // methods, only COMException is traced and normalized, and any other exception passes
            // through untouched.
            const string methodName = "IAdmApprovalRequest4.ApproveEx";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                GetAdapteeAs<IAdmApprovalRequest4>().ApproveEx(reason);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Denies approval request.
        /// </summary>
        /// <param name="reason">Reason of denial. May be <b>null</b> or empty.</param>
        public void Deny(string? reason)
        {
            const string methodName = "IAdmApprovalRequest.Deny";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                Adaptee.Deny(reason);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Cancels the approval request.
        /// </summary>
        /// <param name="reason">Reason of canceling. May be <b>null</b> or empty.</param>
        public void Cancel(string? reason)
        {
            const string methodName = "IAdmApprovalRequest.Cancel";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                Adaptee.Cancel(reason);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Initiates sending of notifications to approvers of the request.
        /// </summary>
        public void NotifyApprovers()
        {
            const string methodName = "IAdmApprovalRequest2.NotifyApprovers";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                // NotifyApprovers has the same trace-and-normalize pattern and no arguments. The
                // request's state is not checked before the call.
                Adaptee.NotifyApprovers();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Determines if the specified property of an Active Directory object can be modified
        /// when it is requested to be modified.
        /// </summary>
        /// <param name="propertyName">The name of the property to examine.</param>
        /// <param name="mask">
        /// Represents a mask used for the Boolean attributes. It can be <b>null</b> if the attribute is not
        /// the Boolean one.
        /// </param>
        /// <returns><b>true</b> if the property can be modified; otherwise, <b>false</b>.</returns>
        public bool CanModifyActionToApprove(string propertyName, int? mask)
        {
            // A null or empty property name is rejected before the adaptee is converted.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            // The adaptee is obtained as IModifyActionToApprove through GetAdapteeAs, which is
            // given a delegate that calls PingIModifyActionToApprove.
            var approvalRequestAdaptee = GetAdapteeAs<IModifyActionToApprove>(r => r.PingIModifyActionToApprove());
            const string methodName = "IModifyActionToApprove.CanModifyProperty";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                // The mask is passed through unchanged, including null for properties that are not
                // Boolean-flag attributes.
                bool result = approvalRequestAdaptee.CanModifyProperty(propertyName, mask);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
                return result;
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Modifies the action to approve according to the specified modification.
        /// </summary>
        /// <param name="propertyModification">The modification to be performed. Cannot be <b>null</b>.</param>
        public void ModifyActionToApprove(OperationItemDataDto propertyModification)
        {
            ExceptionHelper.ThrowIfNull(propertyModification, nameof(propertyModification));
            var approvalRequestAdaptee = GetAdapteeAs<IModifyActionToApprove>(r => r.PingIModifyActionToApprove());
            // The DTO is converted before the traced block, so errors raised during conversion are
            // neither traced nor normalized here.
            var propertyList = ConvertModificationToPropertyList(propertyModification);
            const string methodName = "IModifyActionToApprove.ModifyAction";
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
                approvalRequestAdaptee.ModifyAction(propertyList);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
            }
            catch (COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Gets directory object's property value of the action to approve.
        /// </summary>
        /// <param name="propertyName">The name of the property to return.</param>
        /// <returns>The property value.</returns>
        public object[] GetActionToApprovePropertyValues(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            // Only a set-properties action has a property list. For any other action, or none, the
            // method throws the property-not-in-cache exception instead of returning an empty
            // result.
            var action = Adaptee.ActionToApprove as IAdmSetPropertiesAction;
            if (action is null)
            {
                throw new PropertyNotInCacheExceptionBuilder(propertyName).CreateException();
            }
            var propertyList = action.PropertyList;

            // The entry is looked up by name, and its raw values are then turned into DTOs through
            // the context's value converter.
            var property = (IADsPropertyEntry)propertyList.Item(propertyName);
            var rawValues = AdsPropertyEntry.ExtractRawValues<object>(property, false);
            // Missing or empty values produce an empty array, and the converter is not called.
            if (rawValues.IsNullOrEmpty())
            {
                return Array.Empty<object>();
            }
            return Context.PropertyValueConverter.ToDto(property.Name, rawValues);
        }

        /// <summary>
        /// Gets approvers of the approval request.
        /// </summary>
        /// <returns>Approval request approvers.</returns>
        public IApprovalRequestApprovers GetApprovers()
        {
            IAdmRequestApproversInfo alternativeApprovers = Adaptee.GetApproversInfo();
            // Each call wraps the current approvers info through the factory, passing this
            // object's context.
            return approvalsFactory(alternativeApprovers, Context);
        }

        /// <summary>
        /// Sets approvers of the approval request. 
        /// </summary>
        /// <param name="approvers">Approval request approvers.</param>
        public void SetApprovers(IApprovalRequestApprovers approvers)
        {
            ExceptionHelper.ThrowIfNull(approvers, nameof(approvers));
            // The argument must expose its raw approvers info through IRawAdapteeProvider, or the
            // cast fails with InvalidCastException. That raw object is what gets stored on the
            // request.
            Adaptee.SetApproversInfo(((IRawAdapteeProvider<IAdmRequestApproversInfo>)approvers).Adaptee);
        }

        #endregion


        private ApprovalRequestDescription BuildApprovalRequestDescription(
            ApprovalRequestDescriptionXml descriptionXml, string? descriptionText)
        {
            // Attachments are collected from the action to approve each time a description is
            // built. Nothing is cached between calls.
            var imageAttachments = GetImageAttachments();
            return new ApprovalRequestDescription(descriptionXml, descriptionText, imageAttachments);
        }

        private Dictionary<string, byte[][]> GetImageAttachments()
        {
            // Attachments are keyed by attribute name, ignoring case. A request whose action is
            // not a set-properties action gets an empty dictionary.
            var images = new Dictionary<string, byte[][]>(StringComparer.OrdinalIgnoreCase);

            if (Adaptee.ActionToApprove is not IAdmSetPropertiesAction action)
            {
                return images;
            }

            var propertyList = action.PropertyList;
            int propertyCount = propertyList.PropertyCount;
            for (int i = 0; i < propertyCount; ++i)
            {
                var propertyItem = (IADsPropertyEntry)propertyList.Item(i);
                // Entries that are not octet strings, and entries that clear an attribute, carry
                // no image bytes, so they are skipped.
                if (propertyItem.ADsType != ADSTYPEENUM.ADSTYPE_OCTET_STRING
                    || propertyItem.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    continue;
                }

                // The attribute's schema syntax must also be octet string or NT security
                // descriptor. The entry's own type alone is not enough.
                Syntax syntax = Context.SchemaOps.GetAttributeSyntax(propertyItem.Name);
                if (syntax.AdsType.Type != ADSTYPEENUM.ADSTYPE_OCTET_STRING
                    && syntax.AdsType.Type != ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR)
                {
                    continue;
                }

                // If the values cannot be extracted from the list, the attribute is skipped.
                var propertyValues = GetPropertyValuesFromPropertyList<byte[]>(propertyList, propertyItem.Name, false);
                if (propertyValues is null)
                {
                    continue;
                }

                // Each value is kept only if the MIME parser detects image content in it. For
                // example, three values of which one is a JPEG leave a one-element array.
                propertyValues = propertyValues.Filter(value => mimeParser.Detect(value).IsImage()).ToArray();
                if (propertyValues.Length == 0)
                {
                    continue;
                }
                // Dictionary.Add throws if two entries have names that differ only by case,
                // because the comparer treats them as the same key.
                images.Add(propertyItem.Name, propertyValues);
            }
            return images;
        }

        /// <summary>
        /// Used when the requestor or target cannot be bound. It loads the user's pending approvals
        /// and returns true on the first one equal to this request's GUID, or false if none
        /// matches.
        /// </summary>
        private async Task<bool> IsUserApproverHeavy(IDirectoryUser user)
        {
            var approvalGuid = GetObjectGuid();
            var approvalsArray = await user.GetApprovalsAsync(
                ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);
            foreach (var approval in approvalsArray)
            {
                if (approvalGuid.Equals(approval))
                {
                    return true;
                }
            }
            return false;
        }

        private AdmSerializablePropertyList ConvertModificationToPropertyList(OperationItemDataDto propertyModification)
        {
            // The method returns one of three results: a clear entry, a masked integer update, or
            // a plain update of the filtered values. Each result holds exactly one property item.
            var result = new AdmSerializablePropertyList();

            // A null or empty value array becomes a clear operation with no values.
            if (propertyModification.Value.IsNullOrEmpty())
            {
                var propertyEntry = new AdsPropertyEntry(propertyModification.Property,
                    ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                    Array.Empty<object>());
                result.PutPropertyItem(propertyEntry);
                return result;
            }

            // For a masked attribute, only the first value is used. A Boolean true becomes the
            // full mask and false becomes 0. For example, with mask 2, true is stored as 2 and
            // false as 0. Any other type is converted and cast to int.
            if (propertyModification.Mask.HasValue)
            {
                int mask;
                if (propertyModification.Value[0].Type == DirectoryValueType.Boolean)
                {
                    mask = (bool)propertyModification.Value[0].Value ? propertyModification.Mask.Value : 0;
                }
                else
                {
                    mask = (int)Context.PropertyValueConverter.FromDto(propertyModification.Value[0].Value,
                        propertyModification.Value[0].Type, null);
                }
                var propertyEntry = new AdsPropertyEntry(propertyModification.Property,
                    ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { mask });
                result.PutPropertyItem(propertyEntry);
                // The mask is recorded beside the integer value so the property list carries which
                // bits the update refers to.
                result.PutPropertyItemMask(propertyModification.Property, propertyModification.Mask.Value);
                return result;
            }

            // Null values and empty strings are dropped before conversion. For example, the values
            // "a", "" and null leave only "a".
            var values = new List<object>(propertyModification.Value.Length);
            foreach (var value in propertyModification.Value)
            {
                if (value.Value is null
                    || value.Type == DirectoryValueType.String && string.IsNullOrEmpty((string)value.Value))
                {
                    continue;
                }
                values.Add(Context.PropertyValueConverter.FromDto(value.Value, value.Type, null));
            }
            // If every value was dropped, the result is a clear operation, just as for an empty
            // value array.
            if (values.Count == 0)
            {
                var propertyEntry = new AdsPropertyEntry(propertyModification.Property,
                    ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                    Array.Empty<object>());
                result.PutPropertyItem(propertyEntry);
                return result;
            }
            // The directory type of the whole entry is taken from the first converted value and
            // applied to all the values.
            var admType = AdsType.GetAdsType(values[0]);
            {
                var propertyEntry = new AdsPropertyEntry(propertyModification.Property,
                    admType.Type, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    values.ToArray());
                result.PutPropertyItem(propertyEntry);
            }
            return result;
        }
    }
}
