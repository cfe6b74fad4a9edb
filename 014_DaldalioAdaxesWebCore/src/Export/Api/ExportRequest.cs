using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Export.Api
{
	/// <summary>
	/// Exports the data that Data names into a document with the given settings, columns and title.
	/// </summary>
	public class ExportRequest : IRequest<OperationResult>
	{
		[Required]
		public ExportDataDto Data { get; set; }

		public ColumnsDto Columns { get; set; }

		[Required]
		public DocumentDto Document { get; set; }

		public string Title { get; set; }
	}
}
