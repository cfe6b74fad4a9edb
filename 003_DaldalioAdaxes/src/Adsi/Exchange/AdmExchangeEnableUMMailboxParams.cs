/*
 * Holds the settings for enabling a unified messaging mailbox and exposes them to COM through
 * IAdmExchangeEnableUMMailboxParams. The settings are a policy reference, a PIN with its expiry
 * flag, an extension with its auto-generation flag, and a SIP resource identifier or an E.164
 * address. The values round-trip through XML attributes in ReadXml and WriteXml. The prototype
 * constructor and Clone copy them, and Equals and GetHashCode compare them by value. The public
 * setters keep at most one of the SIP identifier and the E.164 address non-empty.
 * ResolveContainedValueReferences replaces value references in the stored values and strips
 * characters not allowed in the SIP identifier and the E.164 address.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.ValueReferences;

    [Serializable]
    [ComVisible(true)]
    [Guid("87E05E0E-08DA-4233-B702-2CB054F77911")]
    [ProgId("Adaxes.AdmExchangeEnableUMMailboxParams")]
    public class AdmExchangeEnableUMMailboxParams :
        IAdmExchangeEnableUMMailboxParams, IXmlSerializable
    {
        private const string XmlAttributePolicy = "policy";
        private const string XmlAttributePin = "pin";
        private const string XmlAttributePinExpired = "pinExpired";
        private const string XmlAttributeExtension = "extension";
        private const string XmlAttributeExtensionAutoGenerationEnabled = "extensionAutoGenerationEnabled";
        private const string XmlAttributeSipResourceIdentifier = "sipResourceIdentifier";
        private const string XmlAttributeE164Address = "e164Address";
        private const string XsdType = "ExchangeEnableUMMailboxParams";
        private const string XmlVersion = "1.0";

        /// <summary>
        /// A null value means no policy is chosen. When the policy is set through the copy
        /// constructor, ReadXml or PolicyInternal, it is stored as a configuration reference of the
        /// UM mailbox policy type.
        /// </summary>
        private AdmObjectReference policy;
        private string pin;
        /// <summary>
        /// Defaults to true for instances built with the parameterless constructor. The copy
        /// constructor and ReadXml overwrite it.
        /// </summary>
        private bool pinExpired = true;
        private string extension;
        /// <summary>
        /// Defaults to true, like pinExpired, until a prototype or XML supplies a value.
        /// </summary>
        private bool extensionAutoGenerationEnabled = true;
        private string sipResourceIdentifier;
        private string e164Address;

        public AdmExchangeEnableUMMailboxParams()
        {
        }

        /// <summary>
        /// Reads the prototype through its interface getters, so a null string in the prototype
        /// becomes an empty string in the copy. Equals treats null and empty alike, so the copy
        /// still compares equal. The policy is wrapped in a new UM-policy configuration reference,
        /// so the copy holds its own reference object.
        /// </summary>
        public AdmExchangeEnableUMMailboxParams(IAdmExchangeEnableUMMailboxParams prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            if (prototype.Policy != null)
            {
                this.policy = new AdmExchangeConfigurationObjectReference(
                    prototype.Policy,
                    ExchangeConfigurationObjectReferenceType.UMMailboxPolicy);
            }

            this.pin = prototype.Pin;
            this.pinExpired = prototype.PinExpired;
            this.extension = prototype.Extension;
            this.extensionAutoGenerationEnabled = prototype.ExtensionAutoGenerationEnabled;
            this.sipResourceIdentifier = prototype.SipResourceIdentifier;
            this.e164Address = prototype.E164Address;
        }

        /// <summary>
        /// Returns the stored reference as is. The setter first wraps any foreign
        /// IAdmObjectReference implementation in an AdmObjectReference, and PolicyInternal then
        /// re-wraps it as a UM mailbox policy reference.
        /// </summary>
        public IAdmObjectReference Policy
        {
            get
            {
                return this.PolicyInternal;
            }

            set
            {
                if (value == null)
                {
                    this.PolicyInternal = null;
                    return;
                }

                AdmObjectReference admObjRef = value as AdmObjectReference;
                if (admObjRef == null)
                {
                    admObjRef = new AdmObjectReference(value);
                }

                this.PolicyInternal = admObjRef;
            }
        }

        public string Pin
        {
            get
            {
                // A null field means the PIN is unset. Callers always get a string, and WriteXml
                // leaves the attribute out when the PIN is null or empty.
                return this.pin ?? string.Empty;
            }

            set
            {
                this.pin = value;
            }
        }

        public bool PinExpired
        {
            get
            {
                return this.pinExpired;
            }

            set
            {
                this.pinExpired = value;
            }
        }

        public bool ExtensionAutoGenerationEnabled
        {
            get
            {
                return this.extensionAutoGenerationEnabled;
            }

            set
            {
                this.extensionAutoGenerationEnabled = value;
            }
        }

        public string Extension
        {
            get
            {
                return this.extension ?? string.Empty;
            }

            set
            {
                this.extension = value;
            }
        }

        public string SipResourceIdentifier
        {
            get
            {
                return this.sipResourceIdentifier ?? string.Empty;
            }

            set
            {
                this.sipResourceIdentifier = value;
                if (!string.IsNullOrEmpty(value))
                {
                    this.e164Address = null;
                }
            }
        }

        public string E164Address
        {
            get
            {
                return this.e164Address ?? string.Empty;
            }

            set
            {
                // This mirrors SipResourceIdentifier: a non-empty address clears the SIP
                // identifier, so the two stay mutually exclusive through the setters.
                this.e164Address = value;
                if (!string.IsNullOrEmpty(value))
                {
                    this.sipResourceIdentifier = null;
                }
            }
        }

        /// <summary>
        /// Goes through the copy constructor, so nulls come back as empty strings and the policy is
        /// re-wrapped rather than shared.
        /// </summary>
        public IAdmExchangeEnableUMMailboxParams Clone()
        {
            return new AdmExchangeEnableUMMailboxParams(this);
        }

        /// <summary>
        /// Builds an extension from the first extensionLengthArg digits of the object's
        /// telephoneNumber and ignores every other character. For example, "+1 (425) 555-0100" with
        /// length 4 yields "1425". A length of zero returns empty, and a negative length throws.
        /// </summary>
        public string GenerateDefaultExtension(IAdmTop admObjectArg, int extensionLengthArg)
        {
            if (admObjectArg == null)
            {
                throw new ArgumentNullException("admObjectArg");
            }

            if (extensionLengthArg < 0)
            {
                throw new ArgumentOutOfRangeException("extensionLengthArg");
            }

            if (extensionLengthArg == 0)
            {
                return string.Empty;
            }

            string phone;
            try
            {
                // A COMException from reading the property is treated as "no phone", and the
                // method returns an empty extension instead of failing.
                phone = (string) admObjectArg.Get("telephoneNumber");
            }
            catch (COMException)
            {
                return string.Empty;
            }

            // The capacity is capped at the phone length, because the result can never hold more
            // characters than the phone string has.
            StringBuilder sb = new StringBuilder(Math.Min(extensionLengthArg, phone.Length));
            foreach (char ch in phone)
            {
                if (char.IsDigit(ch))
                {
                    sb.Append(ch);
                    // The loop stops as soon as enough digits are collected, so later digits of a
                    // long number are dropped.
                    if (sb.Length == extensionLengthArg)
                    {
                        break;
                    }
                }
            }

            // If there are too few digits, no partial extension is returned. For example, "555-01"
            // has five digits, so a request for 6 returns an empty string.
            return sb.Length == extensionLengthArg
                ? sb.ToString()
                : string.Empty;
        }

        public XmlSchema GetSchema()
        {
            // Returning null from IXmlSerializable.GetSchema is the standard convention; the type
            // carries no inline schema here.
            return null;
        }

        /// <summary>
        /// Reads the current element's attributes, which use the names that WriteXml writes.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // The policy attribute holds the string that WriteXml produced with
            // policy.Serialize(). It is rebuilt as a UM mailbox policy reference, and when the
            // attribute is absent the current policy is left unchanged.
            string admUrl = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributePolicy, null, false);
            if (admUrl != null)
            {
                this.policy = new AdmExchangeConfigurationObjectReference(
                    admUrl,
                    ExchangeConfigurationObjectReferenceType.UMMailboxPolicy);
            }

            // Unlike the policy, every other field is assigned whatever the helper returns for the
            // attribute, including when the attribute is missing.
            this.pin = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributePin, null, false);

            this.pinExpired = XmlSerializationHelper.ReadBoolAttribute(
                reader,
                XmlAttributePinExpired,
                null,
                false);

            this.extension = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeExtension, null, false);
            this.extensionAutoGenerationEnabled = XmlSerializationHelper.ReadBoolAttribute(
                reader,
                XmlAttributeExtensionAutoGenerationEnabled,
                null,
                false);

            this.sipResourceIdentifier = XmlSerializationHelper.ReadStringAttribute(
                reader,
                XmlAttributeSipResourceIdentifier,
                null,
                false);

            this.e164Address = XmlSerializationHelper.ReadStringAttribute(
                reader,
                XmlAttributeE164Address,
                null,
                false);
        }

        /// <summary>
        /// Writes the xsi:type and the version first, then one attribute per value. A null policy
        /// and null or empty strings are omitted, while both boolean flags are always written.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(
                writer,
                new XmlQualifiedName(XsdType, "http://vendor.example/schema"));

            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            if (this.policy != null)
            {
                writer.WriteAttributeString(XmlAttributePolicy, null, this.policy.Serialize());
            }

            if (!string.IsNullOrEmpty(this.pin))
            {
                writer.WriteAttributeString(XmlAttributePin, null, this.pin);
            }

            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributePinExpired, null, this.pinExpired);

            if (!string.IsNullOrEmpty(this.extension))
            {
                writer.WriteAttributeString(XmlAttributeExtension, null, this.extension);
            }

            XmlSerializationHelper.WriteBoolAttribute(
                writer,
                XmlAttributeExtensionAutoGenerationEnabled,
                null,
                this.extensionAutoGenerationEnabled);

            if (!string.IsNullOrEmpty(this.sipResourceIdentifier))
            {
                writer.WriteAttributeString(XmlAttributeSipResourceIdentifier, null, this.sipResourceIdentifier);
            }

            if (!string.IsNullOrEmpty(this.e164Address))
            {
                writer.WriteAttributeString(XmlAttributeE164Address, null, this.e164Address);
            }
        }

        /// <summary>
        /// Compares strings through the getters, so null and empty count as equal. For example, a
        /// pin of null equals a pin of "". All string comparisons are ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            AdmExchangeEnableUMMailboxParams other = obj as AdmExchangeEnableUMMailboxParams;
            if (other == null)
            {
                return false;
            }

            return StringComparer.Ordinal.Equals(other.PolicyInternal, this.PolicyInternal) &&
                   StringComparer.Ordinal.Equals(other.Pin, this.Pin) &&
                   other.PinExpired == this.PinExpired &&
                   StringComparer.Ordinal.Equals(other.Extension, this.Extension) &&
                   other.ExtensionAutoGenerationEnabled == this.ExtensionAutoGenerationEnabled &&
                   StringComparer.Ordinal.Equals(other.SipResourceIdentifier, this.SipResourceIdentifier) &&
                   StringComparer.Ordinal.Equals(other.E164Address, this.E164Address);
        }

        /// <summary>
        /// Mixes each value into the running hash by multiplying by 397 and XOR-ing. The string
        /// members go through the getters, so null and empty produce the same hash, which matches
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = (this.policy != null ? StringComparer.Ordinal.GetHashCode(this.policy) : 0);
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(this.Pin);
            hashCode = (hashCode * 397) ^ this.PinExpired.GetHashCode();
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(this.Extension);
            hashCode = (hashCode * 397) ^ this.ExtensionAutoGenerationEnabled.GetHashCode();
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(this.SipResourceIdentifier);
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(this.E164Address);
            return hashCode;
        }

        /// <summary>
        /// Keeps the stored policy typed as a UM mailbox policy configuration reference. A
        /// reference of another class, or of another configuration type, is wrapped anew, and one
        /// that already matches is stored as is.
        /// </summary>
        internal AdmObjectReference PolicyInternal
        {
            get
            {
                return this.policy;
            }

            set
            {
                if (value == null)
                {
                    this.policy = null;
                    return;
                }

                AdmExchangeConfigurationObjectReference excfgObjRef = value as AdmExchangeConfigurationObjectReference;
                if (excfgObjRef == null || excfgObjRef.ObjectReferenceType != ExchangeConfigurationObjectReferenceType.UMMailboxPolicy)
                {
                    excfgObjRef = new AdmExchangeConfigurationObjectReference(
                        value,
                        ExchangeConfigurationObjectReferenceType.UMMailboxPolicy);
                }

                this.policy = excfgObjRef;
            }
        }

        /// <summary>
        /// Passes each non-empty value through a value-reference resolver under its own parameter
        /// name. Problems go into warnings, and the resolved values replace the stored ones.
        /// </summary>
        internal void ResolveContainedValueReferences(
            ResolveValueReferenceContext context,
            List<string> warnings)
        {
            if (this.policy != null)
            {
                ExchangeParameterValueReferenceResolver resolver = ExchangeParameterValueReferenceResolver
                    .Create(typeof(AdmObjectReference));
                this.policy = (AdmObjectReference)resolver.ResolveValueReferences(
                    this.policy,
                    context,
                    ExchangeParameterNames.ExchangeUnifiedMessagingMailboxPolicy,
                    warnings);
            }

            if (!string.IsNullOrEmpty(this.pin))
            {
                ExchangeParameterValueReferenceResolver resolver = ExchangeParameterValueReferenceResolver
                    .Create(typeof(string));
                this.pin = (string)resolver.ResolveValueReferences(
                    this.pin,
                    context,
                    ExchangeParameterNames.ExchangeUnifiedMessagingPin,
                    warnings);
            }

            if (!string.IsNullOrEmpty(this.extension))
            {
                ExchangeParameterValueReferenceResolver resolver = ExchangeParameterValueReferenceResolver
                    .Create(typeof(string));
                this.extension = (string)resolver.ResolveValueReferences(
                    this.extension,
                    context,
                    ExchangeParameterNames.ExchangeUnifiedMessagingMailboxExtension,
                    warnings);
            }

            if (!string.IsNullOrEmpty(this.sipResourceIdentifier))
            {
                string sipUri = (string)ExchangeParameterValueReferenceResolver
                    .Create(typeof(string))
                    .ResolveValueReferences(
                        this.sipResourceIdentifier,
                        context,
                        ExchangeParameterNames.ExchangeUnifiedMessagingSIPResourceIdentifier,
                        warnings);
                this.sipResourceIdentifier = StripInvalidChars(
                    sipUri,
                    x => char.IsDigit(x) ||
                         char.IsLetter(x) ||
                         x == '@' ||
                         x == '.' ||
                         x == '_' ||
                         x == '-' ||
                         x == '%');
            }

            if (!string.IsNullOrEmpty(this.e164Address))
            {
                string sipUri = (string)ExchangeParameterValueReferenceResolver
                    .Create(typeof(string))
                    .ResolveValueReferences(
                        this.e164Address,
                        context,
                        ExchangeParameterNames.ExchangeUnifiedMessagingE169Number,
                        warnings);
                // Only '+' and digits are kept. For example, "+1 (425) 555-0100" becomes
                // "+14255550100".
                this.e164Address = StripInvalidChars(sipUri, x => x == '+' || char.IsDigit(x));
            }
        }

        /// <summary>
        /// Returns null for null or empty input. Otherwise it returns the characters the validator
        /// accepts, in order, which can be an empty string if none pass.
        /// </summary>
        private static string StripInvalidChars(
            string str,
            Func<char, bool> validator)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder(str.Length);
            foreach (char ch in str)
            {
                if (validator(ch))
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }
    }
}
