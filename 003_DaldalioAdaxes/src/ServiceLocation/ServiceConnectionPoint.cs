/*
 * Holds the attributes of an LDAP serviceConnectionPoint object and moves them between three
 * forms. CopyFrom reads an LDAP search result, ToAddRequest builds an AddRequest that creates the
 * object, and GetObjectData with the protected constructor handles .NET serialization. Reading
 * rejects an entry lacking the serviceConnectionPoint object class and uses the merged keyword
 * Instance.DnsHostName when serviceDNSName is empty. The keyword and binding lists are owned here
 * and exposed through wrappers. The string setters reject null or empty values, and DnsNameType
 * accepts only A or SRV.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Runtime.Serialization;
using System.Security;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.ServiceLocation
{
    /// <summary>
    /// Service connection point.
    /// </summary>
    [Serializable]
    public class ServiceConnectionPoint : ISerializable
    {
        /// <summary>
        /// Names under which values are stored in SerializationInfo. keyKeywords, keyVendor and
        /// keyDescription also serve as LDAP attribute names in ToAddRequest and CopyFrom.
        /// </summary>
        private const string keyDistinguishedName = "distinguishedName";
        private const string keyCommonName = "commonName";
        private const string keyGuid = "guid";
        private const string keyKeywords = "keywords";
        private const string keyDnsName = "dnsName";
        private const string keyDnsNameType = "dnsNameType";
        private const string keyBindingInformation = "bindingInformation";
        private const string keyClassName = "className";
        private const string keyVendor = "vendor";
        private const string keyDescription = "description";

        internal const string CurrentComputerScpName = "Adaxes";
        internal const string AdaxesClassName = "Adaxes";

        private string distinguishedName;
        private string commonName;
        private Guid guid;
        /// <summary>
        /// Created empty by the public constructor and then filled from a search entry or from
        /// serialized arrays; the Keywords and BindingInformation properties wrap these lists.
        /// </summary>
        private List<string> keywords;
        private string dnsName;
        private string dnsNameType;
        private List<string> bindingInformation;
        private string className;
        private string vendor;
        private string description;
        /// <summary>
        /// Set only by CopyFrom from the directory's whenChanged attribute. Serialization neither
        /// writes nor reads it, so a deserialized copy reports default(DateTime).
        /// </summary>
        private DateTime whenChanged;

        /// <summary>
        /// Creates a new instance of ServiceConnectionPoint class.
        /// </summary>
        public ServiceConnectionPoint()
        {
            this.keywords = new List<string>();
            this.bindingInformation = new List<string>();
        }

        internal ServiceConnectionPoint(SearchResultEntry entry)
            : this()
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // CopyFrom throws ArgumentException when the entry does not carry the
            // serviceConnectionPoint object class, so construction fails for such entries.
            this.CopyFrom(entry);
        }

        /// <summary>
        /// Used by serializer.
        /// </summary>
        protected ServiceConnectionPoint(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Each value is read under the same key GetObjectData used. The two lists arrive as
            // string arrays and are copied into new lists.
            this.distinguishedName = info.GetString(keyDistinguishedName);
            this.commonName = info.GetString(keyCommonName);

            this.guid = (Guid)info.GetValue(keyGuid, typeof(Guid));
            this.keywords = new List<string>((string[])info.GetValue(keyKeywords, typeof(string[])));
            this.dnsName = info.GetString(keyDnsName);
            this.dnsNameType = info.GetString(keyDnsNameType);
            this.bindingInformation = new List<string>((string[])info.GetValue(keyBindingInformation, typeof(string[])));
            this.className = info.GetString(keyClassName);
            this.vendor = info.GetString(keyVendor);
            this.description = info.GetString(keyDescription);
        }

        /// <summary>
        /// Serializes service connection point.
        /// </summary>
        /// <param name="info">Storage.</param>
        /// <param name="context">Context.</param>
        [SecurityCritical]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue(keyDistinguishedName, this.distinguishedName);
            info.AddValue(keyCommonName, this.commonName);

            info.AddValue(keyGuid, this.guid);
            // Lists are written as arrays so the deserializing constructor can read them back with
            // typeof(string[]).
            info.AddValue(keyKeywords, this.keywords.ToArray());
            info.AddValue(keyDnsName, this.dnsName);
            info.AddValue(keyDnsNameType, this.dnsNameType);
            info.AddValue(keyBindingInformation, this.bindingInformation.ToArray());
            info.AddValue(keyClassName, this.className);
            info.AddValue(keyVendor, this.vendor);
            info.AddValue(keyDescription, this.description);
        }

        /// <summary>
        /// Gets or sets distinguished name of service connection point.
        /// </summary>
        public string DistinguishedName
        {
            get { return this.distinguishedName; }
            set
            {
                // The setters validate their input, but CopyFrom and the deserializing constructor
                // assign fields directly, so fields can hold null values a setter would reject.
                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.distinguishedName = value;
            }
        }

        /// <summary>
        /// Gets or sets common name of service connection point.
        /// </summary>
        /// <remarks>
        /// Is used only if DistinguishedName is not set.
        /// </remarks>
        public string CommonName
        {
            get { return this.commonName; }
            set
            {
                // Once a distinguished name is set, whether by its setter, CopyFrom or
                // deserialization, this setter always throws InvalidOperationException.
                if (distinguishedName != null)
                {
                    throw new InvalidOperationException();
                }

                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.commonName = value;
            }
        }

        /// <summary>
        /// Gets or sets endpoint unique identifier.
        /// </summary>
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// Gets collection of keywords.
        /// </summary>
        public Collection<string> Keywords
        {
            // Collection<string> wraps the list it is given instead of copying it, so items added
            // or removed through this property change the keywords that ToAddRequest writes.
            get { return new Collection<string>(this.keywords); }
        }

        /// <summary>
        /// Gets or sets the Internet domain name of the computer on which
        /// an Adaxes service is running and to which this SCP object refers.
        /// </summary>
        public string DnsName
        {
            get { return this.dnsName; }
            set
            {
                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.dnsName = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of value used to specify the computer name in
        /// the DnsName attribute. Possible values are "A" and "SRV".
        /// </summary>
        public string DnsNameType
        {
            get { return this.dnsNameType; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Accepts "a" or "srv" in any letter case but stores the value exactly as given.
                if (!value.Equals("A", StringComparison.OrdinalIgnoreCase)
                    && !value.Equals("SRV", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException(Strings.ErrorWrongDnsNameType);
                }

                this.dnsNameType = value;
            }
        }

        /// <summary>
        /// Gets collection of additional connection strings.
        /// </summary>
        public Collection<string> BindingInformation
        {
            // Same wrapping as Keywords: changes made through the returned collection reach the
            // list ToAddRequest writes as serviceBindingInformation.
            get { return new Collection<string>(this.bindingInformation); }
        }

        /// <summary>
        /// Gets or sets a string specifying a Universal Naming Convention
        /// (UNC) name for the primary system agent for the service.
        /// </summary>
        public string ClassName
        {
            get { return this.className; }
            set
            {
                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.className = value;
            }
        }

        /// <summary>
        /// Gets or sets company name.
        /// </summary>
        public string Vendor
        {
            get { return this.vendor; }
            set
            {
                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.vendor = value;
            }
        }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
                this.description = value;
            }
        }

        /// <summary>
        /// Gets time when this SCP was last modified.
        /// </summary>
        public DateTime WhenChanged
        {
            get { return this.whenChanged; }
        }

        internal static string ConvertGuidToString(Guid guid)
        {
            // The "B" format gives the 32 hex digits in hyphenated groups enclosed in braces.
            return guid.ToString("B");
        }

        /// <summary>
        /// Builds a request with the four object classes, cn, keywords, DNS name and type, binding
        /// information and class name. Vendor is added only when windows2003 is true and a vendor
        /// is set, and description only when one is set.
        /// </summary>
        internal AddRequest ToAddRequest(bool windows2003)
        {
            AddRequest result = new AddRequest();

            // Without a distinguished name, the request's DistinguishedName is left unassigned.
            if (this.DistinguishedName != null)
            {
                result.DistinguishedName = this.DistinguishedName;
            }

            // objectClass.
            DirectoryAttribute attribute =
                new DirectoryAttribute("objectClass");

            // CopyFrom later accepts an entry only if one of its object classes is
            // serviceConnectionPoint, which this list includes.
            string[] objectClasses =
            {
                "top",
                "leaf",
                "connectionPoint",
                "serviceConnectionPoint",
            };

            foreach (string objectClass in objectClasses)
            {
                attribute.Add(objectClass);
            }

            result.Attributes.Add(attribute);

            // cn.
            attribute = new DirectoryAttribute("cn", this.CommonName);
            // cn comes from CommonName as stored; the distinguished name is not parsed here.
            result.Attributes.Add(attribute);

            // keywords.
            attribute = new DirectoryAttribute(keyKeywords);
            // Keywords are written exactly as stored. Nothing here splits long values;
            // KeywordsProcessor.Assemble does that.
            foreach (string strKeyword in this.keywords)
            {
                attribute.Add(strKeyword);
            }

            result.Attributes.Add(attribute);

            // serviceDNSName.
            attribute = new DirectoryAttribute("serviceDNSName", this.dnsName);
            result.Attributes.Add(attribute);

            // serviceDNSNameType.
            attribute = new DirectoryAttribute("serviceDNSNameType",
                                               this.dnsNameType);
            result.Attributes.Add(attribute);

            // serviceBindingInformation.
            attribute = new DirectoryAttribute("serviceBindingInformation");
            foreach (string strBindingInformation in this.bindingInformation)
            {
                attribute.Add(strBindingInformation);
            }

            result.Attributes.Add(attribute);

            // serviceClassName.
            attribute =
                new DirectoryAttribute("serviceClassName", this.className);
            result.Attributes.Add(attribute);

            // Vendor is left out whenever windows2003 is false, even if a vendor is set.
            if (windows2003 && this.vendor != null)
            {
                attribute = new DirectoryAttribute(keyVendor, this.vendor);
                result.Attributes.Add(attribute);
            }

            if (this.description != null)
            {
                attribute = new DirectoryAttribute(keyDescription, this.description);
                result.Attributes.Add(attribute);
            }

            return result;
        }

        private void CopyFrom(SearchResultEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            this.distinguishedName = entry.DistinguishedName;
            // The common name is taken from the leaf of the parsed distinguished name rather than
            // from a cn attribute.
            this.commonName = new DN(this.distinguishedName).Leaf.Value;

            // guid.
            byte[] attributeValue = LdapSearchHelper.GetBinaryValue(entry,
                "objectGuid",
                throwIfNotThere: false);

            // objectGuid is optional. When present, its bytes go to the Guid constructor, which
            // throws ArgumentException unless there are exactly 16.
            if (attributeValue != null)
            {
                this.guid = new System.Guid(attributeValue);
            }

            // Check class.
            bool hasScpClass = Array.Exists(LdapSearchHelper.GetTextValues(entry,
                    "objectClass", true), IsScpObjectClass);

            // The class check runs after the name and GUID are copied, so a rejected entry leaves
            // this instance partly filled when the ArgumentException is thrown.
            if (!hasScpClass)
            {
                throw new ArgumentException(ServiceLocationStrings.ErrorEntryIsNotScpEntry, "entry");
            }

            // keywords.
            string[] temp = LdapSearchHelper.GetTextValues(entry, keyKeywords, false);
            if (temp != null)
            {
                // Raw keyword values are appended as they are; split parts stay separate in the
                // list and are merged only when parsed.
                this.keywords.AddRange(temp);
            }

            // serviceDNSName.
            this.dnsName = LdapSearchHelper.GetTextValue(entry,
                "serviceDNSName",
                false);

            if (String.IsNullOrEmpty(this.dnsName))
            {
                // For example, keywords "Instance.DnsHostName:0=ab" and
                // "Instance.DnsHostName:1=cd" are merged by KeywordsProcessor.Parse into "abcd".
                // If the key is absent, TryGetValue sets dnsName to null.
                IDictionary<string, string> parsedKeywords = KeywordsProcessor.Parse(this.keywords);
                parsedKeywords.TryGetValue("Instance.DnsHostName", out this.dnsName);
            }

            // serviceDnsNameType.
            this.dnsNameType = LdapSearchHelper.GetTextValue(entry,
                "serviceDNSNameType",
                throwIfNotThere: false);

            // serviceBindingInformation.
            temp = LdapSearchHelper.GetTextValues(entry,
                "serviceBindingInformation", throwIfNotThere: false);
            if (temp != null)
            {
                // Binding values are appended to the list the constructor created, like keywords.
                this.bindingInformation.AddRange(temp);
            }

            // serviceClassName.
            this.className = LdapSearchHelper.GetTextValue(entry,
                "serviceClassName",
                throwIfNotThere: false);

            // vendor
            this.vendor = LdapSearchHelper.GetTextValue(entry, keyVendor, throwIfNotThere: false);

            // description.
            this.description = LdapSearchHelper.GetTextValue(entry, keyDescription, throwIfNotThere: false);

            // whenChanged.
            string text = LdapSearchHelper.GetTextValue(entry,
                "whenChanged",
                false);

            if (!String.IsNullOrEmpty(text))
            {
                // The boolean result of the parse is ignored, and a missing or empty attribute
                // leaves whenChanged at default(DateTime).
                Transform.TryParseGeneralizedTime(text, out this.whenChanged);
            }
        }

        private static bool IsScpObjectClass(string s)
        {
            // The match is ordinal and ignores case, so "ServiceConnectionPoint" in any letter
            // case counts.
            return StringComparer.OrdinalIgnoreCase.Equals(s,
                "serviceConnectionPoint");
        }
    }
}
