/*
 * A report output document of a fixed type with editable columns that converts to and from a DTO.
 * It generates itself from list items, either with just a title or from a report, its arguments
 * and a custom title, and returns an operation result asynchronously.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using ColumnsDto = Daldalio.Adaxes.Models.Common.ColumnsDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	public interface IReportDocument
	{
		DocumentType Type { get; }
		ColumnsDto Columns { get; set; }

		DocumentDto ToDto();
		void FromDto(DocumentDto dto);

		Task<OperationResult> GenerateDocumentAsync(IListItems listItems, string title);
		Task<OperationResult> GenerateDocumentAsync(IListItems listItems, IReport report, ReportArgumentsDto reportArgs, string customTitle);
	}
}
