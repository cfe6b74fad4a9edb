/*
 * Holds an Exchange mailbox auto-reply configuration as a standalone value object that COM
 * clients, .NET code and XML can all exchange. Properties map directly onto private fields, except
 * that start and end times are kept in an internal form through DateTimeValueExchangeParameter
 * conversion, and null strings read back as empty. The copy constructor and Clone copy through the
 * public interfaces, taking the meeting and calendar settings only when the source implements
 * IAdmExchangeMailboxAutoReplyConfiguration2. ReadXml and WriteXml map the scalar settings to
 * attributes and the three message texts to child elements in the Adaxes namespace. Equality and
 * hashing treat null and empty strings alike.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using AdmExchangeEnums = Daldalio.Adaxes.Interop.Adsi.Exchange;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents an auto reply configuration irrelevant to an Adaxes object.
    /// </summary>
    [Serializable]
    [Guid("82129A43-1057-4F97-9B05-4A32065D639C")]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmExchangeMailboxAutoReplyConfiguration")]
    [XmlRoot("autoReplyConfiguration", Namespace = AdaxesConstants.ADAXES_XML_NAMESPACE)]
    [XmlSchemaProvider("GetSchema")]
    public class AdmExchangeMailboxAutoReplyConfiguration : AdmExchangeEnums.IAdmExchangeMailboxAutoReplyConfiguration2, ICloneable, IXmlSerializable, IEquatable<AdmExchangeMailboxAutoReplyConfiguration>
    {
        /// <summary>
        /// XSD type name returned by the static GetSchema and written as xsi:type by WriteXml.
        /// </summary>
        private const string XsdType = "ExchangeMailboxAutoReplyConfiguration";
        /// <summary>
        /// Element names for the three messages, which are written as child elements rather than
        /// attributes.
        /// </summary>
        private const string XmlElementInternalMessage = "internalMessage";
        private const string XmlElementExternalMessage = "externalMessage";
        private const string XmlElementCancelMeetingMessage = "cancelMeetingMessage";

        /// <summary>
        /// Attribute names shared by ReadXml and WriteXml; each value is found again only by the
        /// same name it was written under.
        /// </summary>
        private const string XmlAttrAutoReplyState = "autoReplyState";
        private const string XmlAttrStartTime = "startTime";
        private const string XmlAttrEndTime = "endTime";
        private const string XmlAttrExternalAudience = "externalAudience";
        private const string XmlAttrAutoDeclineNewRequests = "autoDeclineNewRequests";
        private const string XmlAttrCancelMeetings = "cancelMeetings";
        private const string XmlAttrCancelMeetingMessageType = "cancelMeetingMessageType";
        private const string XmlAttrBlockCalendar = "blockCalendar";
        private const string XmlAttrBlockCalendarEventTitle = "blockCalendarEventTitle";

        /// <summary>
        /// Written as the version attribute; ReadXml neither reads nor checks it.
        /// </summary>
        private const string XmlVersion = "2.0";

        #region Private Fields

        private AdmExchangeEnums.ADM_EXCHANGE_OOFSTATETYPE_ENUM autoReplyState;
        /// <summary>
        /// Start and end hold whatever ConvertToInternal or the XML reader produced, not
        /// necessarily a DateTime; null means unset and keeps the attribute out of WriteXml.
        /// </summary>
        private object startTime;
        private object endTime;
        /// <summary>
        /// Starts at ALL; the other fields start at their type defaults.
        /// </summary>
        private AdmExchangeEnums.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM externalAudience =
            AdmExchangeEnums.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL;
        private string externalMessage;
        private string internalMessage;

        private bool autoDeclineNewRequests;
        private bool cancelMeetings;
        /// <summary>
        /// Stored as int so it can be read and written as an integer attribute; the property casts
        /// to and from the enum without a range check.
        /// </summary>
        private int cancelMeetingMessageType;
        private string cancelMeetingMessage;
        private bool blockCalendar;
        private string blockCalendarEventTitle;

        #endregion

        #region ctors

        /// <summary>
        /// A public parameterless constructor is what XML serialization and COM creation through
        /// the ProgId need.
        /// </summary>
        public AdmExchangeMailboxAutoReplyConfiguration()
        {
        }

        /// <summary>
        /// Copies through the interface getters, so times pass through ConvertToInternal again and
        /// strings arrive as the source's getters return them.
        /// </summary>
        public AdmExchangeMailboxAutoReplyConfiguration(AdmExchangeEnums.IAdmExchangeMailboxAutoReplyConfiguration prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            AutoReplyState = prototype.AutoReplyState;
            StartTime = prototype.StartTime;
            EndTime = prototype.EndTime;
            ExternalAudience = prototype.ExternalAudience;
            ExternalMessage = prototype.ExternalMessage;
            InternalMessage = prototype.InternalMessage;

            // A source that implements only the first interface leaves the meeting and calendar
            // fields at their defaults.
            if (!(prototype is AdmExchangeEnums.IAdmExchangeMailboxAutoReplyConfiguration2 prototype2))
            {
                return;
            }

            AutoDeclineNewRequests = prototype2.AutoDeclineNewRequests;
            CancelMeetings = prototype2.CancelMeetings;
            CancelMeetingMessageType = prototype2.CancelMeetingMessageType;
            CancelMeetingMessage = prototype2.CancelMeetingMessage;
            BlockCalendar = prototype2.BlockCalendar;
            BlockCalendarEventTitle = prototype2.BlockCalendarEventTitle;
        }

        #endregion ctors

        #region IAdmExchangeMailboxOOF Members

        public AdmExchangeEnums.ADM_EXCHANGE_OOFSTATETYPE_ENUM AutoReplyState
        {
            get { return autoReplyState; }
            set { autoReplyState = value; }
        }

        public object StartTime
        {
            // A null result from ConvertFromInternal falls back to DateTime.MinValue, so this
            // getter never returns null.
            get { return DateTimeValueExchangeParameter.ConvertFromInternal(startTime) ?? DateTime.MinValue; }
            // The converted result is stored, not the caller's object, and the true flag is passed
            // on every set.
            set { startTime = DateTimeValueExchangeParameter.ConvertToInternal(value, true); }
        }

        public object EndTime
        {
            get { return DateTimeValueExchangeParameter.ConvertFromInternal(endTime) ?? DateTime.MinValue; }
            set { endTime = DateTimeValueExchangeParameter.ConvertToInternal(value, true); }
        }

        public AdmExchangeEnums.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ExternalAudience
        {
            get { return externalAudience; }
            set { externalAudience = value; }
        }

        public string ExternalMessage
        {
            // Null reads as an empty string; Equals relies on this so that null and empty messages
            // compare equal.
            get { return externalMessage ?? string.Empty; }
            set { externalMessage = value; }
        }

        public string InternalMessage
        {
            get { return internalMessage ?? string.Empty; }
            set { internalMessage = value; }
        }

        public bool AutoDeclineNewRequests
        {
            get { return autoDeclineNewRequests; }
            set { autoDeclineNewRequests = value; }
        }

        public bool CancelMeetings
        {
            get { return cancelMeetings; }
            set { cancelMeetings = value; }
        }

        public AdmExchangeEnums.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM CancelMeetingMessageType
        {
            get { return (AdmExchangeEnums.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM)cancelMeetingMessageType; }
            set { cancelMeetingMessageType = (int)value; }
        }

        public string CancelMeetingMessage
        {
            get { return cancelMeetingMessage ?? string.Empty; }
            set { cancelMeetingMessage = value; }
        }

        public bool BlockCalendar
        {
            get { return blockCalendar; }
            set { blockCalendar = value; }
        }

        public string BlockCalendarEventTitle
        {
            get { return blockCalendarEventTitle ?? string.Empty; }
            set { blockCalendarEventTitle = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Goes through the copy constructor, so the clone is rebuilt from the public
            // properties rather than copied field by field.
            return new AdmExchangeMailboxAutoReplyConfiguration(this);
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Static schema provider named in XmlSchemaProvider: it adds the core Adaxes schema to the
        /// set and returns the qualified XSD type describing this class.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException(nameof(schemas));
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(XsdType, AdaxesConstants.ADAXES_XML_NAMESPACE);
        }

        /// <summary>
        /// The schema comes from the static overload above, so this instance method returns null.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Attributes must be read while the reader still sits on the start element; the
            // ReadStartElement call further down moves past them.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // Enum values are cast from the ints that XmlSerializationHelper reads, with no check
            // that they are defined members.
            autoReplyState = (AdmExchangeEnums.ADM_EXCHANGE_OOFSTATETYPE_ENUM)
                        XmlSerializationHelper.ReadIntAttribute(reader, XmlAttrAutoReplyState);

            externalAudience = (AdmExchangeEnums.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM)
                    XmlSerializationHelper.ReadIntAttribute(reader, XmlAttrExternalAudience);

            startTime = XmlSerializationHelper.ReadDateTimeAttributeWithValueReference(reader, XmlAttrStartTime);
            endTime = XmlSerializationHelper.ReadDateTimeAttributeWithValueReference(reader, XmlAttrEndTime);

            autoDeclineNewRequests = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttrAutoDeclineNewRequests);
            cancelMeetings = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttrCancelMeetings);
            cancelMeetingMessageType =
                     XmlSerializationHelper.ReadIntAttribute(reader, XmlAttrCancelMeetingMessageType);
            blockCalendar = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttrBlockCalendar);
            blockCalendarEventTitle = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttrBlockCalendarEventTitle);

            // An empty element has no message children, so the three message fields keep whatever
            // they held before, and the reader is left on that element.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // The outer element's name and namespace are saved so the loop can recognise its
            // matching end tag.
            string elementName = reader.LocalName;
            string ns = reader.NamespaceURI;

            reader.ReadStartElement();

            // Walks the children until the outer end tag or the end of input. ReadElementString
            // reads the three known message elements and moves past them, and Skip passes over
            // anything else, such as unknown elements. A message element that appears twice keeps
            // the later value, and the end tag is left unread.
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.EndElement &&
                    reader.LocalName == elementName && reader.NamespaceURI == ns)
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                          reader.LocalName == XmlElementInternalMessage &&
                          reader.NamespaceURI == AdaxesConstants.ADAXES_XML_NAMESPACE)
                {
                    internalMessage = reader.ReadElementString(
                        XmlElementInternalMessage,
                        AdaxesConstants.ADAXES_XML_NAMESPACE);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.LocalName == XmlElementExternalMessage &&
                         reader.NamespaceURI == AdaxesConstants.ADAXES_XML_NAMESPACE)
                {
                    externalMessage = reader.ReadElementString(
                        XmlElementExternalMessage,
                        AdaxesConstants.ADAXES_XML_NAMESPACE);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.LocalName == XmlElementCancelMeetingMessage &&
                         reader.NamespaceURI == AdaxesConstants.ADAXES_XML_NAMESPACE)
                {
                    cancelMeetingMessage = reader.ReadElementString(
                        XmlElementCancelMeetingMessage,
                        AdaxesConstants.ADAXES_XML_NAMESPACE);
                }
                else
                {
                    reader.Skip();
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The type and version attributes go out first, and every attribute is written before
            // any child element, as an XmlWriter requires.
            XmlQualifiedName type = new XmlQualifiedName(XsdType, AdaxesConstants.ADAXES_XML_NAMESPACE);
            XmlSerializationHelper.WriteXsiTypeAttribute(writer, type);
            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            XmlSerializationHelper.WriteIntAttribute(writer, XmlAttrAutoReplyState, null, (int)autoReplyState);
            XmlSerializationHelper.WriteIntAttribute(writer, XmlAttrExternalAudience, null, (int)externalAudience);

            // Times are written only when set, so an unset time is absent from the XML rather than
            // stored as MinValue.
            if (startTime != null)
            {
                XmlSerializationHelper.WriteDateTimeAttributeWithValueReference(writer, XmlAttrStartTime, null, startTime);
            }
            if (endTime != null)
            {
                XmlSerializationHelper.WriteDateTimeAttributeWithValueReference(writer, XmlAttrEndTime, null, endTime);
            }

            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttrAutoDeclineNewRequests, null, autoDeclineNewRequests);
            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttrCancelMeetings, null, cancelMeetings);
            XmlSerializationHelper.WriteIntAttribute(writer, XmlAttrCancelMeetingMessageType, null,
                                                     cancelMeetingMessageType);
            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttrBlockCalendar, null, blockCalendar);
            // Unlike the times, the event title is written directly through XmlWriter whatever its
            // value.
            writer.WriteAttributeString(XmlAttrBlockCalendarEventTitle, null, blockCalendarEventTitle);

            // Messages are written only when non-empty; a null and an empty message both produce
            // no element, and a fresh object reading that XML keeps null, which the getters show
            // as an empty string.
            if (!string.IsNullOrEmpty(internalMessage))
            {
                writer.WriteElementString(
                    XmlElementInternalMessage,
                    AdaxesConstants.ADAXES_XML_NAMESPACE,
                    internalMessage);
            }
            if (!string.IsNullOrEmpty(externalMessage))
            {
                writer.WriteElementString(
                    XmlElementExternalMessage,
                    AdaxesConstants.ADAXES_XML_NAMESPACE,
                    externalMessage);
            }

            if (!string.IsNullOrEmpty(cancelMeetingMessage))
            {
                writer.WriteElementString(
                    XmlElementCancelMeetingMessage,
                    AdaxesConstants.ADAXES_XML_NAMESPACE,
                    cancelMeetingMessage);
            }
        }

        #endregion

        #region IEquatable Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(AdmExchangeMailboxAutoReplyConfiguration other)
        {
            // Null is never equal, and the same reference short-circuits to true without comparing
            // fields.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares through the public getters, so null and empty strings are equal, and times
            // are compared after ConvertFromInternal. The last two strings use an ordinal
            // comparer; the others use object.Equals, which for two strings is also an ordinal
            // value check.
            return other.AutoReplyState == AutoReplyState
                   && Equals(other.StartTime, StartTime)
                   && Equals(other.EndTime, EndTime)
                   && other.ExternalAudience == ExternalAudience
                   && Equals(other.ExternalMessage, ExternalMessage)
                   && Equals(other.InternalMessage, InternalMessage)
                   && other.AutoDeclineNewRequests == AutoDeclineNewRequests
                   && other.CancelMeetings == CancelMeetings
                   && other.CancelMeetingMessageType == CancelMeetingMessageType
                   && StringComparer.Ordinal.Equals(other.CancelMeetingMessage, CancelMeetingMessage)
                   && other.BlockCalendar == BlockCalendar
                   && StringComparer.Ordinal.Equals(other.BlockCalendarEventTitle, BlockCalendarEventTitle);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // Anything that is not this type, null included, is unequal; otherwise the typed
            // overload decides.
            if (!(obj is AdmExchangeMailboxAutoReplyConfiguration other))
            {
                return false;
            }

            return Equals(other);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the fields by multiplying by 397 and XOR-ing, inside unchecked so overflow
                // wraps instead of throwing. Null and empty strings both add 0, which matches
                // Equals. For example, state 1 with no start or end time gives 1, then 1*397 ^ 0 =
                // 397, then 397*397 ^ 0 = 157609 before the audience is mixed in.
                int result = (int)autoReplyState;
                result = (result * 397) ^ (startTime != null ? startTime.GetHashCode() : 0);
                result = (result * 397) ^ (endTime != null ? endTime.GetHashCode() : 0);
                result = (result * 397) ^ (int)externalAudience;
                result = (result * 397) ^ (!string.IsNullOrEmpty(externalMessage) ? externalMessage.GetHashCode() : 0);
                result = (result * 397) ^ (!string.IsNullOrEmpty(internalMessage) ? internalMessage.GetHashCode() : 0);
                result = (result * 397) ^ autoDeclineNewRequests.GetHashCode();
                result = (result * 397) ^ cancelMeetings.GetHashCode();
                result = (result * 397) ^ cancelMeetingMessageType;
                result = (result * 397) ^ (!string.IsNullOrEmpty(cancelMeetingMessage) ? cancelMeetingMessage.GetHashCode() : 0);
                result = (result * 397) ^ blockCalendar.GetHashCode();
                result = (result * 397) ^ (!string.IsNullOrEmpty(blockCalendarEventTitle) ? blockCalendarEventTitle.GetHashCode() : 0);

                return result;
            }
        }

        #endregion
    }
}
