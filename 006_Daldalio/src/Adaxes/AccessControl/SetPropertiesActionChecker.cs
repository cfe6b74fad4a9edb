/*
 * Decides, before a set-properties, create or password command runs, whether the caller's access
 * token holds the directory rights it needs; otherwise it fails the command with access denied,
 * "no such object" or an unwilling-to-perform error. Preprocess sends each command down one path:
 * creation is checked against the parent's create-child rights, root DSE or namespace-root writes
 * against extended rights mapped from attribute names, DN writes per attribute, and password reset
 * or change against one extended right. Each path fetches ObjectAccessInfo for one or more DNs
 * under a rights mask and tests the result. Failures are recorded on the command, not thrown, and
 * some helpers signal them by returning null or 0, so callers check the command state or the
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Utils;
using ADSTYPEENUM = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM;

namespace Daldalio.Adaxes.AccessControl;

/// <summary>
/// Keeps no instance state; every helper is static and reports failure only by marking the command
/// through the base class's FailCommand and FailCommandWithAccessDenied.
/// </summary>
public class SetPropertiesActionChecker : BaseCommandChecker
{
    /// <summary>
    /// Win32 code converted with ComHresult.FromWin32 for every unwilling-to-perform failure below,
    /// such as unknown root DSE attributes, non-DN creation targets and unusable security
    /// descriptor values.
    /// </summary>
    private const int ErrorDsUnwillingToPerform = 8245;

    protected override bool CanCheck(ICommand command)
    {
        if (command is null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        // An action that implements both interfaces is accepted once and then gets both the
        // set-properties and the password checks in Preprocess, because those two branches are
        // independent ifs.
        return command.Action is IAdmSetPropertiesAction ||
               command.Action is IAdmResetPasswordAction;
    }

    protected override void Preprocess(ICommand command)
    {
        if (command is null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        var setPropertiesAction = command.Action as IAdmSetPropertiesAction;
        var resetPasswordAction = command.Action as IAdmResetPasswordAction;

        if (setPropertiesAction is not null)
        {
            // Creation is judged by create-child rights on the parent container rather than write
            // rights on the target.
            if (command.Action.IsOperationOfType(command.TargetObject, "create"))
            {
                ProcessCreateActionCommand(command);
            }
            else
            {
                ProcessSetPropertiesActionCommand(command);
            }
        }

        if (resetPasswordAction is not null)
        {
            // Reset maps to the force-change-password extended right and change to the
            // change-password right; any other operation type on a reset-password action passes
            // without a check here.
            if (command.Action.IsOperationOfType(command.TargetObject, "reset password"))
            {
                CheckModifyPasswordRights(command, ExtendedRights.UserForceChangePassword);
            }
            else if (command.Action.IsOperationOfType(command.TargetObject, "change password"))
            {
                CheckModifyPasswordRights(command, ExtendedRights.UserChangePassword);
            }
        }
    }

    protected override void Postprocess(ICommand command)
    {
    }

    /// <summary>
    /// Names skipped by the per-attribute loop in ProcessModifyingDirectoryObject; the set ignores
    /// case, so "ADM-APPROVALSTATE" also matches.
    /// </summary>
    private static readonly HashSet<string> approvalRequestAttributeNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "adm-ApprovalState", "adm-DenialOrCancelingReason", "adm-ProcessedByGuid",
        "adm-ProcessedByObjectDomain", "adm-ApprovalRequestData", "adm-ApprovalRequestProcessingTime"
    };

    private static void ProcessSetPropertiesActionCommand(ICommand command)
    {
        IAdmObject targetObject = command.TargetObject.AsNonPipelined();

        // Path types other than these three are denied at once, before either the root DSE branch
        // or the DN branch can run.
        if (targetObject.ObjectInfo.Path.PathType != AdsPathType.RootDse &&
            targetObject.ObjectInfo.Path.PathType != AdsPathType.NamespaceRoot &&
            targetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
        {
            FailCommandWithAccessDenied(command);
            return;
        }

        if (targetObject.ObjectInfo.Path.PathType == AdsPathType.RootDse ||
            targetObject.ObjectInfo.Path.PathType == AdsPathType.NamespaceRoot)
        {
            ProcessModifyingRootDse(command);
            return;
        }

        ProcessModifyingDirectoryObject(command);
    }

    private static void ProcessModifyingRootDse(ICommand command)
    {
        var action = (IAdmSetPropertiesAction)command.Action;
        IAdmObject targetObject = command.TargetObject.AsNonPipelined();
        // A mutable list is needed so that specially handled names can be removed before the
        // remaining ones are mapped to extended rights.
        List<string> allowedAttributeNames = GetAttributeNames(action.PropertyList);

        if (allowedAttributeNames.Count == 0)
        {
            return;
        }

        try
        {
            // Iterates backwards so RemoveAt(i) never shifts an entry not yet visited; e.g. with
            // [a, adm-CleanUpOnShutdown, b], index 2 is read first, then index 1 is removed, and
            // index 0 is still read next.
            for (int i = allowedAttributeNames.Count - 1; i >= 0; i--)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                        allowedAttributeNames[i], "adm-CleanUpOnShutdown"))
                {
                    if (!CanCleanUpOnShutdown(command.ClientContext))
                    {
                        FailCommandWithAccessDenied(command);
                        return;
                    }

                    allowedAttributeNames.RemoveAt(i);
                }
                else if (
                    StringComparer.OrdinalIgnoreCase.Equals(allowedAttributeNames[i],
                        "adm-RequestAuthorization") ||
                    StringComparer.OrdinalIgnoreCase.Equals(allowedAttributeNames[i],
                        "adm-BackupCredentials"))
                {
                    // Both names require configuration-set administrator membership; unlike
                    // adm-CleanUpOnShutdown there is no fallback to LocalSystem or local
                    // administrators.
                    if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(command.ClientContext.AccessToken))
                    {
                        FailCommandWithAccessDenied(command);
                        return;
                    }

                    allowedAttributeNames.RemoveAt(i);
                }
            }

            // If every name was one of the specially handled ones, nothing is left to map and the
            // command proceeds.
            if (allowedAttributeNames.Count == 0)
            {
                return;
            }

            Dictionary<DN, List<Guid>> desiredExtendedRights =
                GetDesiredExtendedRights(targetObject, allowedAttributeNames, command);

            // Null means GetDesiredExtendedRights has already failed the command on a name it
            // could not map.
            if (desiredExtendedRights is null)
            {
                return;
            }

            // A single fetch covers every distinct DN; a DN absent from the returned dictionary is
            // treated as no access at all.
            Dictionary<DN, ObjectAccessInfo> accessInfo = ObjectAccessInfoFetcher.GetAccessInfo(
                ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server),
                desiredExtendedRights.Keys,
                command.ClientContext.AccessToken,
                ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);

            foreach (KeyValuePair<DN, List<Guid>> desiredExtendedRight in desiredExtendedRights)
            {
                if (!accessInfo.TryGetValue(desiredExtendedRight.Key, out ObjectAccessInfo objAccessInfo))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }

                // Every right requested on a DN must be granted; the first missing one denies the
                // whole command.
                foreach (Guid extendedRight in desiredExtendedRight.Value)
                {
                    if (!objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(extendedRight))
                    {
                        FailCommandWithAccessDenied(command);
                        return;
                    }
                }
            }
        }
        catch (COMException e)
        {
            // A COM error while reading root DSE values or fetching access info becomes an
            // unwilling-to-perform exception, built with the caught exception passed in.
            throw new ComExceptionBuilder(
                ComHresult.FromWin32(ErrorDsUnwillingToPerform), e).CreateException();
        }
    }

    /// <summary>
    /// Maps each root DSE operational attribute to the object whose security descriptor guards it
    /// and to the extended right needed there, grouping rights by DN. Most names resolve to the
    /// object named by dsServiceName; schemaUpdateNow uses the schema naming context. Example:
    /// updateCachedMemberships plus doGarbageCollection yield one dsServiceName key holding two
    /// GUIDs.
    /// </summary>
    private static Dictionary<DN, List<Guid>> GetDesiredExtendedRights(IAdmObject targetObject,
        List<string> attributeNames, ICommand command)
    {
        var desiredExtendedRights = new Dictionary<DN, List<Guid>>();

        foreach (string attributeName in attributeNames)
        {
            DN dn = null;
            Guid extendedRight = Guid.Empty;

            if (StringComparer.OrdinalIgnoreCase.Equals(
                    "updateCachedMemberships", attributeName))
            {
                dn = new DN((string)targetObject.Get("dsServiceName"));
                extendedRight = ExtendedRights.RefreshGroupCache;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("checkPhantoms", attributeName))
            {
                dn = new DN((string)targetObject.Get("dsServiceName"));
                extendedRight = ExtendedRights.DSCheckStalePhantoms;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("fixupInheritance", attributeName))
            {
                dn = new DN((string)targetObject.Get("dsServiceName"));
                extendedRight = ExtendedRights.RecalculateSecurityInheritance;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("schemaUpdateNow", attributeName))
            {
                dn = new DN((string)targetObject.Get("schemaNamingContext"));
                extendedRight = ExtendedRights.UpdateSchemaCache;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("recalcHierarchy", attributeName))
            {
                dn = new DN((string)targetObject.Get("dsServiceName"));
                extendedRight = ExtendedRights.RecalculateHierarchy;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("doGarbageCollection", attributeName))
            {
                dn = new DN((string)targetObject.Get("dsServiceName"));
                extendedRight = ExtendedRights.DoGarbageCollection;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("enableOptionalFeature", attributeName))
            {
                dn = new DN((string)targetObject.Get("configurationNamingContext"));
                // Extends the configuration naming context DN with cn=Partitions, so the
                // optional-feature right is checked on that container rather than on the naming
                // context itself.
                dn.AddLeaf("cn=Partitions");
                extendedRight = ExtendedRights.ManageOptionalFeatures;
            }
            else
            {
                // Names not listed above may be FSMO role "become" attributes; the role object's
                // DN is resolved against the server named in the root DSE path.
                FsmoRoleInfo roleInfo = FsmoRoleInfo.GetRoleInfoByBecomeAttribute(attributeName);
                if (roleInfo is not null)
                {
                    string server = targetObject.ObjectInfo.Path.Server;
                    dn = new DN(roleInfo.GetRoleObjectDN(server));
                    extendedRight = roleInfo.BecomeOwnerExtendedRight;
                }
            }

            // A name that matched nothing leaves dn null, and the whole command fails, so one
            // unsupported attribute rejects all the others with it.
            if (dn is null || extendedRight == Guid.Empty)
            {
                FailCommand(command, new ComExceptionBuilder(ComHresult.FromWin32(
                                         ErrorDsUnwillingToPerform))
                    .CreateException());
                return null;
            }

            // Duplicate attribute names add the same GUID twice under one DN, and the check loop
            // then tests it twice.
            if (!desiredExtendedRights.TryGetValue(dn, out List<Guid> extendedRights))
            {
                extendedRights = new List<Guid>();
                desiredExtendedRights.Add(dn, extendedRights);
            }

            extendedRights.Add(extendedRight);
        }

        return desiredExtendedRights;
    }

    /// <summary>
    /// Fetches access info for the target DN once, with the combined mask from
    /// GetDesiredRightsForSetProperties, then walks the attributes in property-list order and stops
    /// at the first one the caller may not write.
    /// </summary>
    private static void ProcessModifyingDirectoryObject(ICommand command)
    {
        var action = (IAdmSetPropertiesAction)command.Action;
        IAdmObject targetObject = command.TargetObject.AsNonPipelined();

        var dn = new DN(targetObject.ObjectInfo.Path.DN);
        IDirectoryServerInfo serverInfo =
            ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
        ADS_RIGHTS_ENUM desiredRights = GetDesiredRightsForSetProperties(action, command);

        // GetDesiredRightsForSetProperties fails the command and returns 0 for an unusable
        // security descriptor value; returning here avoids fetching access with that empty mask.
        if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
        {
            return;
        }

        if (!ObjectAccessInfoFetcher.GetAccessInfo(serverInfo,
                new[] { dn },
                command.ClientContext.AccessToken,
                desiredRights)
            .TryGetValue(dn, out ObjectAccessInfo objectAccessInfo))
        {
            // With no access info, the target is probed so that a missing object reports "no such
            // object" instead of access denied.
            if (!AdsiHelper.IsAlive(targetObject))
            {
                DirectoryComException exception =
                    new NoSuchObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException();
                FailCommand(command, exception);
            }
            else
            {
                FailCommandWithAccessDenied(command);
            }

            return;
        }

        IEnumerable<string> attributeNames = GetAttributeNames(action.PropertyList);

        foreach (string attributeName in attributeNames)
        {
            // Approval-request attributes bypass every write check in this loop.
            if (approvalRequestAttributeNames.Contains(attributeName))
            {
                continue;
            }

            StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;
            // On objects other than managed domains, a password write needs only the
            // force-change-password right, not write-property on unicodePwd; a managed domain's
            // unicodePwd matches none of the special branches and falls to the generic check in
            // the final branch.
            if (stringComparer.Equals(attributeName, "unicodePwd") &&
                objectAccessInfo.SecurableObject.ObjectClassSchemaGuid != ObjectClassGuids.AdmManagedDomain)
            {
                if (objectAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(
                        ExtendedRights.UserForceChangePassword))
                {
                    continue;
                }

                FailCommandWithAccessDenied(command);
                return;
            }
            else if (stringComparer.Equals(attributeName, "ntSecurityDescriptor"))
            {
                // Each part of the descriptor is checked only if
                // GetDesiredRightsForSecurityDescriptor put its right in the mask; e.g. a
                // descriptor with only a DACL present sets WRITE_DAC, so only WriteDalc is tested.
                // No write-property check is made on ntSecurityDescriptor itself.
                if ((desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER) == ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER &&
                    !AccessControlHelper.IsRightGranted(objectAccessInfo.WriteOwner))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }

                if ((desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC) == ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC &&
                    !AccessControlHelper.IsRightGranted(objectAccessInfo.WriteDalc))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }

                if ((desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY) ==
                    ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY &&
                    !AccessControlHelper.IsRightGranted(objectAccessInfo.AccessSacl))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }
            }
            else if (stringComparer.Equals(attributeName, "adm-GroupMembershipUpdateNow") &&
                     AdmPropertyList.IsEntryInCache(action.PropertyList, "adm-GroupMembershipRulesXml"))
            {
                // The trigger attribute is exempt only when the same change also writes
                // adm-GroupMembershipRulesXml, which gets the generic check in its own iteration;
                // on its own it falls to the final branch.
                continue;
            }
            else if (stringComparer.Equals(attributeName, "pwdLastSet"))
            {
                // pwdLastSet passes with either the force-change-password extended right or
                // ordinary write permission on the attribute.
                if (!objectAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights
                        .UserForceChangePassword) &&
                    !AccessControlHelper.CanPropertyBeWritten(attributeName, objectAccessInfo))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }
            }
            else
            {
                if (!AccessControlHelper.CanPropertyBeWritten(attributeName, objectAccessInfo))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }

                // SAML settings must first pass the attribute write check; then non-administrators
                // may only store values equal to settings already present.
                if (stringComparer.Equals(attributeName, "adm-WebUISignInSamlSettings"))
                {
                    bool isAdmin =
                        AdmConfigurationSetAdmistratorManager.IsAdministrator(command.ClientContext.AccessToken);
                    IADsPropertyEntry entry =
                        (IADsPropertyEntry)((IADsPropertyList)action.PropertyList)
                        .Item("adm-WebUISignInSamlSettings");
                    if (!isAdmin && !AreSamlSettingsAllowedToBeChangedByNonAdmin(entry))
                    {
                        FailCommandWithAccessDenied(command);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grants the flag to configuration-set administrators, to LocalSystem, or to a user whose own
    /// SID or parent-group SID appears among the local Administrators members of this computer.
    /// </summary>
    private static bool CanCleanUpOnShutdown(ClientContext context)
    {
        if (AdmConfigurationSetAdmistratorManager.IsAdministrator(context.AccessToken))
        {
            return true;
        }

        if (context.AccessToken.UserSid.IsWellKnown(WellKnownSidType.LocalSystemSid))
        {
            return true;
        }

        // The group lookup uses this computer's DNS domain, not the domain of the target object.
        string domain =
            SafeNativeMethods.GetComputerDomainName(SafeNativeMethods.GetComputerName(
                ComputerNameFormat.DnsFullyQualified));
        ICollection<Sid> localAdministrators = SafeNativeMethods.GetLocalAdministratorMembers();
        IList<Sid> parentGroups;
        try
        {
            // Parent groups are first resolved over LDAP for the user's SID; the searcher is
            // disposed before comparison starts.
            using (var directorySearcher = new LdapGroupMembershipHelper(domain, null))
            {
                parentGroups = directorySearcher.GetParentGroups(context.AccessToken.UserSid);
            }
        }
        catch (COMException)
        {
            // When the LDAP lookup throws a COM error, groups come from the access token instead:
            // global and universal groups first, then local groups for the domain.
            parentGroups = new List<Sid>();
            foreach (Sid sid in context.AccessToken.BuildGlobalAndUniversalGroups())
            {
                parentGroups.Add(sid);
            }

            try
            {
                // An InvalidDomainException from this call keeps only the global and universal
                // groups collected above.
                foreach (Sid sid in context.AccessToken.BuildLocalGroupsForDomain(domain))
                {
                    // Fully qualified builtin SIDs are rewrapped as plain Sid objects built from
                    // their SecurityIdentifier before being compared with the local administrator
                    // members.
                    parentGroups.Add(sid is FullQualifiedBuiltinSid
                        ? new Sid(sid.SecurityIdentifier)
                        : sid);
                }
            }
            catch (InvalidDomainException)
            {
            }
        }

        // The user's own SID goes first, so a user listed directly among the local administrators
        // also matches.
        var userGroups = new List<Sid>(parentGroups.Count + 1);
        userGroups.Add(context.AccessToken.UserSid);
        userGroups.AddRange(parentGroups);

        // Any match between a local administrator member and the user or one of the user's groups
        // grants the flag; with no match the result is false.
        foreach (Sid localAdministrator in localAdministrators)
        {
            foreach (Sid userSid in userGroups)
            {
                if (localAdministrator.Equals(userSid))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// WRITE_PROP is always requested first. When ntSecurityDescriptor is present, its rights are
    /// OR-ed into the mask, so WRITE_PROP and CONTROL_ACCESS are kept alongside, for example,
    /// WRITE_OWNER|WRITE_DAC. The per-attribute checks for unicodePwd and other attributes then
    /// read from access info fetched with all those rights.
    /// </summary>
    private static ADS_RIGHTS_ENUM GetDesiredRightsForSetProperties(IAdmSetPropertiesAction action,
        ICommand command)
    {
        var rights = ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;

        if (AdmPropertyList.IsEntryInCache(action.PropertyList, "unicodePwd"))
        {
            // Control access is needed so that the force-change-password extended right can be
            // read from the fetched info.
            rights |= ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS;
        }

        if (AdmPropertyList.IsEntryInCache(action.PropertyList, "ntSecurityDescriptor"))
        {
            rights |= GetDesiredRightsForSecurityDescriptor(
                (IADsPropertyEntry)((IADsPropertyList)action.PropertyList).Item("ntSecurityDescriptor"),
                command);

            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
            {
                // Returning 0 with the command already failed lets the caller detect the failure
                // through command state.
                return 0;
            }
        }

        return rights;
    }

    /// <summary>
    /// Accepts only an update control code with exactly one value, given either as an
    /// IADsSecurityDescriptor or in binary form; any other case fails the command with
    /// unwilling-to-perform and returns 0. The result holds only rights for the parts actually
    /// present.
    /// </summary>
    private static ADS_RIGHTS_ENUM GetDesiredRightsForSecurityDescriptor(IADsPropertyEntry entry,
        ICommand command)
    {
        if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
        {
            DirectoryComException exception = new ComExceptionBuilder(
                ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
            FailCommand(command, exception);
            return 0;
        }

        IADsSecurityDescriptor securityDescriptor = null;
        if (entry.ADsType == ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR)
        {
            IADsSecurityDescriptor[] values = AdsPropertyEntry.ExtractRawValues<IADsSecurityDescriptor>(entry, false);
            if (values.Length != 1)
            {
                DirectoryComException exception = new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
                FailCommand(command, exception);
                return 0;
            }

            securityDescriptor = values[0];
        }
        else if (entry.ADsType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
        {
            byte[][] values = AdsPropertyEntry.ExtractRawValues<byte[]>(entry, false);
            if (values.Length != 1)
            {
                DirectoryComException exception = new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
                FailCommand(command, exception);
                return 0;
            }

            try
            {
                // A conversion that throws either of the two caught exception types leaves
                // securityDescriptor null, which the check below turns into a failure.
                securityDescriptor =
                    SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(values[0]);
            }
            catch (ArgumentException)
            {
            }
            catch (COMException)
            {
            }

            if (securityDescriptor is null)
            {
                DirectoryComException exception = new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
                FailCommand(command, exception);
                return 0;
            }
        }
        else
        {
            DirectoryComException exception = new ComExceptionBuilder(
                ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
            FailCommand(command, exception);
            return 0;
        }

        ADS_RIGHTS_ENUM rights = 0;

        // An owner or group needs WRITE_OWNER, while the DACL and SACL rights follow the present
        // flags in Control; e.g. an owner plus a present DACL yields WRITE_OWNER|WRITE_DAC.
        if (securityDescriptor.Owner is not null || securityDescriptor.Group is not null)
        {
            rights |= ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER;
        }

        if ((securityDescriptor.Control & SECURITY_DESCRIPTOR_CONTROL.SE_DACL_PRESENT) ==
            SECURITY_DESCRIPTOR_CONTROL.SE_DACL_PRESENT)
        {
            rights |= ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC;
        }

        if ((securityDescriptor.Control & SECURITY_DESCRIPTOR_CONTROL.SE_SACL_PRESENT) ==
            SECURITY_DESCRIPTOR_CONTROL.SE_SACL_PRESENT)
        {
            rights |= ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY;
        }

        return rights;
    }

    /// <summary>
    /// Reads entry names in list order, keeping duplicates; an empty property list yields an empty
    /// result, which ProcessModifyingRootDse treats as nothing to check.
    /// </summary>
    private static List<string> GetAttributeNames(IAdmPropertyList propertyList)
    {
        var result = new List<string>(((IADsPropertyList)propertyList).PropertyCount);

        for (int attrCount = 0; attrCount < ((IADsPropertyList)propertyList).PropertyCount; attrCount++)
        {
            var entry = (IADsPropertyEntry)((IADsPropertyList)propertyList).Item(attrCount);
            result.Add(entry.Name);
        }

        return result;
    }

    /// <summary>
    /// Creation needs a DN path with a resolvable parent; rights are fetched on the parent with
    /// CREATE_CHILD, and CanObjectBeCreated then decides using that info and the target object.
    /// </summary>
    private static void ProcessCreateActionCommand(ICommand command)
    {
        IAdmObject targetObject = command.TargetObject.AsNonPipelined();
        if (targetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
        {
            DirectoryComException exception = new ComExceptionBuilder(
                ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
            FailCommand(command, exception);
            return;
        }

        AdsPath parentPath = AdsiHelper.GetObjectParent(command.TargetObject.ObjectInfo.Path);
        if (parentPath == (AdsPath)null)
        {
            DirectoryComException exception = new ComExceptionBuilder(
                ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
            FailCommand(command, exception);
            return;
        }

        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(parentPath.Server);
        var dn = new DN(parentPath.DN);

        if (!ObjectAccessInfoFetcher.GetAccessInfo(serverInfo,
                    new[] { dn },
                    command.ClientContext.AccessToken,
                    ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD)
                .TryGetValue(dn, out ObjectAccessInfo objectAccessInfo))
        {
            // The parent's existence decides between "no such object" naming the parent path and
            // access denied.
            if (!AdsiHelper.DoesObjectExist(parentPath))
            {
                DirectoryComException exception = new NoSuchObjectExceptionBuilder(parentPath).CreateException();
                FailCommand(command, exception);
            }
            else
            {
                FailCommandWithAccessDenied(command);
            }

            return;
        }

        if (!AccessControlHelper.CanObjectBeCreated(objectAccessInfo, targetObject))
        {
            FailCommandWithAccessDenied(command);
            return;
        }

        var action = (IAdmSetPropertiesAction)command.Action;
        var propertyList = (AdmPropertyList)action.PropertyList;

        // Unlike modification, creation applies the SAML rule without a prior per-attribute write
        // check.
        if (propertyList.ContainsEntry("adm-WebUISignInSamlSettings"))
        {
            bool isAdmin = AdmConfigurationSetAdmistratorManager.IsAdministrator(command.ClientContext.AccessToken);
            var entry = (IADsPropertyEntry)propertyList.Item("adm-WebUISignInSamlSettings");
            if (!isAdmin && !AreSamlSettingsAllowedToBeChangedByNonAdmin(entry))
            {
                FailCommandWithAccessDenied(command);
            }
        }
    }

    /// <summary>
    /// Fetches control-access info on the target and requires the given extended right; a missing
    /// target reports "no such object" and any other lack of info reports access denied.
    /// </summary>
    private static void CheckModifyPasswordRights(ICommand command, Guid extendedRight)
    {
        IAdmObject targetObject = command.TargetObject.AsNonPipelined();
        var dn = new DN(targetObject.ObjectInfo.Path.DN);
        IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);

        if (!ObjectAccessInfoFetcher.GetAccessInfo(serverInfo,
                new[] { dn },
                command.ClientContext.AccessToken,
                ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS)
            .TryGetValue(dn, out ObjectAccessInfo objectAccessInfo))
        {
            if (!AdsiHelper.IsAlive(targetObject))
            {
                FailCommand(command,
                    new NoSuchObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException());
            }
            else
            {
                FailCommandWithAccessDenied(command);
            }

            return;
        }

        if (!objectAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(extendedRight))
        {
            FailCommandWithAccessDenied(command);
        }
    }

    /// <summary>
    /// Clear and delete are always allowed, and so is a value list with no entries. Otherwise every
    /// submitted XML value must deserialize and equal, by AreSamlSettingsEqual, some settings
    /// already stored on a direct child of the web UI configuration container.
    /// </summary>
    private static bool AreSamlSettingsAllowedToBeChangedByNonAdmin(IADsPropertyEntry propertyEntry)
    {
        if (propertyEntry.ControlCode ==
            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
            propertyEntry.ControlCode ==
            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
        {
            return true;
        }

        string[] samlSettingsXmlArray = AdsPropertyEntry.ExtractRawValues<string>(propertyEntry);
        if (samlSettingsXmlArray.Length == 0)
        {
            return true;
        }

        // One-level search under the web UI configuration container for objects with a non-empty
        // SAML settings value.
        DirectorySearcher adminSearcher =
            DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath(
                    "WebUIConfigurationContainer"))
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .AddPropertiesToLoad("adm-WebUISignInSamlSettings")
                .Criteria(Criteria.CreateNotEmptyValue("adm-WebUISignInSamlSettings", "*"))
                .Build();

        var adminSignInSamlSettings = new List<SignInSamlSettings>();
        foreach (AdmSearchResult result in adminSearcher)
        {
            string xml = result.GetValue<string>("adm-WebUISignInSamlSettings");
            if (!string.IsNullOrEmpty(xml))
            {
                // Stored values that are empty or fail to deserialize are skipped, so a submitted
                // value can never match them.
                try
                {
                    SignInSamlSettings settingsToCheck =
                        XmlSerializationHelper.DeserializeObjectByXmlSerializer<SignInSamlSettings>(xml);
                    adminSignInSamlSettings.Add(settingsToCheck);
                }
                catch (Exception)
                {
                }
            }
        }

        foreach (string xmlSettingsToCheck in samlSettingsXmlArray)
        {
            // A submitted value that fails to deserialize, or matches no stored settings, rejects
            // the whole change at once.
            try
            {
                SignInSamlSettings settingsToCheck =
                    XmlSerializationHelper.DeserializeObjectByXmlSerializer<SignInSamlSettings>(
                        xmlSettingsToCheck);

                bool isFound = false;
                foreach (SignInSamlSettings adminSettings in adminSignInSamlSettings)
                {
                    if (AreSamlSettingsEqual(adminSettings, settingsToCheck))
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Compares only these five fields, ordinally, so any difference in case in an ID, certificate
    /// or URL makes the settings unequal.
    /// </summary>
    private static bool AreSamlSettingsEqual(SignInSamlSettings x, SignInSamlSettings y)
    {
        return
            StringComparer.Ordinal.Equals(x.EntityId, y.EntityId) &&
            StringComparer.Ordinal.Equals(x.ProviderCertificate, y.ProviderCertificate) &&
            StringComparer.Ordinal.Equals(x.ProviderEntityId, y.ProviderEntityId) &&
            StringComparer.Ordinal.Equals(x.ProviderSignInUrl, y.ProviderSignInUrl) &&
            StringComparer.Ordinal.Equals(x.ProviderSignOutUrl, y.ProviderSignOutUrl);
    }
}
