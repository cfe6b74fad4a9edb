using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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
	/// Represents parameters of the procedure of enabling the mailbox litigation hold.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    [Guid("B4822593-B164-487E-AE99-8DEEFF33BB13")]
    [ProgId("Adaxes.AdmExchangeEnableLitigationHoldParams")]
    [Serializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public sealed class AdmExchangeEnableLitigationHoldParams : IAdmExchangeEnableLitigationHoldParams2, IAdmExchangeEnableLitigationHoldParams, IXmlSerializable
    {
        #region Fields

        private string comment;
        private string url;
        private int durationDays;

        #endregion

        #region Xml Serialization Constants

        private const string XsdType = "ExchangeEnableLitigationHoldParams";
        private const string XmlVersion = "1.0";
        private const string XmlNamespace = "http://vendor.example/adaxes";

        private const string CommentXmlElement = "comment";

        private const string UrlXmlAttr = "url";
        private const string DurationDaysAttr = "durationDays";

        #endregion

        #region IAdmExchangeEnableLitigationHoldParams

        /// <summary>
        /// This property specifies the comment will be written to the mailbox search 
		/// history when it is put on hold.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public string Comment
        {
            get
            {
                // The getter maps null to an empty string, so callers never receive null even
                // though the field can hold null.
                if (comment == null)
                {
                    return string.Empty;
                }

                return comment;
            }
            set
            {
                comment = value;
            }
        }

		/// <summary>
        /// Gets or sets the URL on the web page that contains details about the 
        /// organization’s policies for using the litigation hold feature.
		/// </summary>
        public string Url
        {
            get
            {
                if (url == null)
                {
                    return string.Empty;
                }

                return url;
            }
            set
            {
                url = value;
            }
        }

		/// <summary>
        /// Gets or sets the amount of time in days that the mailbox searches executed 
        /// on hold will be kept in history after the mailbox search has been 
        /// removed from hold.
		/// </summary>
        public int DurationDays
        {
            get
            {
                return durationDays;
            }
            set
            {
                durationDays = value;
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

            // A missing url attribute leaves the field null rather than empty, so WriteXml skips
            // it on the next write.
            url = XmlSerializationHelper.ReadStringAttribute(reader, UrlXmlAttr, null, false);
            // durationDays is always overwritten here; when the attribute is missing the helper's
            // result takes its place.
            durationDays = XmlSerializationHelper.ReadIntAttribute(reader, DurationDaysAttr, null, false);

            // The comment is a child element, so a self-closing element carries no comment and the
            // body loop is skipped.
            if (!reader.IsEmptyElement)
            {
                string elementName = reader.LocalName;
                string elementNamespace = reader.NamespaceURI;
                reader.ReadStartElement();
                // Child nodes are walked until the matching end tag; nodes other than a comment
                // element are skipped so that unknown content does not stop the read.
                while (!reader.EOF)
                {
                    reader.MoveToContent();

                    if (reader.NodeType == XmlNodeType.EndElement
                        && reader.LocalName == elementName
                        && reader.NamespaceURI == elementNamespace)
                    {
                        break;
                    }

                    if (reader.NodeType == XmlNodeType.Element
                        && reader.LocalName == CommentXmlElement
                        && reader.NamespaceURI == XmlNamespace)
                    {
                        // ReadElementString moves past the element, so the loop continues without
                        // calling Read again.
                        comment = reader.ReadElementString();
                        continue;
                    }

                    // Every iteration moves the reader forward, so the loop cannot stall on the
                    // same node.
                    reader.Read();
                }
            }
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

            // Attributes have to be written before the comment child element; writing an attribute
            // after a child node throws.
            if (url != null)
            {
                writer.WriteAttributeString(UrlXmlAttr, url);
            }

            // A duration of 0 is not written, and a document with no duration attribute represents
            // 0.
            if (durationDays != 0)
            {
                XmlSerializationHelper.WriteIntAttribute(writer, DurationDaysAttr, null, durationDays);
            }

            if (comment != null)
            {
                // The comment is written in the type's namespace, which is the namespace ReadXml
                // requires when it matches the element.
                writer.WriteElementString(CommentXmlElement, XmlNamespace, comment);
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
        /// <see cref="AdmExchangeEnableLitigationHoldParams"/> type and has equal values with current instance;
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

            AdmExchangeEnableLitigationHoldParams otherInstance = obj as AdmExchangeEnableLitigationHoldParams;
            if (otherInstance == null)
            {
                return false;
            }

            // Equality goes through the getters, so a null field and an empty string compare as
            // equal.
            return Object.Equals(otherInstance.Comment, Comment) &&
                Object.Equals(otherInstance.Url, Url) &&
                durationDays == otherInstance.durationDays;
        }

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
        public override int GetHashCode()
        {
            // The getters never return null, so GetHashCode cannot throw, and null and empty hash
            // the same, consistent with Equals.
            return (Comment.GetHashCode() * 397 ^ Url.GetHashCode()) * 397 ^ DurationDays.GetHashCode();
        }

        #endregion

        #region Internal Members

        internal void ResolveContainedValueReferences(ResolveValueReferenceContext context, List<string> warnings)
        {
            ExchangeParameterValueReferenceResolver valueResolver =
                ExchangeParameterValueReferenceResolver.Create(typeof(string));

            // Fields that are unset stay null instead of being resolved into an empty value.
            if (url != null)
            {
                url = (string)valueResolver.ResolveValueReferences(
                    url,
                    context,
                    ExchangeParameterNames.LitigationHoldUrl,
                    warnings);
            }

            if (comment != null)
            {
                comment = (string)valueResolver.ResolveValueReferences(
                    comment,
                    context,
                    ExchangeParameterNames.LitigationHoldComment,
                    warnings);
            }
        }

        #endregion
    }
}
