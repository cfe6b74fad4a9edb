/*
 * Export format provider with a name, title, content type, file extension, supported object types
 * and required properties. Its Export method takes a record collection, an output stream and the
 * HTTP context.
 */
using System.Collections.Generic;
using System.IO;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Export
{
	public interface IExportProvider
	{
		string Name { get; }
		string Title { get; }
		string ContentType { get;  }
		string Extension { get; }
		IList<string> SupportedObjectTypes { get; }
		IList<string> RequiredProperties { get; }

		void Export(ExportDataRecordCollection source, Stream outStream,
			IHttpContext httpContext);
	}
}
