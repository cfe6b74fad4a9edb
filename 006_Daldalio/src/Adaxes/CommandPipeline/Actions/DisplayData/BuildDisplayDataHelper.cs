/*
 * Turns directory objects, paths, property names and property values into display text for
 * operation descriptions, wrapping each piece with the supplied OperationNameFormatter. The public
 * name methods all pass through GetObjectDisplayNameCore, which picks short names,
 * configuration-style names or names with the parent path, then optionally puts the object type in
 * front. The object type is fetched lazily through a delegate, and only when IncludeObjectType is
 * requested. When an access token is given, the OwnAccount option replaces references to the
 * token's own user with a fixed label. Values are first classified by the syntax the detector
 * reports for the property name.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
    internal class BuildDisplayDataHelper
    {
        /// <summary>
        /// Encloses every piece of generated text and supplies its markup; the constructor rejects
        /// null.
        /// </summary>
        private readonly OperationNameFormatter formatter;
        /// <summary>
        /// When true, object names are built without the parent path and the configuration-specific
        /// naming is skipped.
        /// </summary>
        private readonly bool objectNamesInShortFormat;
        /// <summary>
        /// Optional; without it the OwnAccount option never takes effect.
        /// </summary>
        private readonly AccessToken? accessToken;

        /// <summary>
        /// Must be consistent with WellKnownContainerInfo class.
        /// </summary>
        private readonly string[] configurationAliases =
        [
            "ReportCategories",
            "Reports",
            "ReportOverviews",
            "ReportSchedule",
            "CloudServicesO365",
            "AccessControlRoles",
            "BusinessRules",
            "PropertyPatterns",
            "CustomCommands",
            "PasswordSelfServicePolicies",
            "ApprovalRequests",
            "ScheduledTasks",
            "PasswordSelfService",
            "WebUIConfigurationContainer",
            "WebUISetting",
            "ManagedDomains",
            "BusinessUnits"
        ];

        public BuildDisplayDataHelper(OperationNameFormatter formatter, bool objectNamesInShortFormat, AccessToken? accessToken = null)
        {
            ExceptionHelper.ThrowIfNull(formatter, nameof(formatter));
            this.formatter = formatter;
            this.objectNamesInShortFormat = objectNamesInShortFormat;
            this.accessToken = accessToken;
        }

        public OperationNameFormatter Formatter => formatter;

        /// <summary>
        /// The OwnAccount match compares object GUIDs. The class-name delegate is only invoked when
        /// IncludeObjectType is set.
        /// </summary>
        public string GetObjectDisplayName(IAdmObject? obj, ObjectDisplayNameOptions objectDisplayNameOption = ObjectDisplayNameOptions.None)
        {
            if (obj == null)
            {
                // A missing object still yields enclosed "not available" text, so callers always
                // get markup of the requested kind.
                return (objectDisplayNameOption & ObjectDisplayNameOptions.EncloseAsPropertyValue) == 0 ?
                    formatter.EncloseObjectName(Strings.NotAvailable) :
                    formatter.EnclosePropertyValue(Strings.NotAvailable);
            }

            if ((objectDisplayNameOption & ObjectDisplayNameOptions.OwnAccount) != 0 && accessToken != null)
            {
                var accessTokenUserGuid = accessToken?.GetUser()?.ObjectInfo?.ObjectGuid;
                if (accessTokenUserGuid != null && obj.ObjectInfo.ObjectGuid.Equals(accessTokenUserGuid))
                {
                    return Strings.OwnAccount;
                }
            }

            return GetObjectDisplayNameCore(obj.ObjectInfo.Path, () => AdsiHelper.GetObjectClassName(obj), objectDisplayNameOption);
        }

        /// <summary>
        /// Unlike the object overload, getting the type here requires binding to the path, so a
        /// failed bind returns null and the name is shown without a type.
        /// </summary>
        public string GetObjectDisplayName(AdsPath? path, ObjectDisplayNameOptions displayNameOptions = ObjectDisplayNameOptions.None)
        {
            if (path == null)
            {
                return (displayNameOptions & ObjectDisplayNameOptions.EncloseAsPropertyValue) == 0 ?
                    formatter.EncloseObjectName(Strings.NotAvailable) :
                    formatter.EnclosePropertyValue(Strings.NotAvailable);
            }

            if ((displayNameOptions & ObjectDisplayNameOptions.OwnAccount) != 0 && IsOwnAccount(path))
            {
                return Strings.OwnAccount;
            }

            return GetObjectDisplayNameCore(path, () =>
            {
                try
                {
                    return AdsiHelper.GetObjectClassName(AdmObjectBinder.BindToObject(path));
                }
                catch
                {
                    return null;
                }
            },
            displayNameOptions);
        }

        /// <summary>
        /// For objects that may not exist yet, the caller supplies the type, so nothing is bound
        /// and no OwnAccount check is made.
        /// </summary>
        public string GetNewObjectDisplayName(AdsPath? path, string objectType, ObjectDisplayNameOptions displayNameOptions = ObjectDisplayNameOptions.None)
        {
            if (path == null)
            {
                return (displayNameOptions & ObjectDisplayNameOptions.EncloseAsPropertyValue) == 0 ?
                    formatter.EncloseObjectName(Strings.NotAvailable) :
                    formatter.EnclosePropertyValue(Strings.NotAvailable);
            }

            return GetObjectDisplayNameCore(path, () => objectType, displayNameOptions);
        }

        /// <summary>
        /// Resolution order is custom provider, then the built-in naming-attribute rule, then the
        /// schema-based name, and the first non-empty result wins.
        /// </summary>
        public string GetPropertyDisplayName(string propertyName, string objectType, Func<string, string, string>? customProvider = null)
        {
            string? displayName = null;
            if (customProvider != null)
            {
                displayName = customProvider(propertyName, objectType);
            }

            if (string.IsNullOrEmpty(displayName))
            {
                // For organizational units only "ou" maps to the generic name label; for every
                // other type "cn" does, so "cn" on an OU falls through to the schema name.
                if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "organizationalUnit"))
                {
                    if (propertyName.Equals("ou", StringComparison.OrdinalIgnoreCase))
                    {
                        displayName = Strings.Name;
                    }
                }
                else if (propertyName.Equals("cn", StringComparison.OrdinalIgnoreCase))
                {
                    displayName = Strings.Name;
                }
            }

            if (string.IsNullOrEmpty(displayName))
            {
                displayName = PropertyNameHelper.GetDisplayName(propertyName, objectType, ServiceContext.Instance);
            }

            return formatter.EnclosePropertyName(displayName);
        }

        /// <summary>
        /// Values are joined with commas and the final one with the localized "and" template, e.g.
        /// a, b, c gives "a, b" + and-text + "c". An empty list yields an empty string.
        /// </summary>
        public string GetDisplayPropertyValues(string propertyName, IPropertySyntaxDetector syntaxDetector, IList<object?> values, ObjectDisplayNameOptions dnValueOptions = ObjectDisplayNameOptions.None)
        {
            if (values.Count == 0)
            {
                return string.Empty;
            }

            var syntax = syntaxDetector.DetectSyntax(propertyName);

            var displayValues = FormatToDisplayValues(values, dnValueOptions, syntax);

            // A single value skips the join entirely.
            if (values.Count == 1)
            {
                return displayValues[0];
            }

            var sb = new StringBuilder();
            for (int i = 0; i < displayValues.Count - 1; ++i)
            {
                if (i != 0)
                {
                    sb.Append(", ");
                }

                sb.Append(displayValues[i]);
            }
            sb.Append(ActionNameTemplates.SetPropertiesActionAnd);
            sb.Append(displayValues[displayValues.Count - 1]);

            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty array for a null or empty list, and one DTO per value in the same
        /// order.
        /// </summary>
        public DirectoryValueDto[] ConvertValuesToDto(string propertyName, IPropertySyntaxDetector syntaxDetector, IList<object?> values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            ExceptionHelper.ThrowIfNull(syntaxDetector, nameof(syntaxDetector));

            if (values.IsNullOrEmpty())
            {
                return [];
            }

            var syntax = syntaxDetector.DetectSyntax(propertyName);
            var result = new DirectoryValueDto[values.Count];
            for (int valueIndex = 0; valueIndex < values.Count; ++valueIndex)
            {
                DirectoryValueDto valueDto;
                try
                {
                    valueDto = DirectoryPropertyValueConverter.ToDto(values[valueIndex], syntax.Type);
                }
                catch
                {
                    // If conversion with the detected syntax throws, the value is converted again
                    // as Unknown syntax, so one malformed value does not fail the whole list.
                    valueDto = DirectoryPropertyValueConverter.ToDto(values[valueIndex], SyntaxType.Unknown);
                }
                if (valueDto.Value is BinaryBlobDto blob)
                {
                    // Binary blobs are reduced to a preview form before being returned.
                    valueDto.Value = blob.ToPreview();
                }
                result[valueIndex] = valueDto;
            }

            return result;
        }

        private static string GetDisplayObjType(string objectType)
        {
            // CLASS_INET_ORG_PERSON has the same display text as CLASS_USER
            if (objectType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase))
            {
                objectType = "user";
            }
            return ObjectClassNameHelper.GetObjectClassDisplayName(objectType, ServiceDirectorySchemaProvider.Schema, true);
        }

        /// <summary>
        /// The SID comparison runs first because it needs only the token; the user object is loaded
        /// only for DN and GUID paths.
        /// </summary>
        private bool IsOwnAccount(AdsPath? path)
        {
            if (accessToken == null)
            {
                return false;
            }

            if (path?.PathType == AdsPathType.Sid && path.Sid.Equals(accessToken.UserSid))
            {
                return true;
            }

            var user = accessToken.GetUser();
            if (user == null)
            {
                return false;
            }

            // DN strings are compared through the DN type rather than as raw text.
            if (path?.PathType == AdsPathType.DN && user.ObjectInfo.DN.Equals(new DN(path.DN)))
            {
                return true;
            }

            if (path?.PathType == AdsPathType.Guid)
            {
                if (path.Guid.Equals(user.ObjectInfo.ObjectGuid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one display string per input value, falling back to plain syntax-based formatting
        /// whenever DN resolution yields nothing or throws.
        /// </summary>
        private List<string> FormatToDisplayValues(IList<object?> values, ObjectDisplayNameOptions objectDisplayNameOption, Syntax syntax)
        {
            var displayValues = new List<string>(values.Count);
            foreach (var value in values)
            {
                string? displayValue = null;
                if (value != null)
                {
                    // Only DN-syntax properties holding a valid DN string are resolved as
                    // directory objects.
                    if (syntax.Type.IsDNSyntax() && DN.IsValid((string)value))
                    {
                        try
                        {
                            var path = new AdsPath(null, (string)value);

                            if ((objectDisplayNameOption & ObjectDisplayNameOptions.OwnAccount) != 0 && IsOwnAccount(path))
                            {
                                // An own-account match skips the normal add and is placed at the
                                // front of the list, so it is listed first in the joined output.
                                displayValues.Insert(0, Strings.OwnAccount);
                                continue;
                            }

                            if (path.PathType == AdsPathType.Sid || path.PathType == AdsPathType.Guid)
                            {
                                displayValue = GetObjectDisplayName(AdmObjectBinder.BindToObject(path), objectDisplayNameOption);
                            }

                            displayValue = GetObjectDisplayName(path, objectDisplayNameOption);
                        }
                        catch {}
                    }

                    if (string.IsNullOrEmpty(displayValue))
                    {
                        displayValue = FormatToDisplayValue(value, syntax, (objectDisplayNameOption & ObjectDisplayNameOptions.EncloseAsPropertyValue) != 0);
                    }
                }
                else
                {
                    // Null values become enclosed "not available" text.
                    displayValue = (objectDisplayNameOption & ObjectDisplayNameOptions.EncloseAsPropertyValue) != 0 ?
                        formatter.EnclosePropertyValue(Strings.NotAvailable) :
                        formatter.EncloseObjectName(Strings.NotAvailable);
                }

                displayValues.Add(displayValue);
            }

            return displayValues;
        }

        /// <summary>
        /// Values longer than 1024 characters are cut: a 1500-character string becomes its first
        /// 1024 characters plus "...", 1027 in total.
        /// </summary>
        private string FormatToDisplayValue(object? value, Syntax syntax, bool encloseAsPropertyValue)
        {
            var result = PropertyValueFormatter.ConvertValueToString(value, syntax);
            if (!string.IsNullOrEmpty(result) && result.Length > 1024)
            {
                result = result.Substring(0, 1024) + "...";
            }

            if (!encloseAsPropertyValue)
            {
                return formatter.EncloseObjectName(result);
            }

            return formatter.EnclosePropertyValue(result);
        }

        /// <summary>
        /// Builds the name text, encloses it as a property value or object name, then, with
        /// IncludeObjectType, puts it into the type-and-name template, e.g. "inetOrgPerson" is
        /// first mapped to the user class display name. If the type delegate returns null or empty,
        /// only the enclosed name is returned.
        /// </summary>
        private string GetObjectDisplayNameCore(AdsPath? path, Func<string?> objectTypeProvider, ObjectDisplayNameOptions displayNameOptions)
        {
            string upn;
            if (objectNamesInShortFormat)
            {
                upn = ObjectNameHelper.GetObjectName(path, ObjectNameFormattingOptions.None);
            }
            else
            {
                //For configuration objects use specific configuration formatting
                var nameFormatOptions = ObjectNameFormattingOptions.IncludeParentPath;

                // Paths under the configuration container get alias-based names; all other paths
                // use the generic naming with the parent path.
                if (!TryGetConfigurationObjDisplayName(path, nameFormatOptions, out upn))
                {
                    upn = ObjectNameHelper.GetObjectName(path, nameFormatOptions);
                }
            }

            upn = (displayNameOptions & ObjectDisplayNameOptions.EncloseAsPropertyValue) != 0 ?
                formatter.EnclosePropertyValue(upn) :
                formatter.EncloseObjectName(upn);

            if ((displayNameOptions & ObjectDisplayNameOptions.IncludeObjectType) == 0)
            {
                return upn;
            }

            var objectType = objectTypeProvider();
            if (!string.IsNullOrEmpty(objectType))
            {
                return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ObjectTypeAndNameTemplate, GetDisplayObjType(objectType), upn);
            }

            return upn;
        }

        /// <summary>
        /// Succeeds only for DN paths ending with the configuration container DN. Once past that
        /// check it always returns true.
        /// </summary>
        private bool TryGetConfigurationObjDisplayName(AdsPath? adsPath, ObjectNameFormattingOptions nameFormatOptions, out string result)
        {
            if (adsPath?.PathType != AdsPathType.DN || !adsPath.DN.EndsWith(BackendInfo.Instance.ConfigurationContainerPath.DN, StringComparison.OrdinalIgnoreCase))
            {
                result = null!;
                return false;
            }

            // Aliases are checked in array order and the first container whose DN is a suffix of
            // the path wins, so the order matters when containers are nested.
            foreach (var alias in configurationAliases)
            {
                var wellKnownContainerInfo = WellKnownContainerManager.GetWellKnownContainer(alias);
                if (adsPath.DN.EndsWith(wellKnownContainerInfo.ObjectPath.DN, StringComparison.OrdinalIgnoreCase))
                {
                    result = ObjectNameHelper.GetConfigObjectName(adsPath, nameFormatOptions, wellKnownContainerInfo.Alias);
                    return true;
                }
            }

            // A configuration object outside every listed container is named relative to the
            // configuration root container.
            var containerInfo = WellKnownContainerManager.GetWellKnownContainer("ConfigurationRoot");
            result = ObjectNameHelper.GetConfigObjectName(adsPath, nameFormatOptions, containerInfo.Alias);
            return true;
        }
    }
}
