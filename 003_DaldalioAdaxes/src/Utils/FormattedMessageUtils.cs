/*
 * Builds the pieces of user-facing error messages in two forms. In plain text, names and values
 * are wrapped in single quotes; in XML, each piece becomes an element whose tags come from
 * FormattedMessageXml. Callers choose the form per call through forXml. The plain-text enclosures
 * here are the same constants FormattedMessageXml uses when it strips an XML message back to text,
 * so both routes quote alike. XmlEncode creates and closes its own XmlEncoder when the caller
 * passes none, which lets callers building many pieces reuse one encoder. The remaining helpers
 * normalize exception messages, join item lists with a localized and-template, render dates
 * relative to today and strip HTML markup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Daldalio.Adaxes.Utils
{
    public static class FormattedMessageUtils
    {
        #region Fields

        /// <summary>
        /// Enclosure pairs for plain-text output; FormattedMessageXml maps its tags to these same
        /// constants, so changing one also changes how stripped XML messages read.
        /// </summary>
        internal const string OpenObjectNameEnclosure = "'";
        internal const string CloseObjectNameEnclosure = "'";

        internal const string OpenPropertyValueEnclosure = "'";
        internal const string ClosePropertyValueEnclosure = "'";

        /// <summary>
        /// Empty, so object types appear bare in plain text.
        /// </summary>
        internal const string OpenObjectTypeEnclosure = "";
        internal const string CloseObjectTypeEnclosure = "";

        internal const string OpenPropertyNameEnclosure = "'";
        internal const string ClosePropertyNameEnclosure = "'";

        internal const string OpenRegexpEnclosure = "'";
        internal const string CloseRegexpEnclosure = "'";

        /// <summary>
        /// Placed between list items, and emitted in plain text for each separator element.
        /// </summary>
        internal const string PlainTextSeparator = ", ";

        /// <summary>
        /// Quote used by AddItem, and the fallback enclosure for XML tags that FormattedMessageXml
        /// has no mapping for.
        /// </summary>
        internal const string DefaultEnclosure = "'";

        internal const string Tab = "\t";

        #endregion

        public static string EncloseObjectName(string objectName, bool forXml)
        {
            return EncloseObjectName(objectName, forXml, null);
        }

        /// <summary>
        /// With forXml, the name is XML-encoded inside objectName tags; otherwise it is quoted as
        /// is, so a null name gives just the two quotes.
        /// </summary>
        public static string EncloseObjectName(string objectName, bool forXml, XmlEncoder xmlEncoder)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenObjectName
                       + XmlEncode(objectName, xmlEncoder)
                       + FormattedMessageXml.TagCloseObjectName;
            }
            return OpenObjectNameEnclosure + objectName + CloseObjectNameEnclosure;
        }

        /// <summary>
        /// A null name yields the not-available text instead of empty quotes; configuration names
        /// always use the plain-text form.
        /// </summary>
        public static string EncloseConfigObjectName(string objectName)
        {
            if (objectName == null)
            {
                return Adsi.Resources.Strings.NotAvailable;
            }
            return EncloseObjectName(objectName, false);
        }

        public static string EnclosePropertyValue(string propertyValue, bool forXml)
        {
            return EnclosePropertyValue(propertyValue, forXml, null);
        }
        
        public static string EnclosePropertyValue(string propertyValue, bool forXml, XmlEncoder xmlEncoder)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenPropertyValue
                       + XmlEncode(propertyValue, xmlEncoder)
                       + FormattedMessageXml.TagClosePropertyValue;
            }
            return OpenPropertyValueEnclosure + propertyValue + ClosePropertyValueEnclosure;
        }

        /// <summary>
        /// In XML form the type text is inserted without XmlEncode, so it must already be valid
        /// element content.
        /// </summary>
        public static string EncloseObjectType(string objectType, bool forXml)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenObjectType
                       + objectType
                       + FormattedMessageXml.TagCloseObjectType;
            }
            return OpenObjectTypeEnclosure + objectType + CloseObjectTypeEnclosure;
        }

        public static string EnclosePropertyName(string propertyName, bool forXml)
        {
            return EnclosePropertyName(propertyName, forXml, null);
        }

        public static string EnclosePropertyName(string propertyName, bool forXml, XmlEncoder xmlEncoder)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenPropertyName
                         + XmlEncode(propertyName, xmlEncoder)
                         + FormattedMessageXml.TagClosePropertyName;
            }
            return OpenPropertyNameEnclosure + propertyName + ClosePropertyNameEnclosure;
        }

        /// <summary>
        /// Always encodes with a temporary encoder, since no overload accepts one.
        /// </summary>
        public static string EncloseRegexp(string regexp, bool forXml)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenRegexp
                       + XmlEncode(regexp, null)
                       + FormattedMessageXml.TagCloseRegexp;
            }
            return OpenRegexpEnclosure + regexp + CloseRegexpEnclosure;
        }

        /// <summary>
        /// additionalData is inserted without encoding in both forms, so in XML form it may itself
        /// carry markup; in plain text it starts on a new line.
        /// </summary>
        public static string EncloseAdditionalData(string additionalData, bool forXml)
        {
            if (additionalData == null)
            {
                throw new ArgumentNullException("additionalData");
            }
            if (forXml)
            {
                // Capacity is the exact final length, so the builder never has to grow.
                var result = new System.Text.StringBuilder(FormattedMessageXml.TagOpenAdditionalData.Length + additionalData.Length + FormattedMessageXml.TagCloseAdditionalData.Length);
                result.Append(FormattedMessageXml.TagOpenAdditionalData)
                      .Append(additionalData)
                      .Append(FormattedMessageXml.TagCloseAdditionalData);
                return result.ToString();
            }
            return Environment.NewLine + additionalData;
        }

        /// <summary>
        /// The title is XML-encoded into the title attribute, while groupData is appended raw;
        /// plain text drops the title and ends the data with a newline.
        /// </summary>
        public static string EncloseAdditionalDataGroup(string groupTitle, string groupData, bool forXml, XmlEncoder xmlEncoder)
        {
            if (groupTitle == null)
            {
                throw new ArgumentNullException("groupTitle");
            }
            if (groupData == null)
            {
                throw new ArgumentNullException("groupData");
            }
            var result = new System.Text.StringBuilder();
            if (forXml)
            {
                // Tracks ownership: only an encoder created here is closed, in the finally block,
                // so a caller's encoder stays open for reuse.
                bool xmlEncoderNewlyCreated = false;
                if (xmlEncoder == null)
                {
                    xmlEncoder = new XmlEncoder();
                    xmlEncoderNewlyCreated = true;
                }
                try
                {
                    result.AppendFormat(CultureInfo.CurrentCulture, 
                                        FormattedMessageXml.TagOpenAdditionalDataGroup,
                                        xmlEncoder.XmlElementTextEncode(groupTitle));
                    result.Append(groupData);
                    result.Append(FormattedMessageXml.TagCloseAdditionalDataGroup);
                }
                finally
                {
                    if (xmlEncoderNewlyCreated)
                    {
                        xmlEncoder.Close();
                    }
                }
            }
            else
            {
                result.Append(groupData);
                result.Append(Environment.NewLine);
            }
            return result.ToString();
        }

        public static string EncloseRelation(string relation, bool forXml)
        {
            return EncloseRelation(relation, forXml, null);
        }

        /// <summary>
        /// Plain text returns the relation unchanged, with no quotes, which matches the empty
        /// enclosure FormattedMessageXml gives relation tags.
        /// </summary>
        public static string EncloseRelation(string relation, bool forXml, XmlEncoder xmlEncoder)
        {
            if (forXml)
            {
                return FormattedMessageXml.TagOpenRelation
                    + XmlEncode(relation, xmlEncoder)
                    + FormattedMessageXml.TagCloseRelation;
            }

            return relation;
        }

        /// <summary>
        /// Trims trailing newlines, spaces and periods, then appends exactly one period; e.g.
        /// Done.. followed by CR LF becomes Done. with a single period. A message made only of such
        /// characters becomes empty and gets no period.
        /// </summary>
        public static string EnsureAccuracy(string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            char[] trailing = new char[] { '\n', '\r', ' ', '.'};
            string result = message.TrimEnd(trailing);
            if (result.Length > 0 && result[result.Length - 1] != '.')
            {
                result = result + ".";
            }
            return result;
        }
        
        /// <summary>
        /// The primary message comes first. For any content value other than PrimaryOnly, inner
        /// messages follow one per line, each normalized by EnsureAccuracy. PrimaryAndFirstInner
        /// stops after the first inner exception, and any other value walks the whole
        /// InnerException chain.
        /// </summary>
        public static string Format(Exception exception, FormattedMessageContent contents)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            StringBuilder result = new StringBuilder();
            result.Append(EnsureAccuracy(exception.Message));

            if (contents != FormattedMessageContent.PrimaryOnly)
            {
                bool onlyFirstInner = (contents == FormattedMessageContent.PrimaryAndFirstInner);
                for (Exception currentEx = exception.InnerException; currentEx != null; currentEx = currentEx.InnerException)
                {
                    // Each inner message starts with a bare line feed character rather than
                    // Environment.NewLine.
                    result.AppendFormat(CultureInfo.CurrentCulture, "\n{0}", EnsureAccuracy(currentEx.Message));
                    if (onlyFirstInner)
                    {
                        break;
                    }
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Converts a specified <see cref="DateTime"/> value to its string representation. 
        /// If the date equals to yesterday or today, than text 'yesterday' or 'today' is used instead of 
        /// the date. Time component is always not used.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> value to convert.</param>
        /// <returns></returns>
        public static string ConvertDateToShortString(DateTime dateTime)
        {
            // Today is local midnight, so the ranges below are half-open days, [yesterday, today)
            // and [today, tomorrow); tomorrow and every other date fall through to the short date.
            DateTime now = DateTime.Today;
            DateTime yesterday = now.AddDays(-1);
            DateTime tomorrow = now.AddDays(1);

            if (dateTime >= yesterday && dateTime < now)
            {
                return Adsi.Resources.Strings.Yesterday;
            }
            if (dateTime >= now && dateTime < tomorrow)
            {
                return Adsi.Resources.Strings.Today;
            }
            // Show date in short format: should be without time.
            return dateTime.ToString("d", CultureInfo.CurrentCulture);
        }

        /// <summary>
        ///  Builds a human readable representation of several (at least, one) items forming a single phrase.
        /// </summary>
        /// <param name="items">items to process.</param>
        /// <param name="encloseItem">enclose each item with <see cref="DefaultEnclosure">'</see>.</param>
        /// <example>
        /// FormatItemsWithAndTemplate(new[] {"'A'", "'B'", "'C'"}, false) returns "'A'", "'B'" and "'C'". Note that item itself already contained single quotes.
        /// FormatItemsWithAndTemplate(new[] {"A", "B", "C"}, true) returns "'A'", "'B'" and "'C'". Here we are telling function to enclose each item.
        /// </example>
        /// <returns></returns>
        public static string FormatItemsWithAndTemplate(IList<string> items, bool encloseItem)
        {
            // Two or more items split into a head and a last item, which fill the two slots of the
            // localized and-template; e.g. A, B, C with encloseItem true give 'A', 'B' as the head
            // and 'C' as the last item.
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (items.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder firstItems = new StringBuilder();
            AddItem(items[0], encloseItem, firstItems);
            if (items.Count == 1)
            {
                return firstItems.ToString();
            }

            // Covers the middle items only; with two items it does not run, which leaves the first
            // item alone as the head.
            for (int i = 1; i < items.Count - 1; i++)
            {
                firstItems.Append(PlainTextSeparator);
                AddItem(items[i], encloseItem, firstItems);
            }
            string lastItemStr = items[items.Count - 1];
            // Capacity allows for the item plus the two enclosure characters.
            StringBuilder lastItem = new StringBuilder(lastItemStr.Length + DefaultEnclosure.Length * 2);
            AddItem(lastItemStr, encloseItem, lastItem);

            return string.Format(CultureInfo.CurrentCulture,
                                 Adsi.Resources.Strings.AndTemplate,
                                 firstItems, lastItem);
        }


        /// <summary>
        /// Encodes str as XML element text. When xmlEncoder is null, a temporary encoder is created
        /// and closed after this single call; a caller's encoder is left open.
        /// </summary>
        public static string XmlEncode(string str, XmlEncoder xmlEncoder)
        {
            bool xmlEncoderNewlyCreated = false;
            if (xmlEncoder == null)
            {
                xmlEncoder = new XmlEncoder();
                xmlEncoderNewlyCreated = true;
            }

            string encoded = xmlEncoder.XmlElementTextEncode(str);

            if (xmlEncoderNewlyCreated)
            {
                xmlEncoder.Close();
            }

            return encoded;
        }
        
        /// <summary>
        /// Removes every run from a '&lt;' to the next '&gt;' that has at least one character in
        /// between, so an empty '&lt;&gt;' stays. It then decodes a fixed list of named entities,
        /// turns each CRLF or LF into one space and trims both ends. CRLF is replaced before LF, so
        /// a Windows line break yields one space, not two.
        /// </summary>
        public static string RemoveHtmlTags(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str");
            }

            // Tags are removed before entities are decoded, so "&lt;b&gt;" survives as literal
            // "<b>". "&amp;" is decoded after "&lt;", so "&amp;lt;" becomes "&lt;", not "<".
            return Regex.Replace(str, "<[^>]+>", string.Empty)
               .Replace("&nbsp;", " ")
               .Replace("&lt;", "<")
               .Replace("&gt;", ">")
               .Replace("&quot;", "\"")
               .Replace("&amp;", "&")
               .Replace("&apos;", "'")
               .Replace("&num;", "#")
               .Replace("&dollar;", "$")
               .Replace("&percnt;", "%")
               .Replace("&lpar;", "(")
               .Replace("&rpar;", ")")
               .Replace("&sol;", "/")
               .Replace("&lsqb;", "[")
               .Replace("&rsqb;", "]")
               .Replace("&lcub;", "{")
               .Replace("&rcub;", "}")
               .Replace("&bsol;", @"\")
               .Replace("&verbar;", @"|")
               .Replace("\r\n", " ")
               .Replace("\n", " ")
               .Trim();
        }
        
        /// <summary>
        /// Appends item wrapped in DefaultEnclosure when encloseItem is true, otherwise unchanged;
        /// the result builder belongs to the caller.
        /// </summary>
        static void AddItem(string item, bool encloseItem, StringBuilder result)
        {
            if (encloseItem)
            {
                result.Append(DefaultEnclosure);
                result.Append(item);
                result.Append(DefaultEnclosure);
                return;
            }
            result.Append(item);
        }
    }

    /// <summary>
    /// Plain option bag with no logic; a default instance has null ObjectClasses and Culture, and
    /// NoContextDomain false.
    /// </summary>
    public struct GetPropertyDisplayNameOptions
    {
        public string[] ObjectClasses { get; set; }

        public bool NoContextDomain { get; set; }

        public CultureInfo Culture { get; set; }
    }
}
