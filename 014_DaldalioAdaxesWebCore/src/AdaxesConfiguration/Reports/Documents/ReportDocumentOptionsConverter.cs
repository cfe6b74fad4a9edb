/*
 * Turns a JSON object into the concrete report document options type named by its "documentType"
 * property, for a Newtonsoft serializer to use where ReportDocumentOptions is declared. ReadJson
 * loads the whole object, reads that property, then hands the same object back to the serializer
 * as the matching subclass. A missing or unlisted type becomes a WebApiException with status 400.
 * Writing is not supported.
 */
using System;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
    using IJsonLineInfo = Newtonsoft.Json.IJsonLineInfo;

    public class ReportDocumentOptionsConverter : JsonConverter
    {
        /// <summary>
        /// Exact type equality, not IsAssignableFrom, so the subclasses deserialized in ReadJson
        /// never match this converter again and recurse without end.
        /// </summary>
        public override bool CanConvert(Type objectType)
            => objectType == typeof(ReportDocumentOptions);

        /// <summary>
        /// False makes the serializer write these values with its default handling instead of
        /// calling WriteJson.
        /// </summary>
        public override bool CanWrite
            => false;

        public override Object ReadJson(
            JsonReader reader,
            Type objectType,
            Object existingValue,
            JsonSerializer serializer)
        {
            var property = "documentType";
            // Buffering the whole object lets the discriminator be read wherever it appears and
            // the object still be deserialized afterwards.
            var jObject = JObject.Load(reader);
            // Case-insensitive, so "DocumentType" is accepted as well.
            var typeToken = jObject.GetValue(property, StringComparison.OrdinalIgnoreCase);
            if (typeToken == null)
            {
                // The line and position come from the loaded object so the error can point at it.
                IJsonLineInfo info = jObject;

                throw new WebApiException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                        property,
                        info.LineNumber,
                        info.LinePosition),
                    HttpStatusCode.BadRequest);
            }

            var reportDocumentType = typeToken.ToObject<ADM_REPORTDOCUMENTTYPE_ENUM>();
            switch (reportDocumentType)
            {
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV:
                    // Passing serializer keeps its settings and converters for the subclass's own
                    // properties.
                    return jObject.ToObject(typeof(CsvReportDocumentOptions), serializer);
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF:
                    return jObject.ToObject(typeof(PdfReportDocumentOptions), serializer);
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML:
                    return jObject.ToObject(typeof(HtmlReportDocumentOptions), serializer);
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF:
                    return jObject.ToObject(typeof(RtfReportDocumentOptions), serializer);
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX:
                    return jObject.ToObject(typeof(XlsxReportDocumentOptions), serializer);
                // Reached by any enum value not listed above.
                default:
                    IJsonLineInfo lineInfo = jObject;
                    throw new WebApiException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorInvalidPropertyValueTemplate, typeToken.Value<String>(), property, lineInfo.LineNumber, lineInfo.LinePosition),
                        HttpStatusCode.BadRequest);
            }
        }

        public override void WriteJson(
            JsonWriter writer,
            Object value,
            JsonSerializer serializer)
            => throw new NotSupportedException();
    }
}
