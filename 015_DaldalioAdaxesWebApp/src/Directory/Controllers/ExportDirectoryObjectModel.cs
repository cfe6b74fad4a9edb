/*
 * Request model for exporting directory objects. It holds report document options, a title and the
 * names of the fields to export. All three must be non-null: the constructor throws
 * ArgumentNullException naming the first null argument it finds.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class ExportDirectoryObjectModel
	{
		private ReportDocumentOptions documentOptions;
		private string title;
		private string[] fields;

		public ExportDirectoryObjectModel(
			ReportDocumentOptions documentOptions, string title, string[] fields)
		{
			if( documentOptions == null )
			{
				throw new ArgumentNullException( "documentOptions" );
			}
			if( title == null )
			{
				throw new ArgumentNullException( "title" );
			}
			if( fields == null )
			{
				throw new ArgumentNullException( "fields" );
			}

			this.documentOptions = documentOptions;
			this.title = title;
			// The array is stored by reference, so later changes to the caller's array show
			// through Fields.
			this.fields = fields;
		}

		public ReportDocumentOptions DocumentOptions { get { return documentOptions; } }
		public string Title { get { return title; } }
		public string[] Fields { get { return fields; } }
	}
}
