using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents parameters of the procedure of enabling the mailbox retention hold.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    [Guid("389CEC8F-8CDC-4779-9998-2C8A66D2C051")]
    [ProgId("Adaxes.AdmExchangeEnableRetentionHoldParams")]
    [Serializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class AdmExchangeEnableRetentionHoldParams : IAdmExchangeEnableRetentionHoldParams, IXmlSerializable
    {
        #region Fields

        /// <summary>
        /// These fields hold either a DateTime or a string that could not be parsed as a date, as
        /// ReadDateTimeAttribute shows; null means the date is unset.
        /// </summary>
        private object startDate;
        private object endDate;

        #endregion

        #region Xml Serialization Constants

        private const string XsdType = "ExchangeEnableRetentionHoldParams";
        private const string XmlVersion = "1.0";
        private const string XmlNamespace = "http://vendor.example/adaxes";

        private const string StartDateXmlAttr = "startDate";
        private const string EndDateXmlAttr = "endDate";

        #endregion

        #region IAdmExchangeEnableRetentionHoldParams Members

        /// <summary>
        /// Specifies the start date for a retention hold.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// The value being set cannot be converted to a <see cref="DateTime"/> instance.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public object StartDate
        {
            get
            {
                object dateTime = DateTimeValueExchangeParameter.ConvertFromInternal(startDate);
                if (dateTime == null)
                {
                    // An unset date is reported as DateTime.MinValue, so a caller cannot tell it
                    // apart from an explicit MinValue.
                    return DateTime.MinValue;
                }

                return dateTime;
            }
            set
            {
                startDate = DateTimeValueExchangeParameter.ConvertToInternal(value, true);
            }
        }

        /// <summary>
        /// Specifies the end date for the retention hold.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// The value being set cannot be converted to a <see cref="DateTime"/> instance.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public object EndDate
        {
            get
            {
                object dateTime = DateTimeValueExchangeParameter.ConvertFromInternal(endDate);
                if (dateTime == null)
                {
                    return DateTime.MinValue;
                }

                return dateTime;
            }
            set
            {
                endDate = DateTimeValueExchangeParameter.ConvertToInternal(value, true);
            }
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Returns the XmlSchema describing the XML serialization of the current instance.
        /// </summary>
        /// <param name="schemas">
        /// Specifies the XmlSchemaSet to which needed schemas should be added.
        /// </param>
        /// <returns>
        /// The XmlSchema describing the XML serialization of the current instance.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <em>schemas</em> is <see langword="null"/>.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(XsdType, XmlNamespace);
        }

        /// <summary>
        /// This member is reserved for .NET Framework use and is not intended to be used directly.
        /// </summary>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the Xml serialized data into the current instance.
        /// </summary>
        /// <param name="reader">
        /// XmlReader from which the object is read.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <em>reader</em> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Current node of the <em>reader</em> is not an Element.
        /// </exception>
        /// <exception cref="XmlException">
        /// An error occurs while deserializing (the Xml serialized data doesn't match).
        /// </exception>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // Both fields are always overwritten; a missing attribute gives null or empty rather
            // than keeping the previous value.
            startDate = ReadDateTimeAttribute(reader, StartDateXmlAttr);
            endDate = ReadDateTimeAttribute(reader, EndDateXmlAttr);
        }

        /// <summary>
        /// Writes the Xml serialization of the current instance.
        /// </summary>
        /// <param name="writer">
        /// XmlWriter to which the current object is serialized. 
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <em>writer</em> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <em>writer</em> is in the state <see cref="XmlWriteState.Error"/> or <see cref="XmlWriteState.Closed"/>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// An error occurs while serializing (for example, attribute was found after the child node).
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(writer,
                new XmlQualifiedName(XsdType, XmlNamespace));
            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            if (startDate != null)
            {
                WriteDateTimeAttribute(writer, StartDateXmlAttr, startDate);
            }

            if (endDate != null)
            {
                WriteDateTimeAttribute(writer, EndDateXmlAttr, endDate);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Compares this instance with a specified <see cref="Object"/>.
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare with this instance. 
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <em>obj</em> is an instance of 
        /// <see cref="AdmExchangeEnableRetentionHoldParams"/> type and has equal values with current instance;
        /// otherwise, <see langword="false"/>. 
        /// </returns>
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

            AdmExchangeEnableRetentionHoldParams otherInstance = obj as AdmExchangeEnableRetentionHoldParams;
            if (otherInstance == null)
            {
                return false;
            }

            // The comparison uses the public getters, so an unset date and DateTime.MinValue count
            // as equal.
            return Object.Equals(otherInstance.StartDate, StartDate) &&
                   Object.Equals(otherInstance.EndDate, EndDate);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // The getters never return null, so the hash is always defined; it is consistent with
            // Equals.
            return StartDate.GetHashCode() * 397 ^ EndDate.GetHashCode();
        }

        #endregion

        #region Internal Members

        internal void ResolveContainedValueReferences(ResolveValueReferenceContext context, List<string> warnings)
        {
            ExchangeParameterValueReferenceResolver valueResolver =
                ExchangeParameterValueReferenceResolver.Create(typeof(DateTime));

            if (startDate != null)
            {
                object dateTimeValue = valueResolver.ResolveValueReferences(
                    startDate,
                    context,
                    ExchangeParameterNames.RetentionHoldStartDate,
                    warnings);
                // Passing false here, unlike true in the setters, changes how ConvertToInternal
                // treats the resolved value.
                startDate = DateTimeValueExchangeParameter.ConvertToInternal(dateTimeValue, false);
            }

            if (endDate != null)
            {
                object dateTimeValue = valueResolver.ResolveValueReferences(
                    endDate,
                    context,
                    ExchangeParameterNames.RetentionHoldEndDate,
                    warnings);
                endDate = DateTimeValueExchangeParameter.ConvertToInternal(dateTimeValue, false);
            }
        }

        #endregion

        #region Private Members

        private static void WriteDateTimeAttribute(
            XmlWriter writer,
            string attributeName,
            object value)
        {
            string strValue;
            if (value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                // The round-trip "o" format keeps DateTimeKind and full precision, for example
                // "2020-01-02T03:04:05.0000000Z", which ReadDateTimeAttribute parses back with
                // RoundtripKind.
                strValue = dateTime.ToString("o", CultureInfo.InvariantCulture);
            }
            else
            {
                // A value that is not a DateTime is written back as the original text, so an
                // unparsed string survives a save and reload unchanged.
                strValue = (string)value;
            }

            writer.WriteAttributeString(attributeName, null, strValue);
        }

        private static object ReadDateTimeAttribute(
            XmlReader reader,
            string attributeName)
        {
            string strValue = XmlSerializationHelper.ReadStringAttribute(reader, attributeName, null, false);

            if (String.IsNullOrEmpty(strValue))
            {
                // An empty attribute is returned as it is, so it stays empty instead of becoming a
                // parse failure.
                return strValue;
            }

            DateTime dateTime;
            if (DateTime.TryParse(
                    strValue,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind,
                    out dateTime))
            {
                return dateTime;
            }
            // Text that does not parse is kept as a string rather than rejected, so the XML read
            // itself never fails because of the date value.
            return strValue;
        }

        #endregion
    }
}
