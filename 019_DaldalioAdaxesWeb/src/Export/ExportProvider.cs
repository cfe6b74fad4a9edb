/*
 * Base for export formats. Derived classes supply the name, title, content type, file extension
 * and export routine as protected members. This class republishes them through explicit
 * IExportProvider implementations, so callers reach them only through the interface. It also keeps
 * two string lists, supported object types and required properties, which are fixed at
 * construction.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Export
{
    public abstract class ExportProvider : IExportProvider
    {
        private readonly List<string> supportedObjectTypes;
        private readonly List<string> requiredProperties;

        protected abstract string Name { get; }

        protected abstract string Title { get; }

        protected abstract string ContentType { get; }

        protected abstract string Extension { get; }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = Constants.NullablesGone)]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = Constants.NullablesGone)]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "2", Justification = Constants.NullablesGone)]
        protected abstract void Export(ExportDataRecordCollection source, Stream outStream, IHttpContext httpContext);

        /// <summary>
        /// The arrays are copied into new lists, so later changes to the caller's arrays do not
        /// affect the provider, and null is treated as an empty list.
        /// </summary>
        protected ExportProvider(string[] supportedObjectTypes, string[] requiredProperties)
        {
            this.supportedObjectTypes = new List<string>();

            if (supportedObjectTypes != null)
            {
                this.supportedObjectTypes.AddRange(supportedObjectTypes);
            }

            this.requiredProperties = new List<string>();

            if (requiredProperties != null)
            {
                this.requiredProperties.AddRange(requiredProperties);
            }
        }

        string IExportProvider.Name
        {
            get { return Name; }
        }

        string IExportProvider.Title
        {
            get { return Title; }
        }

        string IExportProvider.ContentType
        {
            get { return ContentType; }
        }

        string IExportProvider.Extension
        {
            get { return Extension; }
        }

        public IList<string> SupportedObjectTypes
        {
            // Returns a read-only wrapper over the internal list, so callers can read the entries,
            // but Add or Remove throws NotSupportedException.
            get { return supportedObjectTypes.AsReadOnly(); }
        }

        public IList<string> RequiredProperties
        {
            get { return requiredProperties.AsReadOnly(); }
        }

        void IExportProvider.Export(ExportDataRecordCollection source, Stream outStream, IHttpContext httpContext)
        {
            // The interface call forwards directly to the derived class's protected Export.
            Export(source, outStream, httpContext);
        }
    }
}
