/*
 * Reads report document options from JSON into the right concrete class. The object is loaded
 * whole, its documentType property is read and turned into the enum, and the whole object is then
 * deserialized as the matching options type. Missing or unsupported values become a
 * WebApiException with HTTP 400 and the JSON line and position. Writing is not supported: CanWrite
 * is false, so the serializer writes options without this converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Def = Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using System;
using System.Net;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    /// <summary>
    /// Converter of <see cref="ReportDocumentOptions"/> objects 
    /// represented in JSON format to instances of particular concrete types.
    /// </summary>
    public class ReportDocumentOptionsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only the abstract type itself matches, so the inner ToObject call for a concrete
            // subclass does not re-enter this converter.
            return objectType == typeof(ReportDocumentOptions);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            const string PropertyName = "documentType";
            var jsonObject = JObject.Load(reader);
            // Matched ignoring case, so both documentType and DocumentType are accepted.
            var documentTypeToken = jsonObject.GetValue(PropertyName, StringComparison.OrdinalIgnoreCase);
            if (documentTypeToken == null)
            {
                var lineInfo = (IJsonLineInfo)jsonObject;
                var message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                    PropertyName,
                    lineInfo.LineNumber,
                    lineInfo.LinePosition);
                throw new WebApiException(message, HttpStatusCode.BadRequest);
            }

            // A string naming no enum member fails inside ToObject rather than reaching the
            // default branch; a number outside the listed cases does reach it.
            var documentType = documentTypeToken.ToObject<Def.ADM_REPORTDOCUMENTTYPE_ENUM>();
            switch (documentType)
            {
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_CSV:
                    return jsonObject.ToObject(typeof(CsvReportDocumentOptions), serializer);
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_PDF:
                    return jsonObject.ToObject(typeof(PdfReportDocumentOptions), serializer);
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_HTML:
                    return jsonObject.ToObject(typeof(HtmlReportDocumentOptions), serializer);
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_RTF:
                    return jsonObject.ToObject(typeof(RtfReportDocumentOptions), serializer);
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_XLSX:
                    return jsonObject.ToObject(typeof(XlsxReportDocumentOptions), serializer);
                default:
                    {
                        var lineInfo = (IJsonLineInfo)jsonObject;
                        // The message shows the raw token text, the property name and the position
                        // of the enclosing object.
                        var message = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorInvalidPropertyValueTemplate,
                            documentTypeToken.Value<string>(),
                            PropertyName,
                            lineInfo.LineNumber,
                            lineInfo.LinePosition);
                        throw new WebApiException(message, HttpStatusCode.BadRequest);
                    }
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Never called while CanWrite is false.
            throw new NotSupportedException();
        }
    }
}
