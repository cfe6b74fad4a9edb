/*
 * Defines the small XML vocabulary used for formatted messages and converts such XML back to plain
 * text. BuildDocument wraps fragments produced by FormattedMessageUtils in the namespaced message
 * root. StripXmlText walks a document with XmlReader, replacing each element's tags with
 * plain-text enclosures and copying text content. The enclosures come from a shared,
 * case-insensitive table. Tags missing from that table fall back to single quotes, and separator
 * elements become the comma separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    ///  Contains definitions of the tiny subset of XML required to format the exception/error messages.
    /// </summary>
    static class FormattedMessageXml
    {
        /// <summary>
        /// Each tag has a bare name, used for lookups in StripXmlText, plus literal open and close
        /// forms that FormattedMessageUtils concatenates around content.
        /// </summary>
        internal const string TagMessage = "message";
        internal const string TagOpenMessage = @"<message xmlns=""http://daldalio.com/adaxes"">";
        internal const string TagCloseMessage = "</message>";

        internal const string TagObjectName = "objectName";
        internal const string TagOpenObjectName = "<objectName>";
        internal const string TagCloseObjectName = "</objectName>";

        internal const string TagObjectType = "objectType";
        internal const string TagOpenObjectType = "<objectType>";
        internal const string TagCloseObjectType = "</objectType>";

        internal const string TagPropertyName = "propertyName";
        internal const string TagOpenPropertyName = "<propertyName>";
        internal const string TagClosePropertyName = "</propertyName>";

        internal const string TagPropertyValue = "propertyValue";
        internal const string TagOpenPropertyValue = "<propertyValue>";
        internal const string TagClosePropertyValue = "</propertyValue>";

        internal const string TagRelation = "relation";
        internal const string TagOpenRelation = "<relation>";
        internal const string TagCloseRelation = "</relation>";

        internal const string TagLogicalOperator = "logicalOperator";
        internal const string TagOpenLogicalOperator = "<logicalOperator>";
        internal const string TagCloseLogicalOperator = "</logicalOperator>";

        internal const string TagValueOperator = "valueOperator";
        internal const string TagOpenValueOperator = "<valueOperator>";
        internal const string TagCloseValueOperator = "</valueOperator>";

        internal const string TagRegexp = "regexp";
        internal const string TagOpenRegexp = "<regexp>";
        internal const string TagCloseRegexp = "</regexp>";

        internal const string Separator = "separator";
        internal const string TagSeparator = "<separator/>";

        internal const string TagAdditionalData = "additionalData";
        internal const string TagOpenAdditionalData = "<additionalData>";
        internal const string TagCloseAdditionalData = "</additionalData>";

        internal const string TagAdditionalDataGroup = "additionalDataGroup"; 
        internal const string AttrTitle = "title";
        /// <summary>
        /// Format template: the {0} slot receives the already encoded group title.
        /// </summary>
        internal const string TagOpenAdditionalDataGroup = @"<additionalDataGroup title=""{0}"">";
        internal const string TagCloseAdditionalDataGroup = "</additionalDataGroup>";

        internal const string WarningAttribute = "warning";

        /// <summary>
        /// The same root as TagOpenMessage and TagCloseMessage, merged into one format string.
        /// </summary>
        const string xmlBodyTemplate = @"<message xmlns=""http://daldalio.com/adaxes"">{0}</message>";

        /// <summary>
        /// Created once and only read afterwards, so every call shares the same mapping.
        /// </summary>
        static readonly XmlTagToTxtEnclosure xmlTagToTxtEnclosure = new XmlTagToTxtEnclosure();

        /// <summary>
        ///  Encapsulates the body using Adaxes XML message tag.
        /// </summary>
        /// <param name="body"> any well-formed XML text.</param>
        /// <returns></returns>
        public static string BuildDocument(string body)
        {
            // body is a format argument, not part of the format string, so braces in it need no
            // escaping; it must already be well-formed XML for StripXmlText to read the result.
            return string.Format(CultureInfo.InvariantCulture, xmlBodyTemplate, body);
        }

        /// <summary>
        /// Builds an open tag such as &lt;propertyName warning="..."&gt; with the encoded warning
        /// text; tag is inserted unencoded and must be a valid element name.
        /// </summary>
        public static string BuildOpenTagWithWarning(string tag, string warning, XmlEncoder xmlEncoder)
        {
            return "<" + tag + " " + FormattedMessageXml.WarningAttribute + "=\"" + FormattedMessageUtils.XmlEncode(warning, xmlEncoder) + "\"" + ">";
        }

        /// <summary>
        ///  Strips off all the XML tags and formats plain text with several whitespaces.
        /// </summary>
        /// <param name="xmlFormattedText"></param>
        /// <returns></returns>
        public static string StripXmlText(string xmlFormattedText)
        {
            if (xmlFormattedText == null)
            {
                throw new ArgumentNullException("xmlFormattedText");
            }
            var result = new System.Text.StringBuilder();
            using (var reader = new StringReader(xmlFormattedText))
            {
                // With CheckCharacters off, the reader accepts characters outside the XML
                // character range instead of throwing; malformed markup still raises XmlException.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CheckCharacters = false;
                using (XmlReader xml = XmlReader.Create(reader, settings))
                {
                    // Trace: a message element holding User, then an objectName element with x,
                    // then not found gives no text for message, quotes around x, and the result
                    // User 'x' not found.
                    while (xml.Read())
                    {
                        switch (xml.NodeType)
                        {
                            // Names are looked up by LocalName, so the namespace on the message
                            // root does not affect the mapping.
                            case XmlNodeType.Element:
                                // Empty elements produce no EndElement node, so they get no
                                // enclosure at all; only separator contributes text.
                                if (!xml.IsEmptyElement)
                                {
                                    string enclosure = xmlTagToTxtEnclosure.GetEnclosure(xml.LocalName, true);
                                    result.Append(enclosure);
                                }
                                else if (String.Equals(xml.LocalName, FormattedMessageXml.Separator, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Separator tag: <separator/>
                                    result.Append(FormattedMessageUtils.PlainTextSeparator);
                                }
                                break;
                            case XmlNodeType.EndElement:
                                string closeEnclosure = xmlTagToTxtEnclosure.GetEnclosure(xml.LocalName, false);
                                result.Append(closeEnclosure);
                                break;
                            // Only Text nodes are copied, with entities already decoded by the
                            // reader; CDATA, comments and whitespace-only nodes reported as
                            // Whitespace are skipped.
                            case XmlNodeType.Text:
                                result.Append(xml.Value);
                                break;
                        }
                    }
                }
            }
            // Line breaks are trimmed from both ends, then TrimStart(null) removes any leading
            // whitespace; trailing spaces are kept.
            return result.ToString().Trim('\r', '\n').TrimStart(null);
        }


        /// <summary>
        /// Maps tag names to the plain-text strings written for their open and close tags.
        /// </summary>
        class XmlTagToTxtEnclosure
        {
            class TxtEnclosure
            {
                readonly string open;
                readonly string close;

                /// <summary>
                /// Null parts are rejected, so GetEnclosure never returns null.
                /// </summary>
                public TxtEnclosure(string open, string close)
                {
                    if (open == null)
                    {
                        throw new ArgumentNullException("open");
                    }
                    if (close == null)
                    {
                        throw new ArgumentNullException("close");
                    }
                    this.open = open;
                    this.close = close;
                }

                public string Open
                {
                    get { return open; }
                }

                public string Close
                {
                    get { return close; }
                }
            }

            readonly Dictionary<string, TxtEnclosure> tagToTxtDictionary;

            public XmlTagToTxtEnclosure()
            {
                // Keys compare case-insensitively, so ObjectName and objectName map alike.
                this.tagToTxtDictionary = new Dictionary<string, TxtEnclosure>(StringComparer.OrdinalIgnoreCase);
                // The message root contributes nothing. logicalOperator, valueOperator and
                // additionalDataGroup are not registered, so they get the quote fallback.
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagMessage, new TxtEnclosure(String.Empty, String.Empty));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagObjectName, new TxtEnclosure(FormattedMessageUtils.OpenObjectNameEnclosure, FormattedMessageUtils.CloseObjectNameEnclosure));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagObjectType, new TxtEnclosure(FormattedMessageUtils.OpenObjectTypeEnclosure, FormattedMessageUtils.CloseObjectTypeEnclosure));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagPropertyName, new TxtEnclosure(FormattedMessageUtils.OpenPropertyNameEnclosure, FormattedMessageUtils.ClosePropertyNameEnclosure));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagPropertyValue, new TxtEnclosure(FormattedMessageUtils.OpenPropertyValueEnclosure, FormattedMessageUtils.ClosePropertyValueEnclosure));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagRegexp, new TxtEnclosure(FormattedMessageUtils.OpenRegexpEnclosure, FormattedMessageUtils.CloseRegexpEnclosure));
                // additionalData and relation map to empty strings, so only their content appears
                // in the plain-text result.
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagAdditionalData, new TxtEnclosure(String.Empty, String.Empty));
                this.tagToTxtDictionary.Add(FormattedMessageXml.TagRelation, new TxtEnclosure(String.Empty, String.Empty));
            }

            /// <summary>
            /// Returns Open for a start tag and Close for an end tag of a registered name; any
            /// other name gets DefaultEnclosure on both sides.
            /// </summary>
            public string GetEnclosure(string name, bool openTag)
            {
                if (this.tagToTxtDictionary.ContainsKey(name))
                {
                    return openTag ? this.tagToTxtDictionary[name].Open : this.tagToTxtDictionary[name].Close;
                }

                // Other tags are possible. return default, then. 
                return FormattedMessageUtils.DefaultEnclosure;
            }
        }
    }
}
