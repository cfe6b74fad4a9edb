/*
 * Turns a report's list items into delimited text (CSV, TSV or a custom separator) and returns it
 * as UTF-8 bytes preceded by a byte order mark. CreateDocumentCore rejects separators that would
 * collide with record breaks or quoting. GenerateCsvDocument then fetches the column values for
 * every item, sorts and groups them if the column settings ask for it, and hands the rows to
 * EmitRecords. EmitRecords writes a header row and one record per item, building each cell through
 * WriteColumnValues and WriteField. The line-break string, the quote-trigger characters and the
 * doubled multi-value separator are cached in fields on first use, and ResetDocument clears them.
 * The three settings are saved to and restored from a "csv" XML element.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Reports.Document
{
    /// <summary>
    /// Represents a report document class that generates the report in CSV or TSV format.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmReportDocumentCsv : AdmReportDocument, IAdmReportDocumentCSV
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AdmReportDocumentCsv class.
        /// </summary>
        /// <param name="report">The report object to generate the document by.</param>
        public AdmReportDocumentCsv(IAdmReport report)
            : base(ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV,
                   report)
        {
        }

        #endregion

        #region AdmReportDocument implementation

        /// <summary>
        /// Gets or sets the string used to separate records.
        /// </summary>
        public ADM_LINEBREAK_ENUM LineBreak
        {
            get
            {
                return lineBreak;
            }
            set
            {
                // Changing this after a document has been generated does not update the cached
                // lineBreakString; the old break string stays in use until ResetDocument clears
                // it.
                lineBreak = value;
            }
        }

        /// <summary>
        /// Gets or sets the string used to separate columns.
        /// </summary>
        public string ColumnSeparator
        {
            get
            {
                return columnSeparator;
            }
            set
            {
                // ShouldQuote caches quote-trigger characters derived from this value, so a new
                // separator only affects quoting after ResetDocument clears quoteRequiredChars.
                columnSeparator = value;
            }
        }

        /// <summary>
        /// Gets or sets the string used to separate values in multi-value cells.
        /// </summary>
        public string MultiValueSeparator
        {
            get
            {
                return multiValueSeparator;
            }
            set
            {
                // WriteColumnValues caches the doubled form of this value, so a new separator is
                // only fully applied after ResetDocument clears doubledMultiValueSeparator.
                multiValueSeparator = value;
            }
        }

        /// <summary>
        /// Serializes this object to XML with the specified XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter to use for serialization.</param>
        protected override void SerializeToXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The settings are written as attributes of a single "csv" element with no child
            // content; the line break is stored as the integer value of the enum.
            writer.WriteStartElement(xmlElementCsv);
            XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);
            XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeLineBreak, null, (int)lineBreak);
            writer.WriteAttributeString(xmlAttributeColumnSeparator, columnSeparator);
            writer.WriteAttributeString(xmlAttributeMultiValueSeparator, multiValueSeparator);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes this object from XML with the specified XmlReader.
        /// </summary>
        /// <param name="reader">The XmlReader to use for deserialization.</param>
        protected override void DeserializeFromXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // ReadToDescendant moves the reader to the first descendant named "csv"; when there is
            // none, the else branch restores the defaults instead of failing.
            bool csvSettingsFound = reader.ReadToDescendant(xmlElementCsv);
            if (csvSettingsFound)
            {
                int lineBreakValue = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeLineBreak, null, true);
                // A plain cast to the enum accepts any integer, so out-of-range values are
                // rejected here before the cast.
                ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LINEBREAK_ENUM), lineBreakValue);
                lineBreak = (ADM_LINEBREAK_ENUM)lineBreakValue;

                columnSeparator = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeColumnSeparator, null, true);
                multiValueSeparator = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeMultiValueSeparator, null, true);
            }
            else
            {
                // These match the field initializers, so a document without a "csv" element
                // generates with no record break and no separators between fields or values.
                lineBreak = ADM_LINEBREAK_ENUM.ADM_LINEBREAK_NONE;
                columnSeparator = null;
                multiValueSeparator = null;
            }
        }

        /// <summary>
        /// Resets the state of the document.
        /// </summary>
        internal override void ResetDocument()
        {
            // Clears only the caches that are derived from the settings; the settings themselves
            // are kept, and the next generation recomputes the caches from their current values.
            lineBreakString = null;
            quoteRequiredChars = null;
            doubledMultiValueSeparator = null;
        }

        /// <summary>
        /// Creates the document in the report format.
        /// </summary>
        /// <param name="context">The context of the document generation.</param>
        /// <param name="chartLog">Return deferred chart creation log. Should always be null for Csv reports.</param>
        /// <returns>The byte array containing report data or null if the report is not created.</returns>
        protected override byte[] CreateDocumentCore(GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Only exact matches are rejected: a separator such as ",\n" that merely contains a
            // line break passes all of these checks.
            if (ColumnSeparator == "\n" ||
                MultiValueSeparator == "\n")
            {
                throw new InvalidOperationException(Adsi.Resources.ReportStrings.InvalidDelimiterNewLine);
            }

            if (ColumnSeparator == "\r" ||
                MultiValueSeparator == "\r")
            {
                throw new InvalidOperationException(Adsi.Resources.ReportStrings.InvalidDelimiterCR);
            }

            if (ColumnSeparator == "\r\n" ||
                MultiValueSeparator == "\r\n")
            {
                throw new InvalidOperationException(Adsi.Resources.ReportStrings.InvalidDelimiterCRLF);
            }

            if (ColumnSeparator == "\0" ||
                MultiValueSeparator == "\0")
            {
                throw new InvalidOperationException(Adsi.Resources.ReportStrings.InvalidDelimiterNull);
            }

            // A double quote as a delimiter would clash with the quoting and quote-doubling that
            // WriteField applies to field text.
            if (ColumnSeparator == quoteStringSingle ||
                MultiValueSeparator == quoteStringSingle)
            {
                throw new InvalidOperationException(Adsi.Resources.ReportStrings.InvalidDelimiterDoubleQuote);
            }

            // The writer uses the invariant culture, so any formatting done through it does not
            // depend on the server's regional settings.
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                GenerateCsvDocument(writer, context, out chartLog);
                string data = writer.ToString();

                // The UTF-8 byte order mark is placed before the data; when there are no items,
                // GenerateCsvDocument writes nothing and the result is just the mark, not null.
                byte[] docData = Encoding.UTF8.GetBytes(data);
                return Encoding.UTF8.GetPreamble().Concat(docData).ToArray();
            }
        }

        #endregion

        #region Implementation

        private void GenerateCsvDocument(StringWriter writer, GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
        {
            // CSV output never produces charts, so the log is always null on every return path.
            chartLog = null;

            int[] itemIDs = context.ListItems.GetAllItemIDs(true);
            // With no items, the method returns before anything is written, so the document has no
            // header row either.
            if (itemIDs == null || itemIDs.Length == 0)
            {
                return;
            }

            // Per-document column settings override the ones defined on the report's generator.
            IAdmReportColumns reportColumns = this.UseCustomColumnSettings ? this.Columns : context.ReportConfiguration.Generator.Columns;
            object[] columns;
            if (reportColumns == null || !(reportColumns.Columns is object[]) ||
                ((object[])reportColumns.Columns).Length == 0)
            {
                // With no usable column list, the output has a single distinguishedName column.
                columns = new object[] { "distinguishedName" };
            }
            else
            {
                columns = (object[])reportColumns.Columns;
            }

            // The sort and group columns are fetched together with the display columns, but only
            // the display columns are emitted. For example, columns {name} sorted by department
            // fetch both, yet the output shows only name.
            ArrayList getColumns = new ArrayList();
            getColumns.AddRange(columns);

            string sortBy = string.Empty;
            if (reportColumns != null && reportColumns.EnableSorting && reportColumns.SortBy is object)
            {
                sortBy = ReportUtils.GetColumnStringIdentifier(reportColumns.SortBy);
                getColumns.Add(reportColumns.SortBy);
            }

            string groupBy = string.Empty;
            if (reportColumns != null && reportColumns.EnableGrouping && reportColumns.GroupBy is object)
            {
                groupBy = ReportUtils.GetColumnStringIdentifier(reportColumns.GroupBy);
                getColumns.Add(reportColumns.GroupBy);
            }

            IAdmSearchResult[] results = context.ListItems.GetColumnValues(itemIDs, getColumns.ToArray());

            // Sorting
            if (reportColumns != null && !string.IsNullOrEmpty(sortBy))
            {
                // results is not reassigned here, so the sort relies on SortItems reordering the
                // array it is given.
                SortItems(results, reportColumns.SortBy, reportColumns.SortDescending);
            }

            // Grouping
            if (reportColumns != null && !string.IsNullOrEmpty(groupBy))
            {
                // Unlike sorting, grouping replaces the array; its group-name entries are later
                // skipped by EmitRecords.
                results = GroupItems(results, reportColumns.GroupBy, IsSortGroupsDescending(reportColumns));
            }

            // Only the display columns are converted, so the header and every record have the same
            // field count.
            EmitRecords(writer, results, ConvertToColumnInfos(columns));
        }

        private void EmitRecords(StringWriter writer, IAdmSearchResult[] itemValues,
                                 ColumnInfo[] columnInfos)
        {
            // With no columns, nothing is written at all, not even a line break.
            if (columnInfos == null || columnInfos.Length == 0)
            {
                return;
            }

            // Headers
            for (int i = 0; i < columnInfos.Length; i++)
            {
                if (i != 0)
                {
                    WriteFieldSeparator(writer);
                }

                string columnTitle = GetColumnTitle(columnInfos[i], false);
                WriteField(writer, columnTitle);
            }

            // Under ADM_LINEBREAK_NONE the break string is empty, so the header and the records
            // run together on one line.
            WriteLineBreak(writer);

            // Data
            foreach (IAdmSearchResult itemValue in itemValues)
            {
                // Group headings produced by GroupItems are dropped, so grouping only affects the
                // order of rows and adds no rows of its own.
                if (itemValue == null || IsGroupNameSearchResult(itemValue))
                {
                    continue;
                }

                for (int columnIndex = 0; columnIndex < columnInfos.Length; columnIndex++)
                {
                    if (columnIndex != 0)
                    {
                        WriteFieldSeparator(writer);
                    }

                    ColumnInfo columnInfo = columnInfos[columnIndex];

                    // In raw mode only the first value of each column is taken and errors about
                    // that first value are ignored; in display mode all values are extracted.
                    bool extractOnlyFirstValue = UseRawValues;
                    bool ignoreImpossibleFirstValueErrors = UseRawValues;
                    object[] values = ExtractColumnValues(itemValue, columnInfo, extractOnlyFirstValue, ignoreImpossibleFirstValueErrors);

                    // The field separator has already been written, so a null result leaves an
                    // empty cell and keeps the columns aligned.
                    if (values != null)
                    {
                        WriteColumnValues(writer, columnInfo, values);
                    }
                }

                WriteLineBreak(writer);
            }
        }

        /// <summary>
        /// Decides whether WriteField wraps a value in quotes: it does so if the value contains a
        /// quote, has a space at either end, or contains CR, LF or the column separator. For
        /// example, "a b" is left alone, while " ab" and "a,b" (with a "," separator) are quoted.
        /// </summary>
        private bool ShouldQuote(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Contains quotes
            if (value.Contains(quoteStringSingle))
            {
                return true;
            }

            // Starts or ends with whitespace
            if (value[0] == ' ' || value[value.Length - 1] == ' ')
            {
                return true;
            }

            // A one-character separator is added to the trigger characters for a single IndexOfAny
            // scan, which also keeps Convert.ToChar away from strings of any other length. For
            // example, ";" gives {'\r','\n',';'}, while "||" gives only {'\r','\n'}.
            if (quoteRequiredChars == null)
            {
                quoteRequiredChars = !string.IsNullOrEmpty(ColumnSeparator) && ColumnSeparator.Length == 1 ?
                    new char[] { '\r', '\n', Convert.ToChar(ColumnSeparator) } :
                    new char[] { '\r', '\n' };
            }

            // Contains record separators
            if (value.IndexOfAny(quoteRequiredChars) > -1)
            {
                return true;
            }

            // Contains multi-character delimiters
            if (!string.IsNullOrEmpty(ColumnSeparator) && ColumnSeparator.Length > 1 &&
                value.Contains(ColumnSeparator))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes a single field, doubling any embedded quotes when it quotes. For example, He said
        /// "hi" becomes "He said ""hi""". Null and empty values are never quoted and write nothing.
        /// </summary>
        private void WriteField(StringWriter writer, string value)
        {
            bool quote = ShouldQuote(value);
            if (quote)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.Replace(quoteStringSingle,
                                          quoteStringDouble);
                }

                writer.Write(quoteStringSingle);
            }

            writer.Write(value);

            if (quote)
            {
                writer.Write(quoteStringSingle);
            }
        }

        private void WriteFieldSeparator(StringWriter writer)
        {
            // With a null or empty separator, nothing is written between fields, so adjacent
            // fields are concatenated.
            if (!string.IsNullOrEmpty(ColumnSeparator))
            {
                writer.Write(ColumnSeparator);
            }
        }

        private void WriteLineBreak(StringWriter writer)
        {
            // The break string is computed once and cached; the default branch covers enum values
            // with no case here, which the property setter does not reject, and maps them to
            // Environment.NewLine.
            if (lineBreakString is null)
            {
                switch (lineBreak)
                {
                    case ADM_LINEBREAK_ENUM.ADM_LINEBREAK_NONE:
                        lineBreakString = string.Empty;
                        break;
                    case ADM_LINEBREAK_ENUM.ADM_LINEBREAK_CRLF:
                        lineBreakString = "\r\n";
                        break;
                    case ADM_LINEBREAK_ENUM.ADM_LINEBREAK_LF:
                        lineBreakString = "\n";
                        break;
                    case ADM_LINEBREAK_ENUM.ADM_LINEBREAK_CR:
                        lineBreakString = "\r";
                        break;
                    default:
                        lineBreakString = Environment.NewLine;
                        break;
                }
            }

            writer.Write(lineBreakString);
        }

        /// <summary>
        /// Joins all values of one cell into a single string and writes it as one field, so quoting
        /// is decided for the joined text as a whole. For example, values "a" and "b;c" with
        /// separator ";" produce a;b;;c.
        /// </summary>
        private void WriteColumnValues(StringWriter writer, ColumnInfo columnInfo, object[] values)
        {
            StringBuilder resultText = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                // The separator goes before every value except the first, including values whose
                // text is empty, so "a", "" and "b" with ";" give a;;b.
                if (i != 0 && !string.IsNullOrEmpty(MultiValueSeparator))
                {
                    resultText.Append(MultiValueSeparator);
                }

                object value = values[i];
                // Raw mode and display mode format the same value through different
                // ColumnValueProcessor methods.
                string valueText = UseRawValues
                    ? ColumnValueProcessor.GetValueRawText(columnInfo, value,
                        ServiceContext.Instance)
                    : ColumnValueProcessor.GetValueDisplayText(columnInfo,
                        value, ServiceContext.Instance);

                if (!string.IsNullOrEmpty(MultiValueSeparator) && !string.IsNullOrEmpty(valueText))
                {
                    // Replace all MultiValueSeparator with a doubled MultiValueSeparator value
                    if (doubledMultiValueSeparator is null)
                    {
                        doubledMultiValueSeparator = MultiValueSeparator + MultiValueSeparator;
                    }

                    // A separator inside a value's text is written twice, so it can be told apart
                    // from the single separator placed between values.
                    valueText = valueText.Replace(MultiValueSeparator, doubledMultiValueSeparator);
                }

                resultText.Append(valueText);
            }

            WriteField(writer, resultText.ToString());
        }

        #endregion

        #region Private data

        private const string quoteStringSingle = "\"";
        /// <summary>
        /// Two quote characters, used by WriteField to escape a quote inside a quoted field.
        /// </summary>
        private const string quoteStringDouble = quoteStringSingle + quoteStringSingle;
        /// <summary>
        /// NONE is also the value DeserializeFromXml restores when no "csv" element is present.
        /// </summary>
        private ADM_LINEBREAK_ENUM lineBreak = ADM_LINEBREAK_ENUM.ADM_LINEBREAK_NONE;
        private string columnSeparator = null;
        private string multiValueSeparator = null;
        /// <summary>
        /// Caches derived from the settings on first use during generation; ResetDocument sets all
        /// three back to null.
        /// </summary>
        private string lineBreakString = null;
        private char[] quoteRequiredChars = null;
        private string doubledMultiValueSeparator = null;

        /// <summary>
        /// The version written into the "csv" element by WriteVersionAttribute.
        /// </summary>
        private const string currentXmlVersion = "1.0";
        private const string xmlElementCsv = "csv";
        private const string xmlAttributeLineBreak = "lineBreak";
        private const string xmlAttributeColumnSeparator = "columnSeparator";
        private const string xmlAttributeMultiValueSeparator = "multiValueSeparator";

        #endregion
    }
}
