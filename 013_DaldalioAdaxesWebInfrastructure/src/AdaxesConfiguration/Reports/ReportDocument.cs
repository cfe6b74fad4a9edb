/*
 * Wraps a raw report document object, exposing its format type and column settings, copying
 * format-specific settings to and from DTOs, and generating document content. ToDto picks a DTO
 * class from the raw type, then fills page-layout and extended fields by testing which raw
 * interfaces the object implements; FromDto writes the same settings back. Column settings pass
 * through reportConvert on reads and through the raw columns object's identifier lookup on writes.
 * Both public GenerateDocumentAsync overloads validate their arguments and delegate to
 * GenerateDocumentCoreAsync, which calls the raw CreateDocument synchronously and returns either
 * the document data with its execution log or a normalized exception inside an OperationResult.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;

using DocumentType = Daldalio.Adaxes.Web.Core.Export.DocumentType;
using ColumnsDto = Daldalio.Adaxes.Models.Common.ColumnsDto;
using SortByDto = Daldalio.Adaxes.Models.Common.SortByDto;
using SortDirection = Daldalio.Adaxes.Models.Common.SortDirection;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Represents a service that allows to manipulate with an Adaxes report document.
	/// </summary>
	[ServiceRegistration(typeof(IReportDocument))]
	public class ReportDocument : BaseAdsiAdapter<Interop.Adsi.Reports.Document.IAdmReportDocument>, IReportDocument
	{
		/// <summary>
		/// Maps raw column objects to column names and report arguments to their raw form; used by
		/// GetColumnsDto and GenerateDocumentCoreAsync.
		/// </summary>
		private readonly IReportConvert reportConvert;


		public ReportDocument(Interop.Adsi.Reports.Document.IAdmReportDocument adaptee,
			AdsiAdapterContext context, IReportConvert reportConvert) : base(adaptee, context)
		{
			this.reportConvert = reportConvert;
		}


		/// <summary>
		/// Gets document's type.
		/// </summary>
		public DocumentType Type => (DocumentType)Adaptee.Type;

		/// <summary>
		/// Gets or sets columns' information.
		/// </summary>
		/// <remarks>
		/// Returns null when the document doesn't use custom column settings.
		/// Setting null turns custom column settings off.
		/// </remarks>
		public ColumnsDto Columns
		{
			get
			{
				// When the flag is off, null is returned without reading the raw columns, even if
				// the raw object still holds a column list.
				if (!Adaptee.UseCustomColumnSettings)
				{
					return null;
				}

				var admColumns = Adaptee.Columns;
				// A null raw columns object also yields null, the same result as custom settings
				// being off.
				return admColumns != null ? GetColumnsDto(admColumns) : null;
			}
			set
			{
				if (value == null)
				{
					// Only the flag changes; the raw column list, sort and group settings stay as
					// they were.
					Adaptee.UseCustomColumnSettings = false;
					return;
				}

				// The flag is switched on first, and the columns object read next is then
				// overwritten by SetColumnsDto.
				Adaptee.UseCustomColumnSettings = true;
				var admColumns = Adaptee.Columns;
				SetColumnsDto(value, admColumns);
			}
		}


		public DocumentDto ToDto()
		{
			var rawDocument = Adaptee;

			DocumentDto result;
			// Each case uses a direct cast to the matching raw interface, so an object whose Type
			// does not match the interfaces it implements throws InvalidCastException.
			switch (rawDocument.Type)
			{
				case Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV:
					var rawCsv = (Interop.Adsi.Reports.Document.IAdmReportDocumentCSV)rawDocument;
					result = new DocumentCsvDto
					{
						LineBreak = (LineBreak)rawCsv.LineBreak,
						ColumnSeparator = rawCsv.ColumnSeparator,
						MultiValueSeparator = rawCsv.MultiValueSeparator
					};
					break;

				// Only CollapseScopeAndParameters is read here; orientation and content are filled
				// by the shared block below.
				case Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX:
					var rawXlsx = (Interop.Adsi.Reports.Document.IAdmReportDocumentXLSX)rawDocument;
					result = new DocumentXlsxDto
					{
						CollapseScopeAndParameters = rawXlsx.CollapseScopeAndParameters,
					};
					break;

				case Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF:
					result = new DocumentPdfDto();
					break;

				case Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML:
					result = new DocumentHtmlDto();
					break;

				case Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF:
					result = new DocumentRtfDto();
					break;

				// An unrecognized type gets the base DTO, which ends up carrying only
				// UseRawValues.
				default:
					result = new DocumentDto();
					break;
			}

			// The two raw interfaces are tested independently, so a document implementing only
			// page layout gets Orientation filled and keeps default content fields.
			if (result is DocumentExtendedDto resultExtended)
			{
				if (rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentPageLayout rawDocPageLayout)
				{
					resultExtended.Orientation = (DocumentOrientation)rawDocPageLayout.Orientation;
				}

				if (rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentExtended rawDocumentExtended)
				{
					resultExtended.Content = (DocumentContent)rawDocumentExtended.Content;
					resultExtended.EnableObjectLinks = rawDocumentExtended.EnableObjectLinks;
					resultExtended.MultipleTables = rawDocumentExtended.MultipleTables;
				}
			}

			// Applied for every type, including the default case.
			result.UseRawValues = rawDocument.UseRawValues;

			return result;
		}


		public void FromDto(DocumentDto dto)
		{
			ExceptionHelper.ThrowIfNull(dto, nameof(dto));

			var rawDocument = Adaptee;
			// Written before any type check, so it takes effect even when none of the branches
			// below match.
			rawDocument.UseRawValues = dto.UseRawValues;

			// Both the DTO and the raw object must be CSV; a CSV DTO for a non-CSV raw document
			// falls through. On a match the method returns, so no other fields are written.
			if (dto is DocumentCsvDto documentCsvDto
				&& rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentCSV rawDocumentCsv)
			{
				rawDocumentCsv.ColumnSeparator = documentCsvDto.ColumnSeparator;
				rawDocumentCsv.LineBreak = (Interop.Adsi.Reports.Document.ADM_LINEBREAK_ENUM)documentCsvDto.LineBreak;
				rawDocumentCsv.MultiValueSeparator = documentCsvDto.MultiValueSeparator;
				return;
			}

			if (dto is DocumentExtendedDto dtoExtended)
			{
				// Orientation and the XLSX field are nested inside this check, so a raw document
				// without the extended interface receives none of them, unlike ToDto, which reads
				// page layout on its own.
				if (rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentExtended rawDocExtended)
				{
					rawDocExtended.Content = (Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTCONTENT_ENUM)dtoExtended.Content;
					rawDocExtended.EnableObjectLinks = dtoExtended.EnableObjectLinks;
					rawDocExtended.MultipleTables = dtoExtended.MultipleTables;

					if (rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentPageLayout rawDocHasPageLayout)
					{
						rawDocHasPageLayout.Orientation = (Interop.Adsi.Reports.Document.ADM_DOCUMENTORIENTATION_ENUM)dtoExtended.Orientation;
					}

					// If the DTO and raw types differ, the XLSX field is skipped without an error.
					if (dto is DocumentXlsxDto dtoXlsx
						&& rawDocument is Interop.Adsi.Reports.Document.IAdmReportDocumentXLSX rawDocXlsx)
					{
						rawDocXlsx.CollapseScopeAndParameters = dtoXlsx.CollapseScopeAndParameters;
					}
				}
			}
		}


		/// <summary>
		/// Generates a report document from the given list items.
		/// </summary>
		/// <param name="listItems">Data displayed in the document.</param>
		/// <param name="title">Title used for the report header.</param>
		/// <returns>The operation result; its extra data holds the document content.</returns>
		public Task<OperationResult> GenerateDocumentAsync(IListItems listItems, string title)
		{
			ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
			// The title is required here, while the report overload passes customTitle through
			// unchecked.
			ExceptionHelper.ThrowIfNullOrEmpty(title, nameof(title));

			// Null report and arguments make the core call CreateDocument with no report.
			return GenerateDocumentCoreAsync(listItems, null, null, title);
		}


		/// <summary>
		/// Generates a report document based on the data of the <see cref="IListItems"/> object passed in the
		/// first argument.
		/// </summary>
		/// <returns>The operation result; its extra data holds the document content.</returns>
		public Task<OperationResult> GenerateDocumentAsync(IListItems listItems, IReport report, ReportArgumentsDto reportArgs, string customTitle)
		{
			ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
			ExceptionHelper.ThrowIfNull(report, nameof(report));
			ExceptionHelper.ThrowIfNull(reportArgs, nameof(reportArgs));

			return GenerateDocumentCoreAsync(listItems, report, reportArgs, customTitle);
		}


		#region Private members

		/// <summary>
		/// Returns visible column names, a sort only when sorting is enabled and the key resolves
		/// to a name, and a group under the same rule. Example: EnableSorting is true,
		/// SortDescending is true and SortBy resolves to "name", giving SortByDto("name", Desc). If
		/// the key resolves to null, the sort stays null.
		/// </summary>
		private ColumnsDto GetColumnsDto(Interop.Adsi.Reports.IAdmReportColumns admColumns)
		{
			var columns = reportConvert.ToColumnNames(admColumns.Columns);

			SortByDto sortBy = null;
			if (admColumns.EnableSorting)
			{
				var rawSortKey = admColumns.SortBy;
				var sortBy_ = reportConvert.ToColumnName(rawSortKey);
				if (sortBy_ != null)
				{
					var sortDir = admColumns.SortDescending
						? SortDirection.Desc : SortDirection.Asc;
					sortBy = new SortByDto(sortBy_, sortDir);
				}
			}

			string groupBy = null;
			if (admColumns.EnableGrouping)
			{
				var rawGroupKey = admColumns.GroupBy;
				var groupBy_ = reportConvert.ToColumnName(rawGroupKey);
				if (groupBy_ != null)
				{
					groupBy = groupBy_;
				}
			}

			return new ColumnsDto(columns, sortBy, groupBy);
		}


		/// <summary>
		/// Only turns sorting or grouping on; a null SortBy or GroupBy leaves the existing enable
		/// flag and key unchanged.
		/// </summary>
		private static void SetColumnsDto(ColumnsDto dto, Interop.Adsi.Reports.IAdmReportColumns admColumns)
		{
			// Keeps the order of VisibleColumns. Each identifier is resolved to a raw column and
			// boxed, because the raw Columns property takes an object array.
			admColumns.Columns = dto.VisibleColumns
				.Select(columnId => (object)admColumns.GetColumnByIdentifier(columnId))
				.ToArray();

			if (dto.SortBy != null)
			{
				admColumns.EnableSorting = true;
				admColumns.SortDescending = dto.SortBy.Direction == SortDirection.Desc;
				admColumns.SortBy = admColumns.GetColumnByIdentifier(dto.SortBy.Column);
			}

			if (dto.GroupBy != null)
			{
				admColumns.EnableGrouping = true;
				admColumns.GroupBy = admColumns.GetColumnByIdentifier(dto.GroupBy);
			}
		}


		/// <summary>
		/// report and reportArgs are either both null (the title overload) or both non-null (the
		/// report overload).
		/// </summary>
		private Task<OperationResult> GenerateDocumentCoreAsync(IListItems listItems,
			IReport report, ReportArgumentsDto reportArgs, string customTitle)
		{
			Interop.Adsi.Reports.IAdmReport rawReport = null;
			Interop.Adsi.Reports.IAdmReportArguments rawArgs = null;
			if (report != null)
			{
				// The report must be an adapter that exposes its raw object; otherwise the cast
				// throws outside the try below, so that exception is not normalized.
				rawReport = (Interop.Adsi.Reports.IAdmReport)((IRawAdapteeProvider<Interop.Adsi.IAdmTop>)report).Adaptee;
				// The arguments are converted against the report's configuration.
				rawArgs = reportConvert.ToRawArguments(reportArgs, report.GetConfiguration());
			}

			// listItems must expose an AdmListItemsSyncHolder; only its Items are passed to the
			// raw call.
			var rawItems = ((IRawAdapteeProvider<AdmListItemsSyncHolder>)listItems).Adaptee;
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportDocument.CreateDocument");
			OperationResult result;
			// A failure in CreateDocument does not propagate; it becomes a failed OperationResult
			// carrying the normalized exception.
			try
			{
				var documentData = Adaptee.CreateDocument(rawReport, rawArgs, rawItems.Items, customTitle);
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportDocument.CreateDocument");
				// The log is read after the call, so it reflects this generation; the document
				// data travels in ExtraData.
				result = new OperationResult(OperationResultType.Success, null, GetLog(), null)
				{
					ExtraData = documentData
				};
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportDocument.CreateDocument", ex);
				result = new OperationResult(Context.AdsiConvert.NormalizeException(ex));
			}

			// All work has finished by this point; the task is already completed.
			return Task.FromResult(result);
		}


		private System.Collections.Generic.IList<OperationResultMessageDto> GetLog()
		{
			var log = Adaptee.Log;
			// A missing log gives a null message list rather than an empty one.
			return log == null ? null : Context.AdsiConvert.CreateMessagesFromExecutionLog(log);
		}


		#endregion Private members
	}
}
