/*
 * Reads directory schema information for the web layer. It finds class and property definitions by
 * name in an IAdmServiceSchema, turns them into readable display names, and maps a property's OID
 * or syntax to a DirectoryPropertyType. Property display names try the friendly-name provider
 * first. Class and property names then fall back to the schema's admin display name, then the LDAP
 * name, then the raw name, and each result goes through NormalizeDisplayName. Not-found lookups
 * carry the HResultObjectNotFound code, which the display-name and RDN methods check so they can
 * substitute a fallback or a clearer exception. The syntax map is static, built once and shared by
 * every instance across threads.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class DirectorySchemaUtils : IDirectorySchemaUtils
    {
        /// <summary>
        /// Guards the lazy build of propertyTypeMap; because it is static, one lock covers all
        /// instances.
        /// </summary>
        private static readonly Object syncRoot = new Object();
        /// <summary>
        /// Stays null until PropertyTypeMap is first read; after that it is read without locking.
        /// </summary>
        private static Dictionary<String, DirectoryPropertyType> propertyTypeMap;

        /// <summary>
        /// Error code that GetObjectClassByName attaches to its not-found exception;
        /// GetObjectClassRdnType and GetObjectClassDisplayName compare ErrorCode against it to pick
        /// a fallback.
        /// </summary>
        private const int HResultObjectNotFound = -2147463164;
        /// <summary>
        /// Prefix that NormalizeDisplayName strips, ignoring case, but only when characters remain
        /// after it.
        /// </summary>
        private const string ConfigAttributePrefix = "adm-";

        #region Syntaxes

        /// <summary>
        /// Keys that CreatePropertyTypeMap maps to DirectoryPropertyType values; GetPropertyType
        /// matches IADsProperty.Syntax against them, ignoring case.
        /// </summary>
        internal const string SyntaxAccessPointDN                = "AccessPointDN";
        internal const string SyntaxAttributeTypeDescription     = "AttributeTypeDescription";
        internal const string SyntaxAudio                        = "Audio";
        internal const string SyntaxBinary                       = "Binary";
        internal const string SyntaxBitString                    = "BitString";
        internal const string SyntaxBoolean                      = "Boolean";
        internal const string SyntaxCaseExactString              = "CaseExactString";
        internal const string SyntaxCaseIgnoreString             = "CaseIgnoreString";
        internal const string SyntaxCertificate                  = "Certificate";
        internal const string SyntaxCertificateList              = "CertificateList";
        internal const string SyntaxCertificatePair              = "CertificatePair";
        internal const string SyntaxCountry                      = "Country";
        internal const string SyntaxDataQualitySyntax            = "DataQualitySyntax";
        internal const string SyntaxDeliveryMethod               = "DeliveryMethod";
        internal const string SyntaxDirectoryString              = "DirectoryString";
        internal const string SyntaxDN                           = "DN";
        internal const string SyntaxDsaQualitySyntax             = "DSAQualitySyntax";
        internal const string SyntaxEnhancedGuide                = "EnhancedGuide";
        internal const string SyntaxFacsimileTelephoneNumber     = "FacsimileTelephoneNumber";
        internal const string SyntaxFax                          = "Fax";
        internal const string SyntaxGeneralizedTime              = "GeneralizedTime";
        internal const string SyntaxTime                         = "Time";
        internal const string SyntaxGuide                        = "Guide";
        internal const string SyntaxIA5String                    = "IA5String";
        internal const string SyntaxInteger                      = "INTEGER";
        internal const string SyntaxInteger8                     = "INTEGER8";
        internal const string SyntaxJpeg                         = "JPEG";
        internal const string SyntaxMailPreference               = "MailPreference";
        internal const string SyntaxNameAndOptionalUid           = "NameAndOptionalUID";
        internal const string SyntaxNumericString                = "NumericString";
        internal const string SyntaxObjectClassDescription       = "ObjectClassDescription";
        internal const string SyntaxOctetString                  = "OctetString";
        internal const string SyntaxOid                          = "OID";
        internal const string SyntaxOrName                       = "ORName";
        internal const string SyntaxOtherMailBox                 = "OtherMailbox";
        internal const string SyntaxPostalAddress                = "PostalAddress";
        internal const string SyntaxPresentationAddress          = "PresentationAddress";
        internal const string SyntaxPrintableString              = "PrintableString";
        internal const string SyntaxObjectSecurityDescriptor     = "ObjectSecurityDescriptor";
        internal const string SyntaxTelephoneNumber              = "TelephoneNumber";
        internal const string SyntaxTeletexTerminalIdentifier    = "TeletexTerminalIdentifier";
        internal const string SyntaxTelexNumber                  = "TelexNumber";
        internal const string SyntaxUtcTime                      = "UTCTime";
        internal const string SyntaxDnWithBinary                 = "DNWithBinary";
        internal const string SyntaxDnWithString                 = "DNWithString";

        #endregion

        /// <summary>
        /// Supplies friendly property names and the UsnChanged value that is mixed into the schema
        /// change stamp.
        /// </summary>
        private IAttributeFriendlyNameProvider friendlyNameProvider;

        public DirectorySchemaUtils(IAttributeFriendlyNameProvider friendlyNameProvider)
        {
            if (friendlyNameProvider == null)
            {
                throw new ArgumentNullException("friendlyNameProvider");
            }
            this.friendlyNameProvider = friendlyNameProvider;
        }

        /// <summary>
        /// Builds a change stamp from two sources: the schema's last modification time as a file
        /// time, XORed with the friendly-name provider's UsnChanged. With one input fixed, any
        /// change to the other changes the result. For example, 12 ^ 5 = 9, and moving the file
        /// time to 13 gives 8.
        /// </summary>
        public long CalculateSchemaUsnChanged(IAdmServiceSchema schema)
        {
            #region Input validation

            if (schema == null)
                throw new ArgumentNullException("schema");

            #endregion

            // We use combination of UsnChanged values from friendly names schema and Adaxes schema for the calculation.
            return schema.LastModificationTime.ToFileTime() ^ friendlyNameProvider.UsnChanged;
        }

        /// <summary>
        /// Returns the first class the schema yields for the name. When there is none it throws a
        /// DirectoryComException carrying HResultObjectNotFound, the code the ErrorCode checks in
        /// GetObjectClassRdnType and GetObjectClassDisplayName look for.
        /// </summary>
        public IAdmClass GetObjectClassByName(IAdmServiceSchema schema, String className)
        {
            #region Input validation

            if (schema == null)
                throw new ArgumentNullException("schema");

            ExceptionHelper.ThrowIfNullOrEmpty(className, "className");

            #endregion

            IEnumerator enumerator = schema.GetClassesByName(className).GetEnumerator();
            // If the class could not be found.
            if (!enumerator.MoveNext())
            {
                throw new DirectoryComException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorObjTypeNotExistTemplate, className), HResultObjectNotFound);
            }
            // Any further classes with the same name are ignored.
            return (IAdmClass)enumerator.Current;
        }

        /// <summary>
        /// Maps each GUID to its class's LdapDisplayName and keeps positions, so the result always
        /// has the input's length. A known GUID followed by an unknown one yields the known class's
        /// LDAP name followed by the unknown GUID unchanged.
        /// </summary>
        public string[] ConvertObjectClassGuidsToNames(IAdmServiceSchema schema, string[] objectClassGuids)
        {
            #region Input validation

            if (schema == null)
                throw new ArgumentNullException("schema");

            if (objectClassGuids == null)
                throw new ArgumentNullException("objectClassGuids");

            #endregion

            string[] classNames = new string[objectClassGuids.Length];
            for (int i = 0; i < objectClassGuids.Length; i++)
            {
                string objectClassGuid = objectClassGuids[i];
                try
                {
                    // Casts through IAdmClass to IAdmSchemaObject to read LdapDisplayName; a
                    // failed cast is caught the same way as a failed lookup.
                    classNames[i] = ((IAdmSchemaObject)(IAdmClass)schema.Classes.GetObject(objectClassGuid)).LdapDisplayName;
                }
                catch (Exception)
                {
                    // If something fails then simply put the GUID that could not be converted.
                    classNames[i] = objectClassGuid;
                }
            }

            return classNames;
        }

        /// <summary>
        /// Returns the class's NamingProperties as its RDN attribute name. The not-found COM error
        /// becomes an UnknownSchemaObjectException that names the class. Argument exceptions and
        /// other COM errors pass through unchanged.
        /// </summary>
        public String GetObjectClassRdnType(IAdmServiceSchema schema, String className)
        {
            try
            {
                return (String)((IADsClass)GetObjectClassByName(schema, className)).NamingProperties;
            }
            catch (COMException exc)
            {
                if (exc.ErrorCode == HResultObjectNotFound)
                    throw new UnknownSchemaObjectException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotSupportedTemplate, className), exc);

                throw;
            }
        }

        /// <summary>
        /// Returns the class's display name. When the schema has no such class, it returns the
        /// prettified class name instead, so an unknown class still gets a readable label. Other
        /// COM errors are rethrown.
        /// </summary>
        public string GetObjectClassDisplayName(IAdmServiceSchema schema, string className)
        {
            #region Input validation

            if (schema == null)
                throw new ArgumentNullException("schema");

            ExceptionHelper.ThrowIfNullOrEmpty(className, "objectClass");

            #endregion

            try
            {
                IAdmClass admClass = GetObjectClassByName(schema, className);
                return GetObjectClassDisplayName(admClass);
            }
            catch (COMException exc)
            {
                if (exc.ErrorCode != HResultObjectNotFound)
                    throw;

                // Prettify the raw class name.
                return NormalizeDisplayName(className);
            }
        }

        /// <summary>
        /// Prefers AdminDisplayName and uses LdapDisplayName only when the admin name is null or
        /// empty. For example, an empty admin name with the LDAP name 'group' yields 'Group'.
        /// </summary>
        public string GetObjectClassDisplayName(IAdmClass admClass)
        {
            #region Input validation

            if (admClass == null)
                throw new ArgumentNullException("admClass");

            #endregion

            // try to retrieve admin display name
            string displayName = admClass.AdminDisplayName;
            if (String.IsNullOrEmpty(displayName))
            {
                displayName = admClass.LdapDisplayName;
            }

            // Prettify the display name.
            return NormalizeDisplayName(displayName);
        }

        /// <summary>
        /// Works in two steps. An OID listed in propertyOid2TypeMap wins first; otherwise the
        /// syntax is matched in PropertyTypeMap, ignoring case; anything else is Unknown. For
        /// example, a property whose syntax reads 'integer8' gets LargeInteger unless its OID has
        /// an override.
        /// </summary>
        public DirectoryPropertyType GetPropertyType(IADsProperty property)
        {
            #region Input validation

            if (property == null)
                throw new ArgumentNullException("property");

            #endregion

            DirectoryPropertyType type;
            // OID overrides are checked first so that they take precedence over the general syntax
            // mapping.
            if (propertyOid2TypeMap.TryGetValue(property.OID, out type))
                return type;

            if (PropertyTypeMap.TryGetValue(property.Syntax, out type))
                return type;

            return DirectoryPropertyType.Unknown;
        }

        /// <summary>
        /// Returns the first property the schema yields for the name. When there is none it throws
        /// UnknownSchemaObjectException, with the message for HResultObjectNotFound, rather than
        /// the DirectoryComException that GetObjectClassByName uses.
        /// </summary>
        public IAdmProperty GetPropertyByName(IAdmServiceSchema schema,
            string propertyName)
        {
            #region Input Validation

            if (schema == null)
                throw new ArgumentNullException("schema");

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            #endregion

            IEnumerator enumerator = schema.GetPropertiesByName(propertyName).GetEnumerator();
            if (!enumerator.MoveNext())
            {
                throw new UnknownSchemaObjectException(
                    ComExceptionBuilder.GetErrorMessage(HResultObjectNotFound));
            }

            return (IAdmProperty)enumerator.Current;
        }

        /// <summary>
        /// Works in three stages: the friendly-name provider for the property in the given class,
        /// then the schema's admin or LDAP display name, then the prettified raw name.
        /// </summary>
        public string GetPropertyDisplayName(IAdmServiceSchema schema, String propertyName, String objectClass)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // First, try to get the property display name from the friendly name schema.
            String friendlyName = friendlyNameProvider.GetFriendlyName(propertyName, objectClass);
            if (!String.IsNullOrEmpty(friendlyName))
            {
                return friendlyName;
            }

            // Unlike the other schema-taking methods, which throw on a null schema, this one
            // simply skips the schema stage.
            if (schema != null)
            {
                try
                {
                    IAdmProperty admProperty = GetPropertyByName(schema, propertyName);
                    return GetPropertyDisplayName(admProperty);
                }
                catch (COMException)
                {
                    // Some other error. Fallthrough to the default logic.
                }
            }

            // Prettify the raw property name.
            return NormalizeDisplayName(propertyName);
        }

        /// <summary>
        /// Follows the same order as the name-based overload but skips the schema search. It asks
        /// the friendly-name provider using the property's LdapDisplayName, and otherwise falls
        /// back to the admin or LDAP display name.
        /// </summary>
        public string GetPropertyDisplayName(IAdmProperty admProperty, String objectClass)
        {
            #region Input validation

            if (admProperty == null)
                throw new ArgumentNullException("admProperty");

            #endregion

            String friendlyName = friendlyNameProvider.GetFriendlyName(
                admProperty.LdapDisplayName, objectClass);

            if (!String.IsNullOrEmpty(friendlyName))
            {
                return friendlyName;
            }

            return GetPropertyDisplayName(admProperty);
        }

        /// <summary>
        /// Builds the shared syntax map lazily with double-checked locking. The unlocked check
        /// avoids the lock once the map exists. The locked re-check stops two threads from both
        /// building it. The map is assembled in a local variable before it is published.
        /// </summary>
        private static Dictionary<string, DirectoryPropertyType> PropertyTypeMap
        {
            get
            {
                if (propertyTypeMap == null)
                {
                    lock (syncRoot)
                    {
                        if (propertyTypeMap == null)
                        {
                            Dictionary<string, DirectoryPropertyType> map = CreatePropertyTypeMap();
                            // The barrier stops the reference from becoming visible before the
                            // dictionary's construction writes, so a thread passing the unlocked
                            // check never sees a partly built map.
                            Thread.MemoryBarrier();
                            propertyTypeMap = map;
                        }
                    }
                }
                return propertyTypeMap;
            }
        }

        /// <summary>
        /// Maps syntax names to types, ignoring case; several syntaxes share a type. For example,
        /// GeneralizedTime, Time and UTCTime all give UtcTime, and JPEG gives OctetString. Keys
        /// must stay distinct when case is ignored, or the initializer throws ArgumentException
        /// when the map is first built. Any syntax not listed here makes GetPropertyType return
        /// Unknown.
        /// </summary>
        private static Dictionary<string, DirectoryPropertyType> CreatePropertyTypeMap()
        {
            return new Dictionary<string, DirectoryPropertyType>(StringComparer.OrdinalIgnoreCase)
            {
                { SyntaxAccessPointDN, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxAttributeTypeDescription, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxAudio, DirectoryPropertyType.OctetString },
                { SyntaxBinary, DirectoryPropertyType.OctetString },
                { SyntaxBitString, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxBoolean, DirectoryPropertyType.Boolean },
                { SyntaxCaseExactString, DirectoryPropertyType.CaseExactString },
                { SyntaxCaseIgnoreString, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxCertificate, DirectoryPropertyType.OctetString },
                { SyntaxCertificateList, DirectoryPropertyType.OctetString },
                { SyntaxCertificatePair, DirectoryPropertyType.OctetString },
                { SyntaxCountry, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxDataQualitySyntax, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxDeliveryMethod, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxDirectoryString, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxDN, DirectoryPropertyType.DnString },
                { SyntaxDsaQualitySyntax, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxEnhancedGuide, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxFacsimileTelephoneNumber, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxFax, DirectoryPropertyType.OctetString },
                { SyntaxGeneralizedTime, DirectoryPropertyType.UtcTime },
                { SyntaxTime, DirectoryPropertyType.UtcTime },
                { SyntaxGuide, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxIA5String, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxInteger, DirectoryPropertyType.Integer },
                { SyntaxInteger8, DirectoryPropertyType.LargeInteger },
                { SyntaxJpeg, DirectoryPropertyType.OctetString },
                { SyntaxMailPreference, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxNameAndOptionalUid, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxNumericString, DirectoryPropertyType.NumericString },
                { SyntaxObjectClassDescription, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxOctetString, DirectoryPropertyType.OctetString },
                { SyntaxOid, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxOrName, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxOtherMailBox, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxPostalAddress, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxPresentationAddress, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxPrintableString, DirectoryPropertyType.PrintableString },
                { SyntaxObjectSecurityDescriptor, DirectoryPropertyType.SecurityDescriptor },
                { SyntaxTelephoneNumber, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxTeletexTerminalIdentifier, DirectoryPropertyType.OctetString },
                { SyntaxTelexNumber, DirectoryPropertyType.CaseIgnoreString },
                { SyntaxUtcTime, DirectoryPropertyType.UtcTime },
                { SyntaxDnWithBinary, DirectoryPropertyType.DnWithBinary },
                { SyntaxDnWithString, DirectoryPropertyType.DnWithString }
            };
        }

        /// <summary>
        /// Per-OID overrides, compared ignoring case and consulted before the syntax map. Unlike
        /// the syntax map, this table is built eagerly along with the type.
        /// </summary>
        private static readonly Dictionary<string, DirectoryPropertyType> propertyOid2TypeMap =
            new Dictionary<string, DirectoryPropertyType>(StringComparer.OrdinalIgnoreCase)
            {
                { "1.2.840.113556.1.4.90", DirectoryPropertyType.SecuritySensitive },
                { "2.5.4.49", DirectoryPropertyType.CaseIgnoreString }
            };

        /// <summary>
        /// Shared final step of the property display-name lookups: the admin display name, else the
        /// LDAP display name, then normalization. It has no null check of its own; its callers
        /// either check admProperty or get it from GetPropertyByName.
        /// </summary>
        private string GetPropertyDisplayName(IAdmProperty admProperty)
        {
            // try to retrieve admin display name
            string displayName = admProperty.AdminDisplayName;
            if (String.IsNullOrEmpty(displayName))
            {
                displayName = admProperty.LdapDisplayName;
            }

            // Prettify the display name.
            return NormalizeDisplayName(displayName);
        }

        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise it drops a leading 'adm-' in
        /// any case when characters follow it, then upper-cases the first character using the
        /// current culture. For example, 'adm-employeeCount' becomes 'EmployeeCount' and 'ADM-x'
        /// becomes 'X', while 'adm-' on its own keeps the prefix and becomes 'Adm-'.
        /// </summary>
        private string NormalizeDisplayName(string displayName)
        {
            if (String.IsNullOrEmpty(displayName))
            {
                return string.Empty;
            }

            // Cut off a possible Adaxes prefix before trying to prettify it.
            string normalizedName;
            // The length check stops a bare prefix from being cut down to an empty string, which
            // would make the first-character indexing below throw.
            if (displayName.StartsWith(ConfigAttributePrefix,
                StringComparison.OrdinalIgnoreCase) &&
                displayName.Length > ConfigAttributePrefix.Length)
            {
                normalizedName = displayName.Substring(ConfigAttributePrefix.Length);
            }
            else
            {
                normalizedName = displayName;
            }

            // A name that already starts with an upper-case letter is returned as is, which avoids
            // the array copy.
            if (Char.IsUpper(normalizedName[0]))
                return normalizedName;

            // Capitalize the first letter
            char[] ca = normalizedName.ToCharArray();
            ca[0] = Char.ToUpper(ca[0], CultureInfo.CurrentCulture);
            return new String(ca);
        }
    }
}
