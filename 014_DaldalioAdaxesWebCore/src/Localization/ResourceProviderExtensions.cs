/*
 * Turns a directory object class name into a localized lowercase type name. It looks up the
 * resource key for the class, with no regard to letter case, and fetches the string from the
 * provider. Unknown classes fall back to a generic object key. When the DefiniteArticle flag is
 * set, the name is placed into an article template string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Localization;

public static class ResourceProviderExtensions
{
    /// <summary>
    /// Keys match case-insensitively, so "User" and "USER" find the same entry; "user" and
    /// "inetOrgPerson" share one resource key.
    /// </summary>
    private readonly static Dictionary<string, ObjectClassNameInfo> objectClassNames = new Dictionary<string, ObjectClassNameInfo>(StringComparer.OrdinalIgnoreCase) {
            { "computer", new ObjectClassNameInfo { LowerCase = "Directory.TypeComputerLowercase" } },
            { "contact", new ObjectClassNameInfo { LowerCase = "Directory.TypeContactLowercase" } },
            { "domainDns", new ObjectClassNameInfo { LowerCase = "Directory.TypeDomainLowercase" } },
            { "adm-EquipmentMailbox", new ObjectClassNameInfo { LowerCase = "Directory.TypeEquipmentMailboxLowercase" } },
            { "group", new ObjectClassNameInfo { LowerCase = "Directory.TypeGroupLowercase" } },
            { "adm-LinkedMailbox", new ObjectClassNameInfo { LowerCase = "Directory.TypeLinkedMailboxLowercase" } },
            { "organizationalUnit", new ObjectClassNameInfo { LowerCase = "Directory.TypeOrganizationalUnitLowercase" } },
            { "printQueue", new ObjectClassNameInfo { LowerCase = "Directory.TypePrinterLowercase" } },
            { "adm-PublicFolderMailbox", new ObjectClassNameInfo { LowerCase = "Directory.TypePublicFolderMailboxLowercase" } },
            { "adm-RoomMailbox", new ObjectClassNameInfo { LowerCase = "Directory.TypeRoomMailboxLowercase" } },
            { "adm-SystemMailbox", new ObjectClassNameInfo { LowerCase = "Directory.TypeSystemMailboxLowercase_Srv" } },
            { "user", new ObjectClassNameInfo { LowerCase = "Directory.TypeUserLowercase" } },
            { "inetOrgPerson", new ObjectClassNameInfo { LowerCase = "Directory.TypeUserLowercase" } },
            { "volume", new ObjectClassNameInfo { LowerCase = "Directory.TypeSharedFolderLowercase" } },
        };

    public static string GetObjectClassName(this IResourceProvider instance, string objectClass, GetObjectClassNameOptions options = GetObjectClassNameOptions.None)
    {
        ArgumentNullException.ThrowIfNull(instance, nameof(instance));
        // Throws for an empty class name as well as for null, before any lookup.
        ArgumentException.ThrowIfNullOrEmpty(objectClass, nameof(objectClass));

        if (!objectClassNames.TryGetValue(objectClass, out var info))
        {
            // Any class not in the table, or one whose spelling differs beyond letter case, gets
            // the generic object wording.
            info = new ObjectClassNameInfo
            {
                LowerCase = "Directory.TypeObjectLowercase"
            };
        }

        var result = instance.GetString(info.LowerCase);
        // A flags test, so DefiniteArticle works even when it is combined with other options.
        if ((options & GetObjectClassNameOptions.DefiniteArticle) != 0)
        {
            // The template's {0} placeholder receives the type name and is formatted with the
            // current culture.
            result = string.Format(CultureInfo.CurrentCulture, instance.GetString("Common.TheTemplateLowercase_Srv"), result);
        }
        return result;
    }

    private readonly struct ObjectClassNameInfo
    {
        public required string LowerCase { get; init; }
    }
}
