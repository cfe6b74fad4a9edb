/*
 * Holds a mailbox's last logon date and user, its size and item count, and three storage quotas.
 * The values are set either through the constructor and InitQuotas, or by reading XML attributes,
 * and are written back as XML attributes. Public getters turn missing values into defaults
 * (DateTime.MinValue, an empty string, zero, a default size), except the quotas, which stay null.
 * Size getters return newly built AdmByteQuantifiedSize objects. The last logon date is kept in
 * the form produced by DateTimeValueExchangeParameter.ConvertToInternal and converted back when
 * read through LastLogonDateInternal. Equals and GetHashCode use all seven values, read through
 * the internal properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable(), XmlSchemaProvider("GetSchema")]
    internal sealed class AdmExchangeMailboxUsageInfo : IAdmExchangeMailboxUsageInfo, IXmlSerializable
    {
        /// <summary>
        /// Kept in internal form when set through LastLogonDateInternal. ReadXml and WriteXml use
        /// this field directly, with no conversion, so XML carries the internal form. Null means no
        /// date.
        /// </summary>
        private DateTime? lastLogonDate;
        private string lastLogonUserName;
        /// <summary>
        /// Null means no size is known; the public Size getter then returns a default-constructed
        /// size instead of null.
        /// </summary>
        private AdmByteQuantifiedSize size;
        private int? totalItemCount;
        /// <summary>
        /// The three quotas are null until InitQuotas or ReadXml sets them, and their public
        /// getters pass that null on.
        /// </summary>
        private AdmByteQuantifiedSize issueWarningQuota;
        private AdmByteQuantifiedSize prohibitSendQuota;
        private AdmByteQuantifiedSize prohibitSendReceiveQuota;

        #region Static region
        /// <summary>
        /// Schema type name returned by the static GetSchema that XmlSchemaProvider names.
        /// </summary>
        private const string XsdType = "ExchangeMailboxUsageInfo";

        /// <summary>
        /// Attribute names shared by ReadXml and WriteXml, so changing one changes the XML format
        /// in both directions.
        /// </summary>
        private const string LastLogonDateXmlAttr = "lastLogonDate";
        private const string LastLogonUserNameXmlAttr = "lastLogonUserName";
        private const string SizeXmlAttr = "size";
        private const string TotalItemCountXmlAttr = "totalItemCount";

        private const string IssueWarningQuotaXmlAttr = "issueWarningQuota";
        private const string ProhibitSendQuotaXmlAttr = "prohibitSendQuota";
        private const string ProhibitSendReceiveQuotaXmlAttr = "prohibitSendReceiveQuota";

        #endregion

        #region Constructors/destructors region
        /// <summary>
        /// Leaves every field null; ReadXml fills them afterwards.
        /// </summary>
        public AdmExchangeMailboxUsageInfo()
        {
        }

        /// <exception cref="ArgumentOutOfRangeException">totalItemCount is less than 0.</exception>
        public AdmExchangeMailboxUsageInfo(DateTime? lastLogonDate, string lastLogonUserName, AdmByteQuantifiedSize size, int? totalItemCount)
        {
            // A lifted comparison with null is false, so a null count passes the check. For
            // example, -1 throws, while null and 0 are accepted.
            if (totalItemCount < 0)
            {
                throw new ArgumentOutOfRangeException(TotalItemCountXmlAttr);
            }

            // Set through the internal property so the date is stored converted. The quotas are
            // not taken here and stay null until InitQuotas.
            LastLogonDateInternal = lastLogonDate;
            this.lastLogonUserName = lastLogonUserName;
            this.size = size;
            this.totalItemCount = totalItemCount;
        }
        #endregion

        #region Properties region
        public DateTime LastLogonDate
        {
            get
            {
                // A missing date reads as DateTime.MinValue; a present one is converted back from
                // the internal form.
                return LastLogonDateInternal ?? DateTime.MinValue;
            }
        }

        public string LastLogonUserName
        {
            get
            {
                return lastLogonUserName ?? string.Empty;
            }
        }

        public IAdmByteQuantifiedSize Size
        {
            get
            {
                // Builds a new AdmByteQuantifiedSize from the stored one on each call, or a
                // default-constructed one when none is stored, so this getter never returns null.
                return size == null ? new AdmByteQuantifiedSize() : new AdmByteQuantifiedSize(size);
            }
        }

        public int TotalItemCount
        {
            get
            {
                // A missing count reads as 0, so the public value cannot tell "unknown" from an
                // empty mailbox; TotalItemCountInternal keeps the null.
                return totalItemCount ?? 0;
            }
        }

        public IAdmByteQuantifiedSize IssueWarningQuota
        {
            get
            {
                // Unlike Size, a missing quota is returned as null rather than as a default size.
                return IssueWarningQuotaInternal == null ? null : new AdmByteQuantifiedSize(IssueWarningQuotaInternal);
            }
        }

        public IAdmByteQuantifiedSize ProhibitSendQuota
        {
            get
            {
                return ProhibitSendQuotaInternal == null ? null : new AdmByteQuantifiedSize(ProhibitSendQuotaInternal);
            }
        }

        public IAdmByteQuantifiedSize ProhibitSendReceiveQuota
        {
            get
            {
                return ProhibitSendReceiveQuotaInternal == null ? null : new AdmByteQuantifiedSize(ProhibitSendReceiveQuotaInternal);
            }
        }
        #endregion

        #region Methods region
        /// <exception cref="ArgumentNullException">schemas is null (Nothing in Visual Basic.</exception>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Xml.XmlQualifiedName.#ctor(System.String,System.String)", Justification = "This method is a special method because it is a schema provider for the XmlSchemaProvider attribute.")]
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            // Called through the XmlSchemaProvider attribute. It adds the shared core schema to
            // the set and returns XsdType qualified by the namespace given here.
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(XsdType, "http://daldalio.com/adaxes");
        }

        /// <remarks>Implementaion of IXmlSerializable.GetSchema()</remarks>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Implementaion of the IXmlSerializable interface")]
        public XmlSchema GetSchema()
        {
            // Returns null because the schema comes from the static provider named in
            // XmlSchemaProvider.
            return null;
        }

        /// <exception cref="ArgumentNullException">reader is null (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">Current node must be an element.</exception>
        /// <exception cref="System.Xml.XmlException"><see cref="System.Xml.XmlException"/> is thrown by the underlined <see cref="System.Xml.XmlReader.GetAttribute(System.String, System.String)"/> call.</exception>
        /// <remarks>Implementaion of IXmlSerializable.ReadXml(System.Xml.XmlReader)</remarks>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Throws ArgumentNullException")]
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // All values are read as attributes of the current node, so the reader must be
            // positioned on an element.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement);
            }

            // The date is stored directly into the field with no conversion, matching WriteXml,
            // which writes the field as it stands.
            lastLogonDate = XmlSerializationHelper.ReadDateTimeAttribute(reader, LastLogonDateXmlAttr, null, false);
            lastLogonUserName = XmlSerializationHelper.ReadStringAttribute(reader, LastLogonUserNameXmlAttr, null, false);

            // The size is replaced only when the attribute is present. Otherwise the field keeps
            // its earlier value, so reading into an object that already holds a size leaves that
            // size in place. The three quotas below behave the same way.
            long? readSize = XmlSerializationHelper.ReadInt64Attribute(reader, SizeXmlAttr, null, false);
            if (readSize != null)
            {
                size = new AdmByteQuantifiedSize(readSize.Value);
            }
            // Unlike the sizes, the count, the date and the user name are assigned whatever the
            // helper returns, which overwrites earlier values.
            totalItemCount = XmlSerializationHelper.ReadInt32Attribute(reader, TotalItemCountXmlAttr, null, false);

            long? readIssueWarningQuota = XmlSerializationHelper.ReadInt64Attribute(reader, AdmExchangeMailboxUsageInfo.IssueWarningQuotaXmlAttr, null, false);
            if (readIssueWarningQuota != null)
            {
                issueWarningQuota = new AdmByteQuantifiedSize(readIssueWarningQuota.Value);
            }

            long? readProhibitSendQuota = XmlSerializationHelper.ReadInt64Attribute(reader, AdmExchangeMailboxUsageInfo.ProhibitSendQuotaXmlAttr, null, false);
            if (readProhibitSendQuota != null)
            {
                prohibitSendQuota = new AdmByteQuantifiedSize(readProhibitSendQuota.Value);
            }

            long? readProhibitSendReceiveQuota = XmlSerializationHelper.ReadInt64Attribute(reader, AdmExchangeMailboxUsageInfo.ProhibitSendReceiveQuotaXmlAttr, null, false);
            if (readProhibitSendReceiveQuota != null)
            {
                prohibitSendReceiveQuota = new AdmByteQuantifiedSize(readProhibitSendReceiveQuota.Value);
            }
        }

        /// <exception cref="ArgumentNullException">writer is null (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">value cannot be written at the location and in the way specified by writer.</exception>
        /// <exception cref="InvalidOperationException">The underlined writer state is not Element.</exception>
        /// <remarks>Implementaion of IXmlSerializable.WriteXml(System.Xml.XmlWriter)</remarks>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Throws ArgumentNullException")]
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Each attribute is written only when its field is set, so a missing value is absent
            // from the XML rather than written as a default.
            if (lastLogonDate.HasValue)
            {
                XmlSerializationHelper.WriteDateTimeAttribute(writer, LastLogonDateXmlAttr, null, lastLogonDate.Value);
            }
            if (lastLogonUserName != null)
            {
                writer.WriteAttributeString(LastLogonUserNameXmlAttr, null, lastLogonUserName);
            }
            if (size != null)
            {
                XmlSerializationHelper.WriteInt64Attribute(writer, SizeXmlAttr, null, size.TotalSize);
            }
            if (totalItemCount != null)
            {
                // The count is widened to long for writing, while ReadXml reads it back with
                // ReadInt32Attribute.
                XmlSerializationHelper.WriteInt64Attribute(writer, TotalItemCountXmlAttr, null, totalItemCount.Value);
            }

            if (issueWarningQuota != null)
            {
                XmlSerializationHelper.WriteInt64Attribute(writer, AdmExchangeMailboxUsageInfo.IssueWarningQuotaXmlAttr, null, issueWarningQuota.TotalSize);
            }

            if (prohibitSendQuota != null)
            {
                XmlSerializationHelper.WriteInt64Attribute(writer, AdmExchangeMailboxUsageInfo.ProhibitSendQuotaXmlAttr, null, prohibitSendQuota.TotalSize);
            }

            if (prohibitSendReceiveQuota != null)
            {
                XmlSerializationHelper.WriteInt64Attribute(writer, AdmExchangeMailboxUsageInfo.ProhibitSendReceiveQuotaXmlAttr, null, prohibitSendReceiveQuota.TotalSize);
            }
        }

        public override bool Equals(object obj)
        {
            // Null and non-matching types are not equal; the same reference is equal without
            // comparing fields.
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as AdmExchangeMailboxUsageInfo;
            if (other == null)
            {
                return false;
            }

            // The date is compared after conversion from internal form. Strings and sizes are
            // compared with object.Equals, which treats two nulls as equal and otherwise relies on
            // each type's Equals.
            return
                other.LastLogonDateInternal.Equals(LastLogonDateInternal)
                && object.Equals(other.LastLogonUserNameInternal, LastLogonUserNameInternal)
                && object.Equals(other.SizeInternal, SizeInternal)
                && other.TotalItemCountInternal == TotalItemCountInternal
                && object.Equals(other.IssueWarningQuotaInternal, IssueWarningQuotaInternal)
                && object.Equals(other.ProhibitSendQuotaInternal, ProhibitSendQuotaInternal)
                && object.Equals(other.ProhibitSendReceiveQuotaInternal, ProhibitSendReceiveQuotaInternal)
                ;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field's hash is folded in by multiplying by 397 and XOR-ing; unchecked lets
                // overflow wrap instead of throwing. Null fields contribute 0, so an object with
                // every field null hashes to 0. A null count and a zero count hash the same, but
                // Equals still tells them apart.
                return ((((((LastLogonDateInternal != null ? LastLogonDateInternal.GetHashCode() : 0) * 397
                    ^ (LastLogonUserNameInternal != null ? LastLogonUserNameInternal.GetHashCode() : 0)) * 397
                    ^ (SizeInternal != null ? SizeInternal.GetHashCode() : 0)) * 397
                    ^ (TotalItemCountInternal ?? 0)) * 397
                    ^ (IssueWarningQuotaInternal != null ? IssueWarningQuotaInternal.GetHashCode() : 0)) * 397
                    ^ (ProhibitSendQuotaInternal != null ? ProhibitSendQuotaInternal.GetHashCode() : 0)) * 397
                    ^ (ProhibitSendReceiveQuotaInternal != null ? ProhibitSendReceiveQuotaInternal.GetHashCode() : 0)
                ;
            }
        }
        #endregion

        #region Internal properties region
        internal DateTime? LastLogonDateInternal
        {
            get
            {
                // Null stays null; a stored value is converted back from internal form.
                return lastLogonDate == null ? null : (DateTime?)DateTimeValueExchangeParameter.ConvertFromInternal(lastLogonDate.Value);
            }
            set
            {
                if (value == null)
                {
                    lastLogonDate = null;
                    return;
                }
                // Stores the converted value; LastLogonDate and Equals read it back through the
                // getter above.
                lastLogonDate = (DateTime?)DateTimeValueExchangeParameter.ConvertToInternal(value.Value);
            }
        }

        internal string LastLogonUserNameInternal
        {
            get
            {
                return lastLogonUserName;
            }
            set
            {
                lastLogonUserName = value;
            }
        }

        internal AdmByteQuantifiedSize SizeInternal
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        internal int? TotalItemCountInternal
        {
            get
            {
                return totalItemCount;
            }
            set
            {
                totalItemCount = value;
            }
        }

        internal AdmByteQuantifiedSize IssueWarningQuotaInternal
        {
            get
            {
                return issueWarningQuota;
            }
            set
            {
                issueWarningQuota = value;
            }
        }

        internal AdmByteQuantifiedSize ProhibitSendQuotaInternal
        {
            get
            {
                return prohibitSendQuota;
            }
            set
            {
                prohibitSendQuota = value;
            }
        }

        internal AdmByteQuantifiedSize ProhibitSendReceiveQuotaInternal
        {
            get
            {
                return prohibitSendReceiveQuota;
            }
            set
            {
                prohibitSendReceiveQuota = value;
            }
        }
        #endregion

        #region Internal methods region
        /// <summary>
        /// When mailboxQuotas.UseDatabaseQuotaDefaults is true, the three database quotas are used;
        /// otherwise the mailbox's own quotas are used. Either way the given references are stored
        /// as they are, and a null mailboxQuotas throws NullReferenceException on its first access.
        /// </summary>
        internal void InitQuotas(AdmExchangeStorageQuotas mailboxQuotas, AdmByteQuantifiedSize databaseIssueWarningQuota, AdmByteQuantifiedSize databaseProhibitSendQuota, AdmByteQuantifiedSize databaseProhibitSendReceiveQuota)
        {
            if (mailboxQuotas.UseDatabaseQuotaDefaults)
            {
                issueWarningQuota = databaseIssueWarningQuota;
                prohibitSendQuota = databaseProhibitSendQuota;
                prohibitSendReceiveQuota = databaseProhibitSendReceiveQuota;
            }
            else
            {
                issueWarningQuota = mailboxQuotas.IssueWarningQuotaInternal;
                prohibitSendQuota = mailboxQuotas.ProhibitSendQuotaInternal;
                prohibitSendReceiveQuota = mailboxQuotas.ProhibitSendReceiveQuotaInternal;
            }
        }
        #endregion
    }
}
