/*
 * Holds the inputs for exporting a list view. Document options and columns are required, while the
 * title and item ids are stored without checks and may be null.
 */
using System;
using Daldalio.Adaxes.Web.Common.Reports.Documents;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Export
{
	public class ListViewExportParams
	{
		private readonly ReportDocumentOptions documentOptions;
		private readonly ListViewColumns columns;
		private readonly string title;
		private readonly int[] itemIds;
		public ListViewExportParams(
			ReportDocumentOptions documentOptions,
			ListViewColumns columns,
			string title,
			int[] itemIds)
		{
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
			// The caller's array is stored by reference, so later changes to it show through
			// ItemIds.
			this.itemIds = itemIds;
		}

		public ReportDocumentOptions DocumentOptions
		{
			get { return documentOptions; }
		}

		public ListViewColumns Columns
		{
			get { return columns; }
		}

		public string Title
		{
			get { return title; }
		}

		public int[] ItemIds
		{
			get { return itemIds; }
		}
	}
}
