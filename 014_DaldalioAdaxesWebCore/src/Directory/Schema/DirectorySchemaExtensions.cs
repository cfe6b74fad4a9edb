/*
 * Extension methods that turn a schema attribute into what a property description needs: a
 * PropertyOptions flag set, a paired secondary property, an object-type list for one multi-valued
 * attribute, and a DirectoryValueType derived from its syntax. GetOptions combines the attribute's
 * per-directory options with the name sets at the bottom of the class. It also calls CanBeColumn,
 * which checks readability and the column exclusion set. Every set and the dictionary are built
 * with OrdinalIgnoreCase, so all name lookups ignore case. The methods keep no state beyond these
 * read-only collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    public static class DirectorySchemaExtensions
    {
        /// <summary>
        /// Returns None when the attribute belongs to none of the requested directories. The test
        /// is a bitwise AND of the two flag sets, so a mask naming several directories passes if
        /// any one of them matches. Otherwise the attribute's options for that mask are translated
        /// flag by flag. For example, options CanRead|CanWrite, with neither SingleValued nor
        /// ShowInAdvancedViewOnly set, give MultiValued|CanRead|CanWrite|VisibleByDefault, plus
        /// CanBeColumn unless the name is in the exclusion set.
        /// </summary>
        public static PropertyOptions GetOptions(this AttributeType attribute, DirectoryTypes directoryType)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            if ((attribute.DirectoryType & directoryType) == Adaxes.Directory.DirectoryTypes.None)
                return PropertyOptions.None;

            var options = attribute.GetOptionsFor(directoryType);

            var result = PropertyOptions.None;
            // SingleValued is inverted: when the flag is absent, the attribute is reported as
            // multi-valued.
            if ((options & AttributeTypeOptions.SingleValued) == 0)
                result |= PropertyOptions.MultiValued;
            if ((options & AttributeTypeOptions.CanRead) != 0)
                result |= PropertyOptions.CanRead;
            if ((options & AttributeTypeOptions.CanWrite) != 0)
                result |= PropertyOptions.CanWrite;
            if ((options & AttributeTypeOptions.CanWriteOnCreate) != 0)
                result |= PropertyOptions.CanWriteOnCreate;
            // This flag is also inverted: anything not shown in the advanced view only is visible by default.
            if ((options & AttributeTypeOptions.ShowInAdvancedViewOnly) == 0)
                result |= PropertyOptions.VisibleByDefault;
            // CanBeColumn uses the attribute's own CanRead property, not the per-directory options
            // read above.
            if (attribute.CanBeColumn())
                result |= PropertyOptions.CanBeColumn;
            // SingleLinedOnly and MultiLined come only from the fixed name sets, and no name
            // appears in both sets, so at most one of the two flags is set.
            if (singleLinedOnlyProperties.Contains(attribute.Name))
                result |= PropertyOptions.SingleLinedOnly;
            if (multiLinedProperties.Contains(attribute.Name))
                result |= PropertyOptions.MultiLined;
            return result;
        }

        /// <summary>
        /// Looks up the paired property of a primary one; for example, telephoneNumber gives
        /// otherTelephone. Returns null for names not in the map, including the secondary names
        /// themselves, because the map is keyed only by primary names.
        /// </summary>
        public static string GetSecondaryProperty(this AttributeType attribute)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            if (primarySecondaryProperties.TryGetValue(attribute.Name, out var secondary))
                return secondary;
            return null;
        }

        /// <summary>
        /// An attribute can be a column only when it is readable and its name is not in
        /// propertiesCanNotBeColumns; for example, groupType and unicodePwd always return false.
        /// </summary>
        public static bool CanBeColumn(this AttributeType attribute)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            if (!attribute.CanRead)
                return false;
            if (propertiesCanNotBeColumns.Contains(attribute.Name))
                return false;
            return true;
        }

        /// <summary>
        /// This overload and the PropertyDto one test the name against the same set. Since
        /// PropertyDto.Create copies the attribute's name, a DTO and the AttributeType it was built
        /// from give the same answer.
        /// </summary>
        public static bool IsAdaxesCustom(this AttributeType attribute)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            return adaxesCustomAttributes.Contains(attribute.Name);
        }

        public static bool IsAdaxesCustom(this PropertyDto property)
        {
            ExceptionHelper.ThrowIfNull(property, "property");
            return adaxesCustomAttributes.Contains(property.Name);
        }

        /// <summary>
        /// Unlike the custom check, this queries the collection on NtdsSchemaQuery directly on each
        /// call, so case handling follows that collection rather than a local case-insensitive set.
        /// </summary>
        public static bool IsAdaxesCalculated(this AttributeType attribute)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            return global::Daldalio.Adaxes.Directory.ServerInfo.NtdsSchemaQuery.AdaxesCalculatedAttributes.Contains(attribute.Name);
        }

        /// <summary>
        /// Returns null for single-valued attributes and for every multi-valued attribute except
        /// ou, which yields the one object type organizationalUnit.
        /// </summary>
        public static string[] GetSingleValuedFor(this AttributeType attribute)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");
            if (attribute.SingleValued)
                return null;
            if (StringComparer.OrdinalIgnoreCase.Equals(attribute.Name, "ou"))
                return new[] { "organizationalUnit" };
            return null;
        }

        public static DirectoryValueType GetValueType(this Syntax syntax)
        {
            ExceptionHelper.ThrowIfNull(syntax, "syntax");
            return syntax.Type.GetValueType();
        }

        /// <summary>
        /// Specific syntaxes are matched first, before GetBaseSyntax reduces them. For example,
        /// AccountExpires maps to Timestamp and NumericString to String, whatever their base syntax
        /// would give. A syntax that matches neither switch maps to Unknown.
        /// </summary>
        public static DirectoryValueType GetValueType(this SyntaxType syntaxType)
        {
            switch (syntaxType)
            {
                case SyntaxType.Boolean:
                    return DirectoryValueType.Boolean;
                case SyntaxType.Guid:
                    return DirectoryValueType.Guid;
                case SyntaxType.Timestamp:
                case SyntaxType.AccountExpires:
                    return DirectoryValueType.Timestamp;
                case SyntaxType.UserParameters:
                    return DirectoryValueType.UserParameters;
                case SyntaxType.M365Licenses:
                    return DirectoryValueType.M365Licenses;
                case SyntaxType.MembershipRules:
                    return DirectoryValueType.MembershipRules;
                case SyntaxType.RecurrencePattern:
                    return DirectoryValueType.RecurrencePattern;
                case SyntaxType.NumericString:
                    return DirectoryValueType.String;
            }
            switch (syntaxType.GetBaseSyntax())
            {
                case SyntaxType.DN:
                    return DirectoryValueType.DN;
                case SyntaxType.String:
                    return DirectoryValueType.String;
                case SyntaxType.Int32:
                    return DirectoryValueType.Integer;
                case SyntaxType.Int64:
                    return DirectoryValueType.LargeInteger;
                case SyntaxType.Binary:
                    return DirectoryValueType.Binary;
                case SyntaxType.DateTime:
                    return DirectoryValueType.DateTime;
                case SyntaxType.Sid:
                    return DirectoryValueType.Sid;
                case SyntaxType.SecurityDescriptor:
                    return DirectoryValueType.SecurityDescriptor;
            }
            return DirectoryValueType.Unknown;
        }

        /// <summary>
        /// Copied once from NtdsSchemaQuery.AdaxesCustomAttributes when the type is initialized;
        /// later changes to that collection are not seen here.
        /// </summary>
        private static readonly HashSet<string> adaxesCustomAttributes = new(global::Daldalio.Adaxes.Directory.ServerInfo.NtdsSchemaQuery.AdaxesCustomAttributes,
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Names that CanBeColumn, and through it GetOptions, treat as never usable as columns,
        /// whatever their readability.
        /// </summary>
        private static readonly HashSet<string> propertiesCanNotBeColumns = new(StringComparer.OrdinalIgnoreCase)
        {
            "adm-GroupMembershipType",
            "adm-GroupMembershipLastUpdateDuration",
            "adm-GroupMembershipUpdateNow",
            "adm-GroupMembershipUpdateScheduleXml",
            "adm-GroupMembershipUpdateScheduleDescription",
            "adm-GroupMembershipUpdateRecurrenceType",
            "adm-GroupMembershipRulesXml",
            "adm-AzureGroupType",
            "groupType",
            "adm-AzureSecurityEnabled",
            "adm-AuthenticatorApp",
            "unicodePwd",
            "adm-Password",
            "adm-OldPassword",
            "tokenGroups",
            "tokenGroupsGlobalAndUniversal",
            "tokenGroupsNoGCAcceptable",
            "msds-tokenGroupNames",
            "msds-tokenGroupNamesGlobalAndUniversal",
            "msds-tokenGroupNamesNoGCAcceptable",
            "adm-O365AccountLocation",
            "adm-O365AccountLicenses",
            "adm-O365AccountBlocked",
            "adm-O365AccountLastDirSyncTime",
            "adm-Enabled",
            "Enabled",
            "adm-LicenseInfo",
            "adm-LastUpdateDate",
            "adm-PublicKey",
            "adm-ValueId",
            "adm-EncryptedValue",
            "adm-EncryptedValuePrior",
            "adm-EncryptedValueNew",
            "adm-EncryptionKeyId",
            "adm-AccountStatus",
            "adm-DirectoryType",
            "visibility",
            "adm-Guest"
        };

        /// <summary>
        /// Names that GetOptions marks SingleLinedOnly.
        /// </summary>
        private static readonly HashSet<string> singleLinedOnlyProperties = new(StringComparer.OrdinalIgnoreCase)
        {
            "cn",
            "displayName",
            "driverName",
            "givenName",
            "homeDirectory",
            "homeDrive",
            "initials",
            "name",
            "operatingSystem",
            "operatingSystemServicePack",
            "operatingSystemVersion",
            "ou",
            "printerName",
            "profilePath",
            "scriptPath",
            "serverName",
            "sn",
            "uNCName",
            "userWorkstations",
            "c",
            "co",
            "facsimileTelephoneNumber",
            "homePhone",
            "ipPhone",
            "mail",
            "mobile",
            "otherFacsimileTelephoneNumber",
            "otherHomePhone",
            "otherIpPhone",
            "otherMailbox",
            "otherMobile",
            "otherPager",
            "otherTelephone",
            "pager",
            "sAMAccountName",
            "telephoneNumber",
            "userPrincipalName",
            "Url",
            "wWWHomePage",
            "userParameters",
            "proxyAddresses",
            "mailNickname",
            "ageGroup",
            "consentProvidedForMinor",
        };

        /// <summary>
        /// Names that GetOptions marks MultiLined.
        /// </summary>
        private static readonly HashSet<string> multiLinedProperties = new(StringComparer.OrdinalIgnoreCase)
        {
            "description",
            "notes",
            "info",
            "streetAddress"
        };

        /// <summary>
        /// Primary-to-secondary pairs used by GetSecondaryProperty; the lookup is one-way, keyed by
        /// the primary name.
        /// </summary>
        private static readonly Dictionary<string, string> primarySecondaryProperties =
            new(StringComparer.OrdinalIgnoreCase)
            {
                { "telephoneNumber", "otherTelephone" },
                { "homePhone", "otherHomePhone" },
                { "pager", "otherPager" },
                { "mobile", "otherMobile" },
                { "facsimileTelephoneNumber", "otherFacsimileTelephoneNumber" },
                { "ipPhone", "otherIpPhone" },
                { "wWWHomePage", "Url" }
            };
    }
}
