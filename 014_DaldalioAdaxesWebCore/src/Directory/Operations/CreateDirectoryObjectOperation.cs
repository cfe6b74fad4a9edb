/*
 * Creates a directory object of the requested class inside a container, fills in default property
 * values the class needs, applies the requested modifications and then copies group memberships or
 * members onto the new object. First, EnsureOperationIsAllowed checks the host settings. Next,
 * GetOperationObjectAsync checks the class against the schema and creates the object from the
 * value of its naming attribute. ExecuteAsync then rewrites Request.Properties twice: once with
 * type-specific defaults, then with copied M365 licenses. After that it applies them and, only on
 * success, runs the membership copies. Each membership step's outcome is folded into the parent
 * result through ChildOperationResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using OperationResultMessageType = Daldalio.Adaxes.Models.OperationExecution.OperationResultMessageType;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class CreateDirectoryObjectOperation : ModifyDirectoryObjectOperationBase<CreateDirectoryObjectRequest>
{
    private const string UserAccountControlProperty = "userAccountControl";
    private const string M365LicensesProperty = "adm-O365AccountLicenses";
    private const string AzureGroupTypeProperty = "adm-AzureGroupType";
    private const string DelegatedMsaStateProperty = "msDS-DelegatedMSAState";
    private const string DelegatedMsaObjectClass = "msDS-DelegatedManagedServiceAccount";

    /// <summary>
    /// Standard userAccountControl bits: 0x1000 is WORKSTATION_TRUST_ACCOUNT and 0x2000 is
    /// SERVER_TRUST_ACCOUNT; either one counts as an existing computer flag in
    /// IsAnyComputerFlagSet.
    /// </summary>
    private const int WorkstationTrustAccount = 0x1000;
    private const int ServerTrustAccount = 0x2000;
    private const int ComputerAccountFlags = 0x1020; // WORKSTATION_TRUST_ACCOUNT | PASSWD_NOTREQD
    /// <summary>
    /// Service accounts get only the workstation bit, without the PASSWD_NOTREQD bit (0x20) that
    /// computers receive.
    /// </summary>
    private const int ServiceAccountFlags = WorkstationTrustAccount;

    /// <summary>
    /// Both dependencies are required init-only properties, so they must be set when the operation
    /// is constructed; the getters are private to this class.
    /// </summary>
    public required IConfigurationUtils ConfigUtils { private get; init; }
    public required IEffectivePropertyPatternProvider PropertyPatternProvider { private get; init; }

    public CreateDirectoryObjectOperation(CreateDirectoryObjectRequest request)
        : base(request)
    {
    }

    /// <summary>
    /// Two checks run in order: the general Create setting through the base overload, then whether
    /// that setting permits the specific requested object type.
    /// </summary>
    protected override void EnsureOperationIsAllowed()
    {
        EnsureOperationIsAllowed(Context.HostAppOperationsSettings.Create);
        if (!Context.HostAppOperationsSettings.Create.IsAllowedFor(Request.ObjectType))
        {
            throw new ActionNotAllowedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorCreateObjectOfTypeTemplate,
                    Request.ObjectType));
        }
    }

    protected override async Task<IDirectoryObject> GetOperationObjectAsync()
    {
        string nameAttribute;
        try
        {
            // The class must exist in the schema and be structural; a missing class surfaces as an
            // InvalidRequestException carrying the schema error's message.
            var objectClass = Context.SchemaOps.GetObjectClass(Request.ObjectType, false);
            if (objectClass.Kind != ObjectClassKind.Structural)
            {
                throw new InvalidRequestException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorCreateObjectTypeNotStructural,
                    Request.ObjectType));
            }

            // The class's RDN attribute decides which requested property supplies the new object's
            // name.
            nameAttribute = objectClass.RdnAttribute.ItemName;
        }
        catch (DirectorySchemaItemNotFoundException ex)
        {
            throw new InvalidRequestException(ex.Message);
        }

        // The first modification for the RDN attribute that has at least one value wins, and its
        // first value is used; if none matches, the name stays empty and is still passed to
        // CreateHere.
        string objectName = string.Empty;
        foreach (var modification in Request.Properties)
        {
            if (nameAttribute.Equals(modification.PropertyName, StringComparison.OrdinalIgnoreCase) &&
                modification.Values.Length > 0)
            {
                objectName = (string)modification.Values[0];
                break;
            }
        }

        // The CreateIn key is resolved as a plain directory object and then viewed as a container
        // so the child can be created there.
        var container = (await GetDirectoryObjectAsync<IDirectoryObject>(Request.CreateIn))
            .As<IDirectoryContainer>();
        return container.CreateHere(objectName, Request.ObjectType);
    }

    protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
    {
        // Get just-in-time properties defined in the PP feature.
        Request.Properties = await ModificationPreparer.PrepareAsync(Request.Properties);

        // The array is copied into a List so the default-setting helpers below can append
        // modifications or edit existing ones in place.
        var propertyModifications = new List<DirectoryPropertyModificationDto>(Request.Properties);
        // Exactly one branch runs, and only for computers, the service account classes in
        // ObjectClassNames.ServiceAccountTypes, user or inetOrgPerson, or groups in Azure AD;
        // other types keep the request's properties unchanged.
        if (StringComparer.OrdinalIgnoreCase.Equals(Request.ObjectType, "computer"))
        {
            SetDefaultComputerModifications(propertyModifications);
        }
        else if (ObjectClassNames.ServiceAccountTypes.Contains(Request.ObjectType))
        {
            SetDefaultServiceAccountModification(Request.ObjectType, propertyModifications);
        }
        else if (StringComparer.OrdinalIgnoreCase.Equals(Request.ObjectType, "user") ||
            StringComparer.OrdinalIgnoreCase.Equals(Request.ObjectType, "inetOrgPerson"))
        {
            // The lambda binds the new object so the property-pattern lookup is made for this
            // object and the requested property name.
            await SetDefaultUserModificationsAsync(
                propertyModifications,
                propName => GetPropertyPatternItemAsync(obj, propName));
        }
        else if (StringComparer.OrdinalIgnoreCase.Equals(Request.ObjectType, "group") &&
            obj.DirectoryType == DirectoryType.AzureAD)
        {
            UpdateEmailForAzureADGroup(propertyModifications);
        }

        // Written back so every later step, including the license check and the modification
        // apply, works on the list with defaults added.
        Request.Properties = propertyModifications.ToArray();

        // When copying the M365 license, set the license. Otherwise, use just-in-time PP method of calculation.
        if (Request.CopyOptions?.M365Licenses is { } copyOptions)
        {
            var m365Licenses2Copy = GetM365LicensesToCopy(obj, copyOptions);
            if (m365Licenses2Copy is not null)
            {
                var m365LicensePropMod = new DirectoryPropertyModificationDto(
                    M365LicensesProperty,
                    DirectoryValueType.M365Licenses,
                    [m365Licenses2Copy]);
                if (Request.Properties is null)
                {
                    Request.Properties = [m365LicensePropMod];
                }
                else if (!Array.Exists(Request.Properties, m => StringComparer.OrdinalIgnoreCase.Equals(m.PropertyName, M365LicensesProperty)))
                {
                    Request.Properties = [.. Request.Properties, m365LicensePropMod];
                }
            }
        }

        // A failed or non-success apply returns at once, so no memberships or members are copied
        // onto an object whose properties were not written.
        OperationResult result = await ApplyModifications(obj);
        if (result.ResultType != OperationResultType.Success)
        {
            return result;
        }

        // Memberships are added one group at a time; a failure on one group does not stop the
        // rest, and each outcome is recorded under the overall result.
        if (Request.CopyOptions?.Membership is not null)
        {
            var groupsToAdd = GetGroupsMembershipToCopy(obj, Request.CopyOptions.Membership);
            foreach (var groupKey in groupsToAdd)
            {
                var addGroupResult = await AddGroupMembership(obj, groupKey);
                // A null result means the group could not be found, and that group is skipped
                // without any message.
                addGroupResult?.AddTo(result);
            }
        }

        if (Request.CopyOptions?.Members is not null)
        {
            var membersToAdd = GetMembersToCopy(obj, Request.CopyOptions.Members);
            // Copying members assumes the new object is a group, so it is viewed as
            // IDirectoryGroup before members are added.
            var group = obj.As<IDirectoryGroup>();
            foreach (var memberKey in membersToAdd)
            {
                var addMemberResult = await AddGroupMember(group, memberKey);
                addMemberResult?.AddTo(result);
            }
        }

        return result;
    }

    /// <summary>
    /// Precedence: explicit Data is returned as given; otherwise licenses are read from the
    /// CopyFrom user; with neither, or if that user is not found, null means no license
    /// modification is added.
    /// </summary>
    private M365LicensesValueDto? GetM365LicensesToCopy(
        IDirectoryObject newObject,
        CopyObjectDataDto<M365LicensesValueDto> copyData)
    {
        if (copyData.Data is not null)
        {
            return copyData.Data;
        }

        if (copyData.CopyFrom is null)
        {
            return null;
        }

        try
        {
            var userToCopy = Context.DirectoryObjectProvider.GetObject<IDirectoryUser>(copyData.CopyFrom);
            return userToCopy.GetM365LicensesToCopy(newObject);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return null;
        }
    }

    /// <summary>
    /// Explicit Data is returned unfiltered, while memberships read from the CopyFrom object pass
    /// through GetVisibleObjectIds, so groups excluded by the browsing criteria are dropped; a
    /// missing source gives an empty list.
    /// </summary>
    private IList<DirectoryObjectKey> GetGroupsMembershipToCopy(
        IDirectoryObject newObj,
        CopyObjectDataDto<DirectoryObjectKey[]> copyData)
    {
        if (copyData.Data is not null)
        {
            return copyData.Data;
        }

        if (copyData.CopyFrom is null)
        {
            return [];
        }

        try
        {
            var objToCopy = Context.DirectoryObjectProvider.GetObject(copyData.CopyFrom);
            var visibleObjects = GetVisibleObjectIds(objToCopy.GetGroupMembershipToCopy(newObj));
            return visibleObjects;
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return [];
        }
    }

    /// <summary>
    /// Returns null when the group cannot be loaded; otherwise it adds the member and wraps the
    /// result with a message naming the group, using the object path when the configuration enables
    /// it.
    /// </summary>
    private async Task<ChildOperationResult?> AddGroupMembership(
        IDirectoryObject obj,
        DirectoryObjectKey groupId)
    {
        IDirectoryGroup group;
        try
        {
            group = await Context.DirectoryObjectProvider.GetObjectAsync<IDirectoryGroup>(groupId);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return null;
        }

        var addGroupResult = await group.AddMemberAsync(obj);
        var groupName = group.BuildDisplayName(ConfigUtils.DisplayObjectPathEnabled());
        return new ChildOperationResult(
            string.Format(
                CultureInfo.CurrentCulture,
                Context.Resources.GetString("Directory.AddToGroupTemplate_Srv"),
                groupName),
            addGroupResult);
    }

    /// <summary>
    /// Same precedence as the membership copy: Data as given, otherwise visible members of the
    /// CopyFrom group, otherwise an empty list.
    /// </summary>
    private IList<DirectoryObjectKey> GetMembersToCopy(
        IDirectoryObject newObject,
        CopyObjectDataDto<DirectoryObjectKey[]> copyData)
    {
        if (copyData.Data is not null)
        {
            return copyData.Data;
        }

        if (copyData.CopyFrom is null)
        {
            return [];
        }

        try
        {
            var groupToCopy = Context.DirectoryObjectProvider.GetObject<IDirectoryGroup>(copyData.CopyFrom);
            var visibleObjects = GetVisibleObjectIds(groupToCopy.GetGroupMembersToCopy(newObject));
            return visibleObjects;
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return [];
        }
    }

    /// <summary>
    /// Mirrors AddGroupMembership from the other side: the group is fixed and each member key is
    /// resolved, with a missing member yielding null.
    /// </summary>
    private async Task<ChildOperationResult?> AddGroupMember(
        IDirectoryGroup group,
        DirectoryObjectKey memberId)
    {
        IDirectoryObject member;
        try
        {
            member = await Context.DirectoryObjectProvider.GetObjectAsync(memberId);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return null;
        }

        var addMemberResult = await group.AddMemberAsync(member);
        var memberName = member.BuildDisplayName(ConfigUtils.DisplayObjectPathEnabled());
        return new ChildOperationResult(
            string.Format(
                CultureInfo.CurrentCulture,
                Context.Resources.GetString("Directory.AddMemberTemplate_Srv"),
                memberName),
            addMemberResult);
    }

    /// <summary>
    /// Resolves GUIDs to DN keys by searching every managed domain with the common browsing
    /// criteria applied; for example, three GUIDs of which one falls outside those criteria produce
    /// two keys.
    /// </summary>
    private IList<DirectoryObjectKey> GetVisibleObjectIds(Guid[] objectIds)
    {
        // Null or empty input returns an empty list without running a search.
        if (objectIds.IsNullOrEmpty())
        {
            return [];
        }

        var searcher = Context.DirectoryObjectProvider
            .GetWellKnownObject(WellKnownDirectoryObject.ManagedDomains)
            .As<ICrossDomainSearch>()
            .FindInAllDomains();
        var criteria = Criteria.Create(objectIds, "*");
        criteria = ConfigUtils.ApplyCommonBrowsingCriteria(criteria, null);
        searcher.Criteria = criteria;
        // No attributes are requested; only each result's distinguished name is read below.
        var searchResults = searcher.ExecuteAsSearchResults(Array.Empty<string>());
        var result = new List<DirectoryObjectKey>(searchResults.Length);
        foreach (var searchResult in searchResults)
        {
            string distinguishedName = AdmSearchResultExtensions.GetObjectDN(searchResult);
            // Results without a distinguished name are skipped rather than turned into keys.
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                result.Add(new DNDirectoryObjectKey(distinguishedName));
            }
        }

        return result;
    }

    private static void SetDefaultComputerModifications(List<DirectoryPropertyModificationDto> properties)
    {
        EnsureUserAccountControlComputerFlagsSet(properties);
    }

    /// <summary>
    /// Every service account class gets the UAC flag; only the delegated MSA class also gets its
    /// state default.
    /// </summary>
    private void SetDefaultServiceAccountModification(
        string objectType,
        List<DirectoryPropertyModificationDto> properties)
    {
        EnsureUserAccountControlServiceAccountFlagsSet(properties);

        if (StringComparer.OrdinalIgnoreCase.Equals(objectType, DelegatedMsaObjectClass))
        {
            SetDefaultDelegatedMsaModifications(properties);
        }
    }

    /// <summary>
    /// Takes object modifications and if the user account control is not specified, takes the value from PP 
    /// and adds to the modifications.
    /// </summary>
    private async Task SetDefaultUserModificationsAsync(
        IList<DirectoryPropertyModificationDto> properties,
        Func<string, Task<PropertyPatternItemMergeResult>> ppItemProvider)
    {
        var userAccControlMod = properties.FirstOrDefault(
            x => x.PropertyName.Equals(UserAccountControlProperty, StringComparison.OrdinalIgnoreCase));
        // Only an absent userAccountControl modification is filled in; one that is present is left
        // as sent, even with no values.
        if (userAccControlMod is null)
        {
            int defaultUacValue = 0;
            // The property pattern's default is used only when the merged item is a default item
            // holding an int; otherwise the value is 0.
            if ((await ppItemProvider(UserAccountControlProperty))
                ?.MergedItem is DefaultPropertyPatternItemDto { DefaultValue: int ppValue })
            {
                defaultUacValue = ppValue;
            }

            userAccControlMod = new DirectoryPropertyModificationDto(UserAccountControlProperty, defaultUacValue);
            properties.Add(userAccControlMod);
        }
    }

    /// <summary>
    /// Set email to nickname when creating an AzureAD group
    /// </summary>
    private static void UpdateEmailForAzureADGroup(IList<DirectoryPropertyModificationDto> properties)
    {
        // Without a group type modification holding exactly one value, the group is treated as a
        // security group.
        AzureADGroupType type = AzureADGroupType.Security;
        var groupTypeMod = properties.FirstOrDefault(
            x => x.PropertyName.Equals(AzureGroupTypeProperty, StringComparison.OrdinalIgnoreCase));
        if (groupTypeMod is not null && groupTypeMod.Values.Length == 1)
        {
            type = (AzureADGroupType)(int)groupTypeMod.Values[0];
        }

        if (type == AzureADGroupType.Security)
        {
            var mailProperty = properties.FirstOrDefault(
                x => x.PropertyName.Equals("mail", StringComparison.OrdinalIgnoreCase));
            if (mailProperty is not null && mailProperty.Values.Length == 1)
            {
                string name = (string)mailProperty.Values[0];
                mailProperty.PropertyName = "mailNickname";
                int atIndex = name.IndexOf('@');
                if (atIndex >= 0)
                {
                    mailProperty.Values[0] = name[..atIndex];
                }
            }
        }
    }

    /// <summary>
    /// Adds modification of user account control property with flags for computer creation 
    /// (WORKSTATION_TRUST_ACCOUNT) to properties.
    /// </summary>
    private static void EnsureUserAccountControlComputerFlagsSet(List<DirectoryPropertyModificationDto> properties)
    {
        int uacIndex = properties.FindIndex(
            x => x.PropertyName.Equals(UserAccountControlProperty, StringComparison.OrdinalIgnoreCase));
        // Three cases follow: no UAC modification adds one with 0x1020, an empty one is given that
        // value, and an existing integer gets the flags merged in.
        if (uacIndex < 0)
        {
            // userAccountControl not specified
            properties.Add(new DirectoryPropertyModificationDto(
                UserAccountControlProperty,
                ComputerAccountFlags));
            return;
        }

        var uacProperty = properties[uacIndex];
        if (uacProperty.Values.IsNullOrEmpty())
        {
            uacProperty.PropertyType = DirectoryValueType.Integer;
            uacProperty.Values = [ComputerAccountFlags];
            return;
        }

        int uac;
        try
        {
            // A first value that is not a boxed int leaves the modification untouched.
            uac = (int)uacProperty.Values[0];
        }
        catch (InvalidCastException)
        {
            return;
        }

        // If a trust bit is already set in the part of the value the mask writes, the modification
        // is kept as sent.
        if (IsAnyComputerFlagSet(uac, uacProperty.Mask))
        {
            return;
        }

        // Example: value 0x200 with no mask becomes 0x1220; with mask 0x2 the mask becomes 0x1022
        // so the added bits are actually written.
        uacProperty.Values = [uac | ComputerAccountFlags];
        uacProperty.Mask = uacProperty.Mask.HasValue
            ? uacProperty.Mask | ComputerAccountFlags
            : null;
    }

    /// <summary>
    /// Add a modification of user account control property with the flags for a service account
    /// to the list of properties.
    /// </summary>
    private void EnsureUserAccountControlServiceAccountFlagsSet(
        List<DirectoryPropertyModificationDto> properties)
    {
        var uacModification = properties
            .Find(p => StringComparer.OrdinalIgnoreCase.Equals(p.PropertyName, UserAccountControlProperty));
        // An absent modification, or one with no values, leads to a new modification carrying
        // 0x1000 being appended to the list.
        if (uacModification is null || uacModification.Values.IsNullOrEmpty())
        {
            // userAccountControl property is not specified or has no value
            properties.Add(new DirectoryPropertyModificationDto(
                UserAccountControlProperty,
                ServiceAccountFlags));
            return;
        }

        int uac;
        try
        {
            uac = (int)uacModification.Values[0];
        }
        catch (InvalidCastException)
        {
            return;
        }

        // Bits outside the mask are cleared before the check, so they do not count as set; for
        // example, value 0x1000 with mask 0x2 becomes 0, gets the flag and is stored as 0x1000
        // with mask 0x1002.
        if (uacModification.Mask is not null)
        {
            uac &= uacModification.Mask.Value;
        }

        // Writes only when the flag is missing. When a mask is set, the flag is added to the mask
        // too, or it would not be written.
        if ((uac & ServiceAccountFlags) == 0)
        {
            uac |= ServiceAccountFlags;
            uacModification.Values = [uac];
            uacModification.Mask = uacModification.Mask.HasValue
                ? uacModification.Mask | ServiceAccountFlags
                : null;
        }
    }

    /// <summary>
    /// Checks whether there are any bit flags for computers in the userAccountControl property value including mask.
    /// </summary>
    private static bool IsAnyComputerFlagSet(int userAccountControlValue, int? userAccountControlMask)
    {
        // A bit counts only when it is set in the value and either there is no mask or the mask
        // includes it; value 0x1000 with mask 0x2 returns false.
        if ((userAccountControlMask is null ||
                (userAccountControlMask & WorkstationTrustAccount) != 0) &&
            (userAccountControlValue & WorkstationTrustAccount) != 0)
        {
            return true;
        }

        if ((userAccountControlMask is null ||
                (userAccountControlMask & ServerTrustAccount) != 0) &&
            (userAccountControlValue & ServerTrustAccount) != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the delegated MSA state property to the properties if it isn't defined yet.
    /// ("msDS-DelegatedMSAState" = 0)
    /// </summary>
    private static void SetDefaultDelegatedMsaModifications(
        IList<DirectoryPropertyModificationDto> properties)
    {
        // The state 0 modification is added only when the request does not already set
        // msDS-DelegatedMSAState, so a caller-supplied state wins.
        if (properties.FirstOrDefault(
            x => x.PropertyName.Equals(DelegatedMsaStateProperty, StringComparison.OrdinalIgnoreCase)) is null)
        {
            properties.Add(new DirectoryPropertyModificationDto(
                DelegatedMsaStateProperty,
                DirectoryValueType.Integer,
                [0]));
        }
    }

    /// <summary>
    /// Looks up the effective property pattern item for the given object and property; ExecuteAsync
    /// passes it to the user defaults as a bound callback.
    /// </summary>
    private Task<PropertyPatternItemMergeResult> GetPropertyPatternItemAsync(IDirectoryObject obj, string propName)
    {
        return PropertyPatternProvider.GetEffectivePropertyPatternItemAsync(obj, propName);
    }

    /// <summary>
    /// Pairs a child operation's display name with its result so the result can be nested as a
    /// message under the parent operation.
    /// </summary>
    private class ChildOperationResult(string operationName, OperationResult result)
    {
        public void AddTo(OperationResult parent)
        {
            // A clean success with no inner messages adds nothing, which keeps successful copies
            // out of the parent's message list.
            if (result.InnerMessages.Count == 0 && result.ResultType == OperationResultType.Success)
            {
                return;
            }

            // Only errors map to an error message; pending and every other result type are
            // reported as information.
            OperationResultMessageType messageType = result.ResultType switch
            {
                OperationResultType.Error => OperationResultMessageType.Error,
                OperationResultType.Pending => OperationResultMessageType.Information,
                _ => OperationResultMessageType.Information,
            };

            var innerMessages = result.InnerMessages;
            // When the child failed with an exception but has no messages, the exception is turned
            // into a message. The message goes into the child's own list, so the reason still
            // shows up in the nested entry.
            if (innerMessages.Count == 0 && result.Exception is not null)
            {
                innerMessages.Add(OperationResultMessageDto.Create(result.Exception));
            }

            // The child's messages are nested under one entry titled with the operation name and
            // added to the parent result's inner messages.
            var message = new OperationResultMessageDto(messageType, operationName, null, innerMessages);
            parent.InnerMessages.Add(message);
        }
    }
}
