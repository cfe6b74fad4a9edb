using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Utils
{

    /// <summary>
    /// Helper class that provides access to ADSI schema metadata.
    /// </summary>
    public static class AdsiSchemaHelper
    {
        #region Syntaxes

        /// <summary>
        /// These are the ADSI syntax names that a property's Syntax value is compared against.
        /// Lookups go through a case-insensitive dictionary, so a differently cased schema value
        /// still matches.
        /// </summary>
        internal const string SyntaxAccessPointDN = "AccessPointDN";
        internal const string SyntaxAttributeTypeDescription = "AttributeTypeDescription";
        internal const string SyntaxAudio = "Audio";
        internal const string SyntaxBinary = "Binary";
        internal const string SyntaxBitString = "BitString";
        internal const string SyntaxBoolean = "Boolean";
        internal const string SyntaxCaseExactString = "CaseExactString";
        internal const string SyntaxCaseIgnoreString = "CaseIgnoreString";
        internal const string SyntaxCertificate = "Certificate";
        internal const string SyntaxCertificateList = "CertificateList";
        internal const string SyntaxCertificatePair = "CertificatePair";
        internal const string SyntaxCountry = "Country";
        internal const string SyntaxDataQualitySyntax = "DataQualitySyntax";
        internal const string SyntaxDeliveryMethod = "DeliveryMethod";
        internal const string SyntaxDirectoryString = "DirectoryString";
        internal const string SyntaxDN = "DN";
        internal const string SyntaxDsaQualitySyntax = "DSAQualitySyntax";
        internal const string SyntaxEnhancedGuide = "EnhancedGuide";
        internal const string SyntaxFacsimileTelephoneNumber = "FacsimileTelephoneNumber";
        internal const string SyntaxFax = "Fax";
        internal const string SyntaxGeneralizedTime = "GeneralizedTime";
        internal const string SyntaxTime = "Time";
        internal const string SyntaxGuide = "Guide";
        internal const string SyntaxIA5String = "IA5String";
        internal const string SyntaxInteger = "INTEGER";
        internal const string SyntaxInteger8 = "INTEGER8";
        internal const string SyntaxJpeg = "JPEG";
        internal const string SyntaxMailPreference = "MailPreference";
        internal const string SyntaxNameAndOptionalUid = "NameAndOptionalUID";
        internal const string SyntaxNumericString = "NumericString";
        internal const string SyntaxObjectClassDescription = "ObjectClassDescription";
        internal const string SyntaxOctetString = "OctetString";
        internal const string SyntaxOid = "OID";
        internal const string SyntaxOrName = "ORName";
        internal const string SyntaxOtherMailBox = "OtherMailbox";
        internal const string SyntaxPostalAddress = "PostalAddress";
        internal const string SyntaxPresentationAddress = "PresentationAddress";
        internal const string SyntaxPrintableString = "PrintableString";
        internal const string SyntaxObjectSecurityDescriptor = "ObjectSecurityDescriptor";
        internal const string SyntaxTelephoneNumber = "TelephoneNumber";
        internal const string SyntaxTeletexTerminalIdentifier = "TeletexTerminalIdentifier";
        internal const string SyntaxTelexNumber = "TelexNumber";
        internal const string SyntaxUtcTime = "UTCTime";
        internal const string SyntaxDnWithBinary = "DNWithBinary";
        internal const string SyntaxDnWithString = "DNWithString";

        #endregion Syntaxes

        #region Fields

        /// <summary>
        /// A single lock guards the lazy creation of all three maps. The maps are built once and
        /// never rebuilt, so contention only occurs on first use.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// These classes decide IsPerson. The comparison ignores case, so "User" and "user" both
        /// match.
        /// </summary>
        private static readonly HashSet<string> personObjectClasses =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "user", "inetOrgPerson", "contact"
        };

        /// <summary>Dictionary object used for mapping syntaxes to ADsTypeEnum.</summary>
        private static Dictionary<string, ADSTYPEENUM> propertyTypeMap;

        /// <summary>This object is used for defines is it possible to be a member of a group.</summary>
        private static HashSet<string> memberOfMap;

        /// <summary>This object is used for defines is it possible to have a members.</summary>
        private static HashSet<string> memberMap;

        #endregion Fields

        #region Properties

        /// <summary>
        /// This uses double-checked locking. The outer null test skips the lock once the map
        /// exists. The inner test makes sure only one thread builds the map, so concurrent first
        /// callers all get the same instance.
        /// </summary>
        private static Dictionary<string, ADSTYPEENUM> PropertyTypeMap
        {
            get
            {
                if (propertyTypeMap == null)
                {
                    lock (syncRoot)
                    {
                        if (propertyTypeMap == null)
                        {
                            propertyTypeMap = CreatePropertyTypeMap();
                        }
                    }
                }
                return propertyTypeMap;
            }
        }

        /// <summary>
        /// This lazy set follows the same double-checked pattern as PropertyTypeMap and uses the
        /// same shared lock.
        /// </summary>
        private static HashSet<string> MemberOfMap
        {
            get
            {
                if (memberOfMap == null)
                {
                    lock (syncRoot)
                    {
                        if (memberOfMap == null)
                        {
                            memberOfMap = CreateMemberOfMap();
                        }
                    }
                }
                return memberOfMap;
            }
        }

        /// <summary>
        /// This lazy set follows the same double-checked pattern as PropertyTypeMap and uses the
        /// same shared lock.
        /// </summary>
        private static HashSet<string> MemberMap
        {
            get
            {
                if (memberMap == null)
                {
                    lock (syncRoot)
                    {
                        if (memberMap == null)
                        {
                            memberMap = CreateMemberMap();
                        }
                    }
                }
                return memberMap;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the schema of the service nearest to the specified context.
        /// </summary>
        /// <param name="context">
        /// The context to get the nearest service schema for.
        /// </param>
        /// <returns>
        /// The schema of the service nearest to the specified context.
        /// </returns>
        /// <exception cref="ArgumentNullException"/>
        public static IAdmServiceSchema GetNearestServiceSchema(this Common.IHttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The nearest service is chosen for the request context, so different requests may see
            // different service schemas.
            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
            return service.Schema;
        }

        /// <summary>
        /// Gets the schema of the service nearest to the specified web control.
        /// </summary>
        /// <param name="control">
        /// The web control to get the nearest service schema for.
        /// </param>
        /// <returns>
        /// The schema of the service nearest to the specified web control.
        /// </returns>
        /// <exception cref="ArgumentNullException"/>
        public static IAdmServiceSchema GetNearestServiceSchema(this IControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return control.Context.GetNearestServiceSchema();
        }

        /// <summary>
        /// Checks whether the specified directory object can be treated as a person.
        /// </summary>
        /// <param name="directoryObject">
        /// The directory object to check for being a person.
        /// </param>
        /// <returns>
        /// <c>true</c> if the specified directory object can be treated as a person; otherwise,
        /// <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"/>
        public static bool IsPerson(DirectoryObjectInfo directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException("directoryObject");
            }

            // Membership is decided only by ObjectType against the fixed class set. Subclasses
            // that are not listed are not treated as persons.
            return personObjectClasses.Contains(directoryObject.ObjectType);
        }

        /// <summary>
        /// Gets the object class with specified name.
        /// </summary>
        /// <param name="schema">The service schema to get an object class from.</param>
        /// <param name="name">The name of an object class to get.</param>
        /// <returns>The object class with specified name.</returns>
        /// <exception cref="DirectoryComException"/>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <remarks>
        /// Use of schema caches is implied.
        /// </remarks>
        public static IAdmClass GetObjectClassByName(IAdmServiceSchema schema, string name)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            // A name can match several entries. Only the first one from the enumerator is
            // returned.
            IADsCollection classes = schema.GetClassesByName(name);
            var enumerator = classes.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture, Strings.ErrorObjTypeNotExistTemplate, name);
                // This HRESULT is the same code that the display-name and RDN helpers catch, so
                // they treat it as the "class not found" case.
                throw new DirectoryComException(message, unchecked((int)0x80005004));
            }
            return (IAdmClass)enumerator.Current;
        }

        /// <summary>
        /// Gets the display name for an object class with specified name.
        /// </summary>
        /// <param name="objectClass">Name of the object class.</param>
        /// <returns>
        /// If the value specified by the <c>adminDisplayName</c> attribute of the class exists,
        /// then that value is used. Otherwise - the specified value of the <c>class</c> parameter is 
        /// displayed with the first letter capitalized.
        /// </returns>
        /// <exception cref="DirectoryComException"/>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <remarks>
        /// Use of schema caches is implied.
        /// </remarks>
        public static string GetObjectClassDisplayName(string objectClass)
        {
            // Outside a request (no HttpContext) there is no schema to consult, so the raw class
            // name is returned unchanged, without capitalization and without validation.
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            if (context != null)
            {
                IHttpContext ctx = HttpContextImpl.GetCurrent(context);
                var service = AdaxesServiceFactory.Instance.GetNearestService(ctx);
                return GetObjectClassDisplayName(service.Schema, objectClass);
            }
            return objectClass;
        }

        /// <summary>
        /// Gets the display name for the specified object class.
        /// </summary>
        /// <param name="schema">The service schema to get an object class from.</param>
        /// <param name="objectClass">Name of the object class.</param>
        /// <returns>
        /// If the value specified by the <c>adminDisplayName</c> attribute of the class exists,
        /// then that value is used. Otherwise - the specified value of the <c>class</c> parameter is 
        /// displayed with the first letter capitalized.
        /// </returns>
        /// <exception cref="DirectoryComException"/>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <remarks>
        /// Use of schema caches is implied.
        /// </remarks>
        public static string GetObjectClassDisplayName(IAdmServiceSchema schema, string objectClass)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");

            string displayName;
            try
            {
                IAdmClass oClass = GetObjectClassByName(schema, objectClass);
                displayName = oClass.AdminDisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = objectClass;
                }
            }
            catch (COMException comErr)
            {
                // Only a missing class falls back to the raw name. Any other COM failure is
                // propagated to the caller.
                if (comErr.ErrorCode == unchecked((int)0x80005004)) 
                {
                    displayName = objectClass;
                }
                else
                {
                    throw;
                }
            }

            // The display name is never empty at this point, because the null and empty cases were
            // replaced by the non-empty objectClass. That makes indexing [0] valid. For example,
            // "group" becomes "Group".
            if (!Char.IsUpper(displayName[0]))
            {
                var value = displayName.ToCharArray();
                value[0] = Char.ToUpper(value[0], CultureInfo.CurrentCulture);
                displayName = new string(value);
            }
            return displayName;
        }

        /// <summary>
        /// Gets the Rdn attribute type for the specified object class.
        /// </summary>
        /// <param name="schema">The service schema to get an object class.</param>
        /// <param name="className">Name of the class.</param>
        /// <returns>The Rdn attribute type for the specified object class.</returns>
        /// <exception cref="DirectoryComException"/>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        public static string GetObjectClassRdnType(IAdmServiceSchema schema, string className)
        {
            try
            {
                IAdmClass objectClass = GetObjectClassByName(schema, className);
                // NamingProperties is cast straight to string, which assumes the class has a
                // single naming attribute.
                return (string)((IADsClass)objectClass).NamingProperties;
            }
            catch (COMException comErr)
            {
                // A missing class is rethrown with a localized "type not supported" message that
                // keeps the COM error as its inner exception. Other errors pass through unchanged.
                if (comErr.ErrorCode != unchecked((int)0x80005004))
                {
                    throw;
                }

                string message = string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorTypeNotSupportedTemplate, className);
                throw new DirectoryComException(message, comErr);
            }
        }

        /// <summary>
        /// Converts a syntax id to an adsi data type.
        /// </summary>
        /// <param name="property">The property schema object.</param>
        /// <returns>An <see cref="T:ADSTYPEENUM"/> value.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="property"/> is <see langword="null"/>.
        /// </exception>
        public static ADSTYPEENUM GetPropertyAdsType(IADsProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            ADSTYPEENUM result;
            // Syntaxes not present in the map produce ADSTYPE_UNKNOWN rather than an exception.
            if (!PropertyTypeMap.TryGetValue(property.Syntax, out result))
            {
                result = ADSTYPEENUM.ADSTYPE_UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// Gets the schema object corresponding to the specified attribute.
        /// </summary>
        /// <param name="schema">The service schema to get an attribute.</param>
        /// <param name="name">Name of the attribute to get.</param>
        /// <returns>The schema object corresponding to the specified attribute.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="schema"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="DirectoryComException">
        /// Failure while getting the schema object.
        /// </exception>
        public static IAdmProperty GetPropertyByName(IAdmServiceSchema schema, string name)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            IADsCollection properties = schema.GetPropertiesByName(name);
            var enumerator = properties.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                // This uses the same not-found HRESULT as the class lookup, so callers can catch
                // COMException with that code.
                throw new ComExceptionBuilder(unchecked((int)0x80005004), null).CreateException();
            }
            return (IAdmProperty)enumerator.Current;
        }

        /// <summary>
        /// Gets the display name of the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property to get the display name for.</param>
        /// <param name="objectClass">Object class of the property.</param>
        /// <param name="schema">
        /// The service schema to get the property information from if it is not specified by
        /// <see cref="AttributeFriendlyNamesCache"/>.
        /// </param>
        /// <returns>The display name of the specified property.</returns>
        /// <exception cref="ArgumentException">
        /// <c>propertyName</c> is <see langword="null"/>.
        /// </exception>
        public static string GetPropertyDisplayName(string propertyName, string objectClass,
            IAdmServiceSchema schema)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // The localized friendly-name cache takes priority over the schema. The schema is only
            // consulted for names the cache does not know.
            var cache = AttributeFriendlyNamesCache.GetInstance(CultureInfo.CurrentUICulture);
            if (cache.HasFriendlyName(propertyName))
            {
                return cache.GetFriendlyName(propertyName, objectClass);
            }
            // A null schema is allowed here and skips straight to returning the raw property name.
            if (schema != null)
            {
                try
                {
                    IAdmProperty property = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
                    if (!string.IsNullOrEmpty(property.AdminDisplayName))
                    {
                        return property.AdminDisplayName;
                    }
                }
                catch (COMException) { }
            }
            return propertyName;
        }

        /// <summary>
        /// Checks if an object of the specified class can be a member of a group.
        /// </summary>
        /// <param name="objectClass">Object class to check on being group member.</param>
        /// <returns>
        /// <see langword="true"/> if an object of the specified class can be a member of a group;
        /// <see langword="false"/> if not.
        /// </returns>
        /// <remarks>
        /// The classes currently supported for this feature are:
        /// <list type="bullet">
        /// <item><term>User</term></item>
        /// <item><term>inetOrgPerson</term></item>
        /// <item><term>Contact</term></item>
        /// <item><term>organizationalPerson</term></item>
        /// <item><term>Computer</term></item>
        /// <item><term>Group</term></item>
        /// </list>
        /// </remarks>
        /// <exception cref="T:ArgumentException"/>
        public static bool CanBeGroupMember(string objectClass)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");
            // The check ignores case, and only the six listed classes qualify.
            return MemberOfMap.Contains(objectClass);
        }

        /// <summary>
        /// Checks if an object of the specified class can have members.
        /// </summary>
        /// <param name="objectClass">Object class to check on having members.</param>
        /// <returns>
        /// <see langword="true"/> if an object of the specified class can have members;
        /// <see langword="false"/> if not.
        /// </returns>
        /// <remarks>The only class currently supported for this feature is <strong>Group</strong>.</remarks>
        /// <exception cref="T:ArgumentException"/>
        public static bool CanHaveMembers(string objectClass)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");
            return MemberMap.Contains(objectClass);
        }

        /// <summary>
        /// Determines whether the specified attribute value is human readable and can be
        /// converted to a string without any problems.
        /// </summary>
        /// <param name="schema">The service schema which contains the human readable flag for an attribute.</param>
        /// <param name="propertyName">Name of the attribute.</param>
        /// <returns>
        /// <see langword="true"/> if this attribute is human readable; otherwise, 
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="schema"/> is <see langword="null"/>.
        /// </exception>
        public static bool IsHumanReadable(IAdmServiceSchema schema, string propertyName)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            IAdmProperty prop;
            try
            {
                // A missing or invalid property name counts as human readable here rather than
                // raising an error.
                prop = GetPropertyByName(schema, propertyName);
            }
            catch (COMException)
            {
                //at least, one usage of this method doesn't set any LDAP or internal class for 
                //attribute's display name retrieving. Because of this further search will always
                //be unsuccessful. 
                return true;
            }
            return prop.IsHumanReadable;
        }

        /// <summary>
        /// Creates a mapping from ADSI schema syntaxes to ADS_TYPEENUM constants.
        /// </summary>
        /// <remarks>
        /// Mapping created in accordance with MSDN collateral.
        /// </remarks>
        /// <returns>The created mapping.</returns>
        private static Dictionary<string, ADSTYPEENUM> CreatePropertyTypeMap()
        {
            // Keys are compared case-insensitively. Assigning with the indexer means a repeated
            // syntax key would overwrite the earlier entry instead of throwing.
            var result = new Dictionary<string, ADSTYPEENUM>(StringComparer.OrdinalIgnoreCase);
            result[SyntaxAccessPointDN] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxAttributeTypeDescription] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxAudio] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxBinary] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxBitString] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxBoolean] = ADSTYPEENUM.ADSTYPE_BOOLEAN;
            result[SyntaxCaseExactString] = ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING;
            result[SyntaxCaseIgnoreString] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxCertificate] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxCertificateList] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxCertificatePair] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxCountry] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxDataQualitySyntax] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxDeliveryMethod] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxDirectoryString] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxDN] = ADSTYPEENUM.ADSTYPE_DN_STRING;
            result[SyntaxDsaQualitySyntax] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxEnhancedGuide] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxFacsimileTelephoneNumber] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxFax] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            // GeneralizedTime, Time and UTCTime all map to the same UTC time type.
            result[SyntaxGeneralizedTime] = ADSTYPEENUM.ADSTYPE_UTC_TIME;
            result[SyntaxTime] = ADSTYPEENUM.ADSTYPE_UTC_TIME;
            result[SyntaxGuide] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxIA5String] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxInteger] = ADSTYPEENUM.ADSTYPE_INTEGER;
            result[SyntaxInteger8] = ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
            result[SyntaxJpeg] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxMailPreference] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxNameAndOptionalUid] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxNumericString] = ADSTYPEENUM.ADSTYPE_NUMERIC_STRING;
            result[SyntaxObjectClassDescription] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxOctetString] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxOid] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxOrName] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxOtherMailBox] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxPostalAddress] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxPresentationAddress] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxPrintableString] = ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING;
            result[SyntaxObjectSecurityDescriptor] = ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR;
            result[SyntaxTelephoneNumber] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxTeletexTerminalIdentifier] = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
            result[SyntaxTelexNumber] = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
            result[SyntaxUtcTime] = ADSTYPEENUM.ADSTYPE_UTC_TIME;
            result[SyntaxDnWithBinary] = ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY;
            result[SyntaxDnWithString] = ADSTYPEENUM.ADSTYPE_DN_WITH_STRING;
            return result;
        }

        /// <summary>
        /// Creates a mapping of object classes that can be group members.
        /// </summary>
        /// <returns>The created mapping.</returns>
        private static HashSet<string> CreateMemberOfMap()
        {
            // This set is wider than personObjectClasses: it also accepts group,
            // organizationalPerson and computer.
            return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                       {
                            "group",
                            "user",
                            "inetOrgPerson",
                            "contact",
                            "organizationalPerson",
                            "computer"
                        };
        }

        /// <summary>
        /// Creates a mapping of object classes that can have a <c>member</c> attribute.
        /// </summary>
        /// <returns>The created mapping.</returns>
        private static HashSet<string> CreateMemberMap()
        {
            // Only "group" can hold members. The comparison ignores case.
            return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                       {
                            "group"
                        };
        }
        
        #endregion
    }
}
