/*
 * Writes export records to a stream as delimited text: a header row of field names, then one row
 * per record. Each value is turned into text by a converter chosen per field from the syntax that
 * the nearest service's directory schema reports. Multiple values in one field are joined, and
 * each data cell is wrapped in double quotes. The delimiter follows the current culture, and the
 * output stream stays with the caller while only the writer's buffer is flushed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Text;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Directory.Schema;
using IPropertySyntaxDetector = Daldalio.Adaxes.Utils.IPropertySyntaxDetector;
using PropertyValueConverter = Daldalio.Adaxes.Utils.PropertyValueConverter;
using ServiceSchemaPropertySyntaxDetector = Daldalio.Adaxes.Utils.ServiceSchemaPropertySyntaxDetector;

namespace Daldalio.Adaxes.Web.Export
{
    public class CsvExportProvider : ExportProvider
    {
        private const string name = "Csv";
        private const string contentType = "text/csv";
        private const string extension = "csv";

        /// <summary>
        /// Passing null for both lists gives this provider no object-type or required-property
        /// entries, because the base turns null into empty lists.
        /// </summary>
        public CsvExportProvider() : base(null, null)
        {
        }

        protected override string Name
        {
            get { return name; }
        }

        protected override string Title
        {
            get { return Strings.CsvProviderTitle; }
        }

        protected override string ContentType
        {
            get { return contentType; }
        }

        protected override string Extension
        {
            get { return extension; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = Constants.NullablesGone)]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = Constants.NullablesGone)]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "2", Justification = Constants.NullablesGone)]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The outer stream is disposed by the caller")]
        protected override void Export(ExportDataRecordCollection source, Stream outStream, IHttpContext httpContext)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (outStream == null)
            {
                throw new ArgumentNullException("outStream");
            }

            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            var delimiter = GetDelimiter();
            
            // The writer is not disposed, because disposing a StreamWriter would also close the
            // caller's stream.
            var writer = new StreamWriter(outStream, Encoding.UTF8);

            var fields = source.GetAllFieldNames();
            // Header cells are written as they are, without quotes, and the delimiter goes before
            // every field except the first.
            for (var index = 0; index < fields.Length; index++)
            {
                var field = fields[index];

                if (index > 0)
                {
                    writer.Write(delimiter);
                }
                
                writer.Write(field);
            }

            writer.Write(writer.NewLine);

            // The nearest service's schema is fetched once per export and shared by the converters
            // of all fields.
            var service = AdaxesServiceFactory.Instance.GetNearestService(httpContext);
            var detector = new ServiceSchemaPropertySyntaxDetector((IServiceDirectorySchema)service.Schema);

            foreach (IExportDataRecord record in source)
            {
                for (int index = 0; index < fields.Length; index++)
                {
                    var field = fields[index];

                    if (index > 0)
                    {
                        writer.Write(delimiter);
                    }

                    // The converter is chosen by field name, so each field's values are rendered
                    // according to its schema syntax.
                    var converter = PropertyValueConverter.GetConverter(field, detector);

                    var values = record.GetFieldValues(field);

                    string strValue = ConvertValuesToString(values, converter);

                    writer.Write(EncloseField(strValue));
                }

                writer.Write(writer.NewLine);
            }

            // Flush pushes the buffered text into outStream; without it the end of the output
            // could stay in the writer.
            writer.Flush();
        }

        [SuppressMessage("Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Globalization.NumberFormatInfo.NumberDecimalSeparator")]
        [SuppressMessage("Globalization", "CA1306:SetLocaleForDataTypes", MessageId = "System.String.Compare(System.String,System.String,System.Boolean)")]
        private static string GetDelimiter()
        {
            // Example: a culture whose decimal separator is "," (so 1.5 is written 1,5) gets ";"
            // as the delimiter, so numbers do not split across cells, while a culture using "."
            // gets ",".
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;

            bool haveDoubleWithComma =
                StringComparer.OrdinalIgnoreCase.Compare(nfi.NumberDecimalSeparator, ",") == 0;

            return haveDoubleWithComma ? ";" : ",";
        }

        [Pure]
        private static string EncloseField(string field)
        {
            return "\"" + InsertPrecedingQuote(field) + "\"";
        }

        [Pure]
        private static string InsertPrecedingQuote(string field)
        {
            // Doubles each quote, as CSV requires inside a quoted cell: a"b becomes a""b, and
            // EncloseField then yields "a""b".
            return field.Replace("\"", "\"\"");
        }
        
        private static string ConvertValuesToString(object[] values, PropertyValueConverter valueConverter)
        {
            // A field with no values yields an empty string, which is still written as "" so the
            // row keeps its column count.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }
            
            var builder = new StringBuilder();
            
            for (int index = 0; index < values.Length; index++)
            {
                var value = values[index];
                
                if (index > 0)
                {
                    // Values are joined with ";" whatever the row delimiter is, so x and y give
                    // "x;y"; the quoting keeps this in one cell even when ";" is the delimiter.
                    builder.Append(";");
                }

                var strValue = valueConverter.ConvertToString(value);
                value = strValue;
                
                builder.Append(value);
            }
            
            var result = builder.ToString();

            return result;
        }
    }
}
