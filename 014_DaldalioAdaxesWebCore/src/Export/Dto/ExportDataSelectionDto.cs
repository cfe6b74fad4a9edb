using System;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports the items selected in a list view data source.
	/// </summary>
	public class ExportDataSelectionDto : ExportDataDto
	{
		public Guid DataSourceId { get; set; }
	}
}
