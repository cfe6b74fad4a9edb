/*
 * Describes one export request: document options, the columns to include, an optional title and an
 * optional array of item ids.
 */
using System;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;

namespace Daldalio.Adaxes.Web.Core.ListView.Export
{
	public class ListViewExportParams
	{
		#region Fields (4) 

		private readonly ReportDocumentOptions documentOptions;
		private readonly ListViewColumnsDto columns;
		private readonly string title;
		private readonly int[] itemIds;

		#endregion Fields 

		#region Constructors (1) 

		public ListViewExportParams(ReportDocumentOptions documentOptions, ListViewColumnsDto columns, string title, 
			int[] itemIds)
		{
			// Options and columns must be non-null, and both checks run before any field is
			// assigned; title and ids are stored as given.
			if (documentOptions == null)
			{
				throw new ArgumentNullException("documentOptions");
			}

			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			this.documentOptions = documentOptions;
			this.columns = columns;
			this.title = title;
			// The array reference is kept, not copied, so later changes by the caller show through
			// ItemIds.
			this.itemIds = itemIds;
		}

		#endregion Constructors 

		#region Properties (4) 

		public ReportDocumentOptions DocumentOptions
		{
			get
			{
				return this.documentOptions;
			}
		}

		public ListViewColumnsDto Columns
		{
			get
			{
				return this.columns;
			}
		}

		public string Title
		{
			get
			{
				return this.title;
			}
		}

		public int[] ItemIds
		{
			get
			{
				return this.itemIds;
			}
		}

		#endregion Properties 
	}
}
