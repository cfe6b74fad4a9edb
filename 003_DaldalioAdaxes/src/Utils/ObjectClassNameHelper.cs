/*
 * Turns an object class name into the display name shown in the UI. Well-known classes map to a
 * pair of resource keys, and the caller's isLowerCase flag picks which key is read for the current
 * UI culture. Other classes take the schema's display name, or the class name itself when the
 * schema gives none. A leading "adm-" is dropped and the result is cached per class under a lock.
 * Lowercasing is applied on each call after the cache, so the cache always holds the original
 * casing and serves both kinds of request.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Contains helper methods for retrieving object class display names.
/// </summary>
public static class ObjectClassNameHelper
{
    /// <summary>
    /// Class names listed here keep their casing even when a lowercase display name is asked for.
    /// </summary>
    private static readonly HashSet<string> namesWhoseCaseCanNotBeChanged = new (StringComparer.OrdinalIgnoreCase)
    {
        "RootDSE",
    };

    /// <summary>
    /// Cache of schema-derived display names without the "adm-" prefix, in original casing; the
    /// dictionary itself is the lock object, so every read and write happens inside the lock in
    /// GetObjectClassDisplayName.
    /// </summary>
    private static readonly Dictionary<string, string> nameToDisplayName = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Each well-known class carries two resource keys, one for the normal form and one for the
    /// lowercase form; these classes never reach the schema or the cache.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, CaseAwareDisplayNameKey> wellKnownDisplayNamesTranslationsKeys =
        new Dictionary<string, CaseAwareDisplayNameKey>(StringComparer.OrdinalIgnoreCase)
        {
            ["organizationalUnit"] = new ("TypeOrganizationalUnit", "TypeOrganizationalUnitLowercase"),
            ["container"] = new ("TypeContainer", "TypeContainerLowercase"),
            ["user"] = new ("TypeUser", "TypeUserLowercase"),
            ["computer"] = new ("TypeComputer", "TypeComputerLowercase"),
            ["group"] = new ("TypeGroup", "TypeGroupLowercase"),
            ["domainDns"] = new ("TypeDomain", "TypeDomainLowercase"),
            ["contact"] = new ("TypeContact", "TypeContactLowercase"),
            ["adm-RoomMailbox"] = new ("TypeRoomMailbox", "TypeRoomMailboxLowercase"),
            ["adm-EquipmentMailbox"] = new ("TypeEquipmentMailbox", "TypeEquipmentMailboxLowercase"),
            ["adm-LinkedMailbox"] = new ("TypeLinkedMailbox", "TypeLinkedMailboxLowercase"),
            ["adm-PublicFolderMailbox"] = new ("TypePublicFolderMailbox", "TypePublicFolderMailboxLowercase"),
            ["adm-SystemMailbox"] = new ("TypeSystemMailboxLowercase", "TypeSystemMailboxLowercase"),
            ["printQueue"] = new ("TypePrinter", "TypePrinterLowercase"),
            ["msDS-ManagedServiceAccount"] = new ("TypeManagedServiceAccount", "TypeManagedServiceAccountLowercase"),
            ["msDS-GroupManagedServiceAccount"] = new (
                "TypeGroupManagedServiceAccount",
                "TypeGroupManagedServiceAccountLowercase"),
            ["msDS-DelegatedManagedServiceAccount"] = new (
                "TypeDelegatedManagedServiceAccount",
                "TypeDelegatedManagedServiceAccountLowercase"),
            ["adm-Report"] = new ("TypeReport", "TypeReportLowercase"),
            ["adm-Role"] = new ("TypeRole", "TypeRoleLowercase"),
            ["adm-BusinessRule"] = new ("TypeBusinessRule", "TypeBusinessRuleLowercase"),
            ["adm-BusinessUnit"] = new ("TypeBusinessUnit", "TypeBusinessUnitLowercase"),
            ["adm-ApprovalRequest"] = new ("TypeApprovalRequest", "TypeApprovalRequestLowercase"),
            ["adm-ManagedDomain"] = new ("TypeManagedDomain", "TypeManagedDomainLowercase"),
            ["adm-WebUITypeConfiguration"] = new ("TypeWebUiTypeConfiguration", "TypeWebUiTypeConfigurationLowercase"),
            ["adm-O365Tenant"] = new ("MicrosoftTenant", "MicrosoftTenantLowerCase"),
            ["adm-ReportOverview"] = new ("TypeReportOverview", "TypeReportOverviewLowercase"),
            ["adm-ReportScheduledTask"] = new ("TypeReportScheduledTask", "TypeReportScheduledTaskLowercase"),
            ["adm-PropertyPattern"] = new ("TypePropertyPattern", "TypePropertyPatternLowercase"),
            ["adm-CustomCommand"] = new ("TypeCustomCommand", "TypeCustomCommandLowercase"),
            ["adm-ScheduledTask"] = new ("TypeScheduledTask", "TypeScheduledTaskLowercase"),
            ["adm-PasswordSelfServicePolicy"] = new (
                "TypePasswordSelfServicePolicy",
                "TypePasswordSelfServicePolicyLowercase"),
        };

    /// <summary>
    /// Gets the display name for the specified object class.
    /// </summary>
    /// <param name="objectClass">The name of the object class whose name in UI should be returned.</param>
    /// <param name="schema">High-level representation of Active Directory schema in terms of <see cref="IServiceDirectorySchema"/>.</param>
    /// <param name="isLowerCase">If set to <c>true</c> the displayName should be in lower case (unless this is inappropriate).</param>
    /// <returns>The display name for the specified object class, for example, "user" for user class.</returns>
    public static string GetObjectClassDisplayName(string objectClass, IServiceDirectorySchema schema, bool isLowerCase = false)
    {
        // The lookup ignores case, so "User" and "user" hit the same entry; a null objectClass
        // makes this lookup throw ArgumentNullException.
        if (wellKnownDisplayNamesTranslationsKeys.TryGetValue(objectClass, out var caseAwareDisplayNameKey))
        {
            string translationKey = isLowerCase
                ? caseAwareDisplayNameKey.LowercaseDisplayNameKey
                : caseAwareDisplayNameKey.DisplayNameKey;

            return AdsiStrings.ResourceManager.GetString(translationKey, CultureInfo.CurrentUICulture);
        }

        string displayName;

        // The lock spans the cache check, the schema query and the store, so only one caller at a
        // time queries the schema and writes the cache.
        lock (nameToDisplayName)
        {
            // A cache hit still needs lowercasing per call, because the stored value keeps its
            // original casing.
            if (nameToDisplayName.TryGetValue(objectClass, out displayName))
            {
                if (isLowerCase)
                {
                    displayName = ToLowerCase(objectClass, displayName);
                }

                return displayName;
            }

            // Null comes back only for a null schema or an empty class name; nothing is cached
            // then, so a later call that passes a schema can still fill the entry.
            displayName = GetObjectClassAdminDisplayName(objectClass, schema);

            if (displayName == null)
                return null;

            if (displayName.StartsWith("adm-", StringComparison.OrdinalIgnoreCase))
            {
                // Removes the four-character prefix matched ignoring case, for example "adm-Foo"
                // becomes "Foo".
                displayName = displayName.Substring(4);
            }

            // Stored before lowercasing, so a later call without isLowerCase gets the original
            // casing.
            nameToDisplayName[objectClass] = displayName;

            if (isLowerCase)
            {
                displayName = ToLowerCase(objectClass, displayName);
            }
        }

        return displayName;
    }

    /// <summary>
    /// Prefers the schema's display name, and when the class is missing or its display name is
    /// empty falls back to the class name itself.
    /// </summary>
    private static string GetObjectClassAdminDisplayName(string objectClass, IServiceDirectorySchema schema)
    {
        if (schema == null || string.IsNullOrEmpty(objectClass))
            return null;

        ObjectClass obj = schema.TryGetObjectClass(objectClass);

        if (obj != null)
        {
            string name = obj.DisplayName;

            if (!string.IsNullOrEmpty(name))
                return name;
        }

        // It's safe to return the class name when the class is not found:
        // - printQueue, user, and computer classes are defined in Active Directory schema by default.
        // - msDS-ManagedServiceAccount is defined in Active Directory schema since Windows Server 2008 R2.
        // - Exchange classes are defined in Active Directory schema when the corresponding feature is installed.
        return objectClass;
    }

    /// <summary>
    /// A single-word name only gets its first character lowered, keeping camel case, for example
    /// "PrintQueue" becomes "printQueue"; a name with inner spaces is lowered whole, for example
    /// "Managed Service Account" becomes "managed service account".
    /// </summary>
    private static string ToLowerCase(string objectClass, string displayName)
    {
        if (displayName.IsNullOrEmpty() || objectClass.IsNullOrEmpty() || namesWhoseCaseCanNotBeChanged.Contains(objectClass))
        {
            return displayName;
        }

        // Determine whether camel notation is used or not.
        if (!displayName.Trim().Any(char.IsWhiteSpace))
        {
            char firstChar = displayName[0];

            // Already starting lowercase means nothing needs changing, which also keeps a class
            // name returned as its own display name intact.
            if (char.IsLower(firstChar))
                return displayName;

            return char.ToLowerInvariant(firstChar) + displayName.Substring(1);
        }

        return displayName.ToLowerInvariant();
    }

    /// <summary>
    /// Holds the normal and the lowercase resource key for one well-known class.
    /// </summary>
    private class CaseAwareDisplayNameKey
    {
        public CaseAwareDisplayNameKey(string displayNameKey, string lowercaseDisplayNameKey)
        {
            DisplayNameKey = displayNameKey;
            LowercaseDisplayNameKey = lowercaseDisplayNameKey;
        }

        public string DisplayNameKey { get; }

        public string LowercaseDisplayNameKey { get; }
    }
}
