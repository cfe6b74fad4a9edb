/*
 * Describes an Excel export format: the name "Excel", a localized title, the
 * application/vnd.ms-excel content type and the xls extension. The base class exposes these
 * through IExportProvider.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Export
{
    public class ExcelExportProvider : ExportProvider
    {
        private const string name = "Excel";
        private const string contentType = "application/vnd.ms-excel";
        private const string extension = "xls";

        /// <summary>
        /// With null lists this provider has no supported-object-type or required-property entries,
        /// because the base stores empty lists instead.
        /// </summary>
        public ExcelExportProvider() : base(null, null)
        {
        }

        /// <summary>
        /// ExportProviderManager.FindProvider matches this name ordinally, so a lookup must give
        /// "Excel" in exactly this case.
        /// </summary>
        protected override string Name
        {
            get { return name; }
        }

        protected override string Title
        {
            get { return Strings.ExcelProviderTitle; }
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
        protected override void Export(ExportDataRecordCollection source, Stream outStream, IHttpContext httpContext)
        {
        }
    }
}
