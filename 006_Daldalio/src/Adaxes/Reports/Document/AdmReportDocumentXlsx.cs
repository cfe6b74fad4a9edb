/*
 * Builds a one-worksheet Excel workbook for a report with EPPlus and returns it as bytes.
 * CreateDocumentCore opens the package, sets the workbook properties and the default font, and
 * then calls GenerateXlsxDocument. That method writes the sections from top to bottom: header
 * image and date, title, description, scope and parameters, chart, total count, report items and
 * footer. The report items go through the base AddReportItems, and the Add* overrides here receive
 * the worksheet as an untyped section object. Every writer reads and advances currentRowIndex, the
 * next free 1-based row, so sections stack without overlapping. Header-style rows merge across
 * headerMergeCells columns. User pictures are queued while a table is filled and are added
 * afterwards, each with a name kept unique through pictureNames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using MigraDocCore.DocumentObjectModel;                        // typesetting
using EPplus = OfficeOpenXml;                              // document file
using MigraDocCore.Rendering;                                  // sample rendering
using MigraDocCore.DocumentObjectModel.Tables;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Utils;
using ParameterStrings = Daldalio.Adaxes.Adsi.Resources.ParameterStrings;
using ReportStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;
using ResultStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Properties;
using Daldalio.Adaxes.Adsi.Reports;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using OfficeOpenXml.Style.XmlAccess;
using OfficeOpenXml.Table;
using SolidBrush = System.Drawing.SolidBrush;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;

namespace Daldalio.Adaxes.Reports.Document {
	/// <summary>
	/// Represents a report document that can be generated in XLSX format.
	/// </summary>
	[ComVisible(true)]
	public class AdmReportDocumentXlsx : AdmReportDocumentExtended, IAdmReportDocumentXLSX {

		/// <summary>
		/// Target total table width in pixels. In single-table mode, when the default 110 px
		/// columns add up to less than this, the columns are widened to share it. In
		/// multiple-tables mode it is split one quarter to the label column and the rest to the
		/// value column, as 142 and 428 px.
		/// </summary>
		public const int MinTableWidthPx = 570;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmReportDocumentXlsx"/> class.
		/// </summary>
		/// <param name="report">Report object who will create this document.
		/// Must not be <see langword="null"/>.</param>
		public AdmReportDocumentXlsx(IAdmReport report)
			: base(ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX, report) {
		}

		/// <summary>
		/// Gets or sets whether the scope and parameters rows are collapsed.
		/// </summary>
		public bool CollapseScopeAndParameters {
			get {
				return collapseScopeAndParameters;
			}
			set {
				collapseScopeAndParameters = value;
			}
		}

		#region Base class overrides

		#region Public methods

		/// <summary>
		/// Writes additional properties and parameters of this object to the XML.
		/// </summary>
		/// <param name="writer">The writer to which the object XML will be written.</param>
		protected override void SerializeToXml(XmlWriter writer) {
			base.SerializeToXml(writer);

			if (writer == null)
				throw new ArgumentNullException("writer");

			// Writes a child element named xlsx, holding the version and the collapse flag;
			// DeserializeFromXml looks for this same element name.
			writer.WriteStartElement(xmlElementXlsx);
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);
			XmlSerializationHelper.WriteBoolAttribute(
				writer, xmlAttributeCollapseScopeAndParameters, null, collapseScopeAndParameters);
			writer.WriteEndElement();
		}


		/// <summary>
		/// Gets additional properties and parameters of this object from the XML.
		/// </summary>
		/// <param name="reader">The reader from which the object XML will be read.</param>
		protected override void DeserializeFromXml(XmlReader reader) {
			base.DeserializeFromXml(reader);

			if (reader == null)
				throw new ArgumentNullException("reader");

			// The reader is expected to sit on the xlsx element. If it does, a missing collapse
			// attribute defaults to true. If it sits on any other element, the flag becomes false,
			// so an absent element means expanded and an element without the attribute means
			// collapsed.
			if (string.Compare(reader.Name, xmlElementXlsx, StringComparison.OrdinalIgnoreCase) == 0) {
				collapseScopeAndParameters = XmlSerializationHelper.ReadBoolAttribute(
					reader, xmlAttributeCollapseScopeAndParameters, null, true);
			} else {
				collapseScopeAndParameters = false;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Restores the per-document state: no workbook, header rows spanning one column until
		/// GenerateXlsxDocument estimates the width, and an empty picture-name set so name suffixes
		/// restart.
		/// </summary>
		internal override void ResetDocument() {
			workbook = null;
			// The first row stays empty to avoid tables and charts to overlap with report parameters
			currentRowIndex = 1;
			headerMergeCells = 1;
			pictureNames.Clear();
		}


		protected override byte[] CreateDocumentCore(GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog) {
			if (context == null)
				throw new ArgumentNullException("context");

			string title = context.DocumentTitle;
			// GetAsByteArray has to run inside this using block, before the package is disposed.
			// The workbook field is set here so that AddItemsSingleTable can create named styles.
			using (var package = new ExcelPackage()) {
				this.workbook = package.Workbook;
				workbook.Worksheets.Add(title);
				var ws = package.Workbook.Worksheets[0];

				workbook.Properties.Title = title;
				workbook.Properties.Author = AdaxesEnvironment.ProductName;;
				workbook.Properties.Subject = context.DocumentDescription;
				workbook.Properties.Company = AdaxesEnvironment.CompanyNameFull;

				string fontName = GeneralSettings.FontName;
				if (!string.IsNullOrEmpty(fontName)) {
					// Setting the font on the whole cell collection makes it the sheet default; an
					// empty setting keeps the library's default font.
					ws.Cells.Style.Font.Name = fontName;
				}

				// Generate XLSX body
				GenerateXlsxDocument(ws, context, out chartLog);

				return package.GetAsByteArray();
			}
		}


		/// <summary>
		/// Writes one merged row across the header width with centred grey text, 64 px tall (48
		/// pt), and a medium top border, and advances currentRowIndex by one.
		/// </summary>
		internal override void AddNoItemsText(object sectionObj) {
			if (sectionObj == null)
				throw new ArgumentNullException("sectionObj");

			var ws = sectionObj as ExcelWorksheet;
			if (ws == null)
				throw new InvalidCastException();

			// See the usage of currentRowIndex in GenerateXlsxDocument
			int row = currentRowIndex++;
			ExcelRange cell = ws.Cells[row, 1, row, headerMergeCells];
			cell.Merge = true;
			ws.Cells[row, 1].Value = ReportStrings.ReportDocumentNoItems;
			ws.Row(row).Height = PxToPt(2*32);
			cell.Style.Font.Size = 10;
			cell.Style.Font.Color.SetColor(LightGreyColor);
			cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
			cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

			// top border line
			cell.Style.Border.Top.Style = ExcelBorderStyle.Medium;
			cell.Style.Border.Top.Color.SetColor(VeryDarkGreyColor);
		}


		/// <summary>
		/// Writes a header row at currentRowIndex, then one row per non-null item, with an optional
		/// leading group column. It wraps the range in an Excel table named ReportItems, hides
		/// repeated group names with conditional formatting and sets column widths. Pictures for
		/// the name column are added only after all cells are written.
		/// </summary>
		internal override void AddItemsSingleTable(object sectionObj,
				IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos,
				string sortByColumnId, bool sortDescending, string groupByColumnId) {
			if (sectionObj == null)
				throw new ArgumentNullException("sectionObj");

			var ws = sectionObj as ExcelWorksheet;
			if (ws == null)
				throw new InvalidCastException();

			int columnsCount = tableColumnInfos.Length;
			int nameColumnIndex = GetNameColumnIndex(tableColumnInfos);
			// A negative index from GetNameColumnIndex means there is no name column, so no
			// pictures are inserted and no column is widened.
			bool hasNameColumn = nameColumnIndex >= 0;

			int tableStartRow = currentRowIndex;
			int tableBottomRow = tableStartRow;
			// Will not consider the case when ListItems has already grouped names
			bool hasGroups = !string.IsNullOrEmpty(groupByColumnId);
			// A group column is prepended, so every data column shifts one place to the right in
			// the sheet while still indexing tableColumnInfos from zero.
			int columnsInTableCount = columnsCount;
			if (hasGroups)
				columnsInTableCount++;

			// Table headers
			var columnTitles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < columnsInTableCount; i++) {
				string columnTitle;
				if (hasGroups && (i == 0)) {
					columnTitle = ReportStrings.XslxGroupColumnTitle;
				} else {
					int colIndex = i;
					if (hasGroups)
						colIndex--;
					columnTitle = GetColumnTitle(tableColumnInfos[colIndex], true);
				}

				// Excel table headers must be unique, and the comparison ignores case. A repeated
				// title gets the first free numeric suffix from 2 upward: Name, name, Name becomes
				// Name, name2, Name3. If suffixes 2 to 999 are all taken, the title is kept as it
				// is.
				if (columnTitles.Contains(columnTitle)) {
					// Duplicate column tile
					for (int j = 2; j < 1000; j++) {
						string columnTitle2 = columnTitle + j.ToString();
						if (!columnTitles.Contains(columnTitle2)) {
							columnTitle = columnTitle2;
							break;
						}
					}
				}
				columnTitles.Add(columnTitle);

				// Worksheet cells are 1-based, hence i + 1.
				ExcelRange cell = ws.Cells[tableStartRow, i + 1];
				cell.Style.Font.Size = 10;
				cell.Style.Font.Bold = true;
				cell.Style.Font.Color.SetColor(DarkGreyColor);
				cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
				cell.Value = columnTitle;
			}
			currentRowIndex++;

			// Data cells
			string currentGroupName = string.Empty;
			var insertImageInfoList = new List<InsertImageParams>(itemValues.Length);
			foreach (IAdmSearchResult sr in itemValues) {
				if (sr == null) {
					continue;
				}
				if (!string.IsNullOrEmpty(groupByColumnId) && IsGroupNameSearchResult(sr)) {
					// Group name
					currentGroupName = GetGroupNameFromSearchResult(sr);
				} else {
					// Item values
					int row = currentRowIndex++;
					// Item rows are 32 px tall (24 pt). InsertUserImage sizes pictures from the
					// same value.
					ws.Row(row).Height = PxToPt(tableItemRowHeightPx);

					// Insert group name if necessary
					if (hasGroups && (!string.IsNullOrEmpty(currentGroupName))) {
						ExcelRange groupCell = ws.Cells[row, 1];
						groupCell.Value = currentGroupName;
						groupCell.Style.Font.Size = 10;
						groupCell.Style.Font.Bold = true;
					}

					// Only items that have a name column and that ObjectNeedsImage accepts get a
					// picture; the request is queued in the column loop.
					bool hasImage = hasNameColumn && ObjectNeedsImage(sr);
					for (int i = 0; i < columnsCount; i++) {
						int col = i;
						if (hasGroups)
							col++;

						ExcelRange cell = ws.Cells[row, col + 1];
						cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
						cell.Style.Font.Size = 10;
                        ApplyItemStyle(cell, sr);

						// Get value, can't use object[] on COM
						ColumnInfo columnInfo = tableColumnInfos[i];
						// Both flags follow UseRawValues, so raw mode affects entry processing and
						// web formatting alike.
						bool forEntriesProcessing = UseRawValues;
						bool forWebSite = UseRawValues;
						object[] columnValues = ExtractColumnValues(sr, columnInfo, forEntriesProcessing, forWebSite);
						if (columnValues != null) {
							AddTableValuesText(cell, columnInfo, columnValues, sr, false);
						}
						if (hasImage && (nameColumnIndex == i)) {
							// The column stored here is zero-based, the form EPPlus SetPosition
							// expects. The cell text, already written above, becomes the picture
							// name.
							insertImageInfoList.Add(new InsertImageParams(row, col, sr, cell.Text));
						}
					}
				}
			}
			// inserts images in separate transaction, to prevent corruption in an existing range
			if (insertImageInfoList.Count > 0) {
			// One placeholder bitmap serves every queued item that lacks a usable photo, and it is
			// disposed after the loop.
			using (Image unkUser = new Bitmap(Properties.Resources.UnknownUserPhoto)) {
				foreach (InsertImageParams item in insertImageInfoList) {
					InsertUserImage(ws, item.Row, item.Column, item.SearchResult, tableItemRowHeightPx, item.CellText, unkUser);
				}
			}
			}

			// Create a real Excel table
			int tableEndRow = tableBottomRow = currentRowIndex - 1;
			ExcelRange reportItemsRange = ws.Cells[tableStartRow, 1, tableEndRow, columnsInTableCount];
			// The first row of the range becomes the table's header row, which is why the titles
			// above are made unique.
			ExcelTable reportItemsTable = ws.Tables.Add(reportItemsRange, "ReportItems");
			reportItemsTable.ShowTotal = false;
			// The named styles are created only when CreateDocumentCore has set the workbook. The
			// header style is applied through the table's HeaderRowCellStyle, and the header row
			// is set to 50 px (37.5 pt).
			if (workbook != null) {
				ExcelNamedStyleXml ts = workbook.Styles.CreateNamedStyle("Report Table");
				reportItemsTable.StyleName = ts.Name;
				ExcelNamedStyleXml hs = workbook.Styles.CreateNamedStyle("Report Header");
				hs.Style.Font.Color.SetColor(DarkGreyColor);
				hs.Style.Font.Size = 10;
				hs.Style.Font.Bold = true;
				hs.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				hs.Style.Border.Top.Style = ExcelBorderStyle.Thin;
				hs.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
				hs.Style.Border.Top.Color.SetColor(DarkGreyColor);
				hs.Style.Border.Bottom.Color.SetColor(DarkGreyColor);
				string fontName = GeneralSettings.FontName;
				if (!string.IsNullOrEmpty(fontName)) {
					hs.Style.Font.Name = fontName;
				}
				reportItemsTable.HeaderRowCellStyle = hs.Name;
				ws.Row(tableStartRow).Height = PxToPt(50);
			}

			// Group names background
			if (hasGroups) {
				// The formula is relative and applied to the group column below the header. Excel
				// shifts it per cell so that each cell is compared with the one above it. Example:
				// with the header on row 5, the range A6:An gets A5=A6, which for A7 reads A6=A7.
				// A repeat of the same group name is therefore painted white, so only the first
				// row of each group shows its name.
				ExcelRange groupItemsRange = ws.Cells[tableStartRow + 1, 1, tableEndRow, 1];
				var groupConditional = ws.ConditionalFormatting.AddExpression(groupItemsRange);
				groupConditional.Style.Font.Color.Color = Color.White;
				ExcelRange firstCell = ws.Cells[tableStartRow, 1]; // Header is always present
				ExcelRange secondCell = ws.Cells[tableStartRow + 1, 1];
				string formula = string.Format(CultureInfo.InvariantCulture, "{0}={1}",
					firstCell.Address, secondCell.Address);
				groupConditional.Formula = formula;
			}

			// Set columns width
			int colWidthPx = 110;
			int nameColIncPx = hasNameColumn ? 42 : 0; // bigger size for column with images
			// if selected columns are huge don't make the width too big, fit in an A4 page
			if (colWidthPx*columnsInTableCount < MinTableWidthPx)
				colWidthPx = (MinTableWidthPx - nameColIncPx)/columnsInTableCount;
			for (int i = 0; i < columnsInTableCount; i++){
				int widthPx = colWidthPx;
				if (nameColIncPx > 0) {
					// With grouping, the name column sits one place right of its index in
					// tableColumnInfos.
					bool nameColumn = hasGroups ? // group column is the previous one
						i == nameColumnIndex+1 : i == nameColumnIndex;
					if (nameColumn)
						widthPx += nameColIncPx;
				}
				SetColumnWidthPx(ws, i + 1, widthPx);
			}
		}


		/// <summary>
		/// Lays items out vertically in two columns: a bold label in column A and the value in
		/// column B, one row per column. A multi-valued attribute adds extra rows in column B, and
		/// a medium grey separator row closes each item. Group names become merged bold 12 pt rows,
		/// 80 px tall.
		/// </summary>
		internal override void AddItemsMultipleTables(object sectionObj,
			IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos, string groupByColumnId) {

			if (sectionObj == null)
				throw new ArgumentNullException("sectionObj");
			if (sectionObj == null)
				throw new ArgumentNullException("sectionObj");
			var ws = sectionObj as ExcelWorksheet;
			if (ws == null)
				throw new InvalidCastException();

			int columnsCount = tableColumnInfos.Length;
			// The name column here is the first column whose attribute name IsNameColumn accepts,
			// rather than the index from GetNameColumnIndex.
			int nameColumnIndex = -1;
			for (int i = 0; i < tableColumnInfos.Length; i++) {
				string attributeName = tableColumnInfos[i].ColumnAsString;
				if (!string.IsNullOrEmpty(attributeName) && IsNameColumn(attributeName)) {
					nameColumnIndex = i;
					break;
				}
			}

			// When the total-count row is not part of the content, a blank merged two-cell row is
			// consumed before the first item.
			if (0 == (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TOTALCOUNT))
			{
				ExcelRange cell = ws.Cells[currentRowIndex, 1, currentRowIndex, 2];
				cell.Merge = true;
				currentRowIndex++;
			}

			// Column widths
			int col1WidthPx = MinTableWidthPx/4;
			int col2WidthPx = MinTableWidthPx - col1WidthPx;
			SetColumnWidthPx(ws, 1, col1WidthPx);
			SetColumnWidthPx(ws, 2, col2WidthPx);

			var insertImageInfoList = new List<InsertImageParams>(itemValues.Length);
			foreach (IAdmSearchResult sr in itemValues) {
				if (!string.IsNullOrEmpty(groupByColumnId) && IsGroupNameSearchResult(sr)) {
					// Group name
					int row = currentRowIndex;

					ws.Cells[row, 1, row, 2].Merge = true;
					ExcelRange cell = ws.Cells[row, 1];
                    cell.Value = GetGroupNameFromSearchResult(sr);
					cell.Style.Font.Size = 12;
					cell.Style.Font.Bold = true;
					cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
					ws.Row(row).Height =  PxToPt(80);
					currentRowIndex++;
				} else {
					// Item values
					int valueCellRow = currentRowIndex++;

					bool hasImage = (nameColumnIndex >= 0) && ObjectNeedsImage(sr);
					for (int i = 0; i < columnsCount; i++) {
						// Column title
						ColumnInfo columnInfo = tableColumnInfos[i];
						string columnTitle = GetColumnTitle(columnInfo, true);
						ExcelRange firstCell = ws.Cells[valueCellRow, 1];
						firstCell.Value = columnTitle;
						firstCell.Style.Font.Color.SetColor(DarkGreyColor);
						firstCell.Style.Font.Size = 10;
						firstCell.Style.Font.Bold = true;
						firstCell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;

						// Value
						ExcelRange valueCell = ws.Cells[valueCellRow, 2];
						int startRow = valueCellRow;
						bool forEntriesProcessing = UseRawValues;
						bool forWebSite = UseRawValues;
						object[] columnValues = ExtractColumnValues(sr, columnInfo, forEntriesProcessing, forWebSite);
						if (columnValues != null) {
							for (int j = 0; j < columnValues.Length; j++) {
								// Create nested row if needed
								if (j != 0) {
									valueCellRow = currentRowIndex++;
									valueCell = ws.Cells[valueCellRow, 2];
								}
								valueCell.Style.Font.Size = 10;
								valueCell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                                ApplyItemStyle(valueCell, sr);

								object value = columnValues[j];
								string valueText = GetCellValueText(columnInfo, columnValues[j]);
								HyperlinkType hyperlinkType;
								string valueUrl = EnableObjectLinks
									? GetColumnValueUrl(columnInfo, value, sr, j, out hyperlinkType)
									: string.Empty;
								if (!string.IsNullOrEmpty(valueUrl)) {
									InsertHyperlink(valueCell, valueUrl, valueText);
								} else {
									valueCell.Value = valueText;
								}
								// The name column's values are bold, after ApplyItemStyle, so bold
								// holds whatever the item style says.
								if (i == nameColumnIndex) {
									valueCell.Style.Font.Bold = true;
								}

								// Row height
								ws.Row(valueCellRow).Height = PxToPt(tableItemRowHeightPx);
							}
						} else {
							ws.Row(valueCellRow).Height = PxToPt(tableItemRowHeightPx);
						}

						if (hasImage && (nameColumnIndex == i)) {
							// The picture anchors at the block's first row in zero-based column 1
							// (column B). Its name is taken from the last value cell written for
							// the name column.
							insertImageInfoList.Add(new InsertImageParams(startRow, 1, sr, valueCell.Text));
						}

						// Merge first column if needed
						if ((valueCellRow - startRow) > 1) {
							ws.Cells[startRow, 1, valueCellRow, 1].Merge = true;
						}

						// Reserves the next row: either the start of the next column or, after the
						// last column, the separator row styled below (51 px, 38.25 pt).
						valueCellRow = currentRowIndex++;
					}
					ws.Row(valueCellRow).Height = PxToPt(3*17);

					// Bottom line
					ExcelRange bottomLine = ws.Cells[valueCellRow, 1, valueCellRow, 2];
					bottomLine.Merge = true;
					bottomLine.Style.Border.Top.Style = ExcelBorderStyle.Medium;
					bottomLine.Style.Border.Top.Color.SetColor(LightGreyColor);
				}
			}
			// inserts images in separate transaction, to prevent corruption in an existing range
			if (insertImageInfoList.Count > 0) {
			using (Image unkUser = new Bitmap(Properties.Resources.UnknownUserPhoto)) {
				foreach (InsertImageParams item in insertImageInfoList) {
					InsertUserImage(ws, item.Row, item.Column, item.SearchResult, tableItemRowHeightPx, item.CellText, unkUser);
				}
			}
			}
		}

		/// <summary>
		/// Always returns an empty string, whatever bytes are passed.
		/// </summary>
		internal override string GetImageFileName(byte[] imageBytes) {
 			return string.Empty;
		}

		#endregion

		#endregion

		#region Private methods


		/// <summary>
		/// Sets headerMergeCells before any header section is written, because every merged header
		/// row uses it. It then writes the sections in sheet order and assigns chartLog only when a
		/// chart is inserted.
		/// </summary>
		private void GenerateXlsxDocument(ExcelWorksheet ws, GenerateDocumentContext context,
				out IAdmExecutionLogEntryCollection chartLog) {
			Debug.Assert(ws != null);

			chartLog = null;

			IAdmReportColumns columns = null;
			bool tableExists = ((int)(Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TABLE)) != 0;
			// Estimate header length
			if (tableExists && (context.ListItems.GetCount(true) > 0)) {
				if (this.MultipleTables) {
					headerMergeCells = 2; // Name and Value columns
				} else {
					columns = UseCustomColumnSettings
						? Columns
						: context.ReportConfiguration.Generator.Columns;
					if (columns != null) {
						// Skip ANR column
						if ((columns.Columns != null) && (columns.Columns.Length > 1)) {
							headerMergeCells = columns.Columns.Length;
						}
					}
					// Leading column for group names
					if ((columns != null) && (columns.EnableGrouping) && (columns.GroupBy != null)) {
						headerMergeCells++;
					}
				}
			} else {	// if no table generated, the columns need to be wider
				// This branch also runs when the table is included but there are no items. The
				// header then spans eight columns and column A is set to 126 px.
				headerMergeCells = 8;
				SetColumnWidthPx(ws, 1, 126);
			}


			// Title and description
			InsertHeaderImageAndDate(ws);
			InsertTitle(ws, context.DocumentTitle);
			InsertDescription(ws, context.DocumentDescription);

			// Parameters
			if (0 != (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_SCOPEANDPARAMETERS))
			{
				InsertScopeAndParameters(ws, (IAdmObject)context.GetReport(true), context.GetReportArguments(true));
			}

			// Chart
			if (0 != (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_CHART)) {
				IAdmReportChart chart = context.ReportConfiguration.Generator.Chart;
				if ((chart != null && chart.Enabled) &&
					(chart.Type != ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED)) {
					chartLog = InsertChart(ws, chart,
						context.ListItems, context.GetReportArguments(true));
				}
			}

			// Total count
			if (0 != (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TOTALCOUNT)) {
				InsertTotalCount(ws, context.ListItems);
			}

			// Table
			if (columns == null) {
				columns = UseCustomColumnSettings
					? Columns
					: context.ReportConfiguration.Generator.Columns;
			}

			AddReportItems(context.ListItems, columns, ws);

			// Footer
			string footerText = GeneralSettings.FooterText;
			if (!string.IsNullOrEmpty(footerText)) {
				// In single-table mode with a table, an empty 32 px merged row separates the table
				// from the footer. The footer itself is a 64 px merged row with wrapped grey 9 pt
				// text and a thin top border.
				if (tableExists && !this.MultipleTables){
					int asptRow = currentRowIndex++;
					ws.Cells[asptRow, 1, asptRow, headerMergeCells].Merge = true;
					ws.Row(asptRow).Height = PxToPt(tableItemRowHeightPx);
				}
				int pointsRow = currentRowIndex++;
				ExcelRange cells = ws.Cells[pointsRow, 1, pointsRow, headerMergeCells];
				cells.Merge = true;
				ExcelRange firstCell = ws.Cells[pointsRow, 1];
				firstCell.Value = footerText;
				firstCell.Style.WrapText = true;
				ws.Row(pointsRow).Height = PxToPt(64);
				cells.Style.Font.Size = 9;
				cells.Style.Font.Color.SetColor(VeryLightGreyColor);
				cells.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				cells.Style.Border.Top.Style = ExcelBorderStyle.Thin;
				cells.Style.Border.Top.Color.SetColor(LightGreyColor);
			}
		}


		/// <summary>
		/// Writes one merged row holding the header image, the generation date, or both, and writes
		/// nothing when neither is enabled. The row is 50 px tall for a date alone and 100 px when
		/// an image setting is present, even if its bytes fail to load.
		/// </summary>
		private void InsertHeaderImageAndDate(ExcelWorksheet ws) {
			bool hasDate = (0 != (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_GENERATIONDATE));
			int imageHeightPx = 50;
			Byte[] imgBytes = GeneralSettings.IsHeaderImageEnabled ? GeneralSettings.HeaderImage : null;
			if ((imgBytes == null) && (!hasDate)) {
				// no image and no date => do not insert a row
				return;
			}
			// Row
			int row = currentRowIndex++;
			ExcelRange headerRange = ws.Cells[row, 1, row, headerMergeCells];
			headerRange.Merge = true;
			ExcelRange dateCell = ws.Cells[row, 1];
			const int imageWidthInPixels = 100;

			// Right is the default alignment, which only matters for the date's alignment when
			// there is no image.
			ADM_DOCUMENTIMAGEALIGNMENT_ENUM alignment = ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_RIGHT;
			if (imgBytes != null) {
				alignment = GeneralSettings.HeaderImageAlignment;
				imageHeightPx = imageWidthInPixels;
				using (var m = new System.IO.MemoryStream(imgBytes)) {
					try {
						using (System.Drawing.Image img = System.Drawing.Image.FromStream(m)) {
							// The picture name comes from a fixed resource string, so at most one
							// header picture is added per sheet.
							ExcelPicture logo = ws.Drawings.AddPicture(ReportStrings.XslxHeaderImageName, img);

							// these images typically are not square
							int col;
							bool roundConstraint = false;
							switch (alignment) {
								case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_LEFT:
									col = 0;
									break;
								case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_CENTER:
									// Columns are zero-based here. Example: with headerMergeCells
									// 5, centre gives column 2 (C) with no rounding adjustment,
									// and with 4 it also gives column 2 but sets roundConstraint
									// because the width is even.
									col = this.headerMergeCells / 2;
									if (this.headerMergeCells % 2 == 0)
										roundConstraint = true;
									break;
								case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_RIGHT:
									col = Math.Max(1, this.headerMergeCells - 1);
									if (this.MultipleTables)
										roundConstraint = true;
									break;
								default:
									col = 0;
									break;
							}
							// the height is fixed starting at 15th pixel in the cell
							float ratio = ((float)img.Size.Width) / ((float)img.Size.Height);
							int width = (int)(70f * ratio);
							int myOffsetCols = 4;
							// Example with the 140 px image: the shift is 140 / 2 + 10 = 80. The
							// offset becomes 4 - 80 = -76, raised to the -60 floor, moving the
							// image back toward the column boundary. In multiple-tables mode the
							// shift is negated, giving 4 + 80 = 84 px into the column.
							if (roundConstraint) {
								int shift = width / 2 + 10;
								if (this.MultipleTables)
									shift = -shift;
								myOffsetCols -= shift;
							}
							if (myOffsetCols < minColumnOffsetPixels)
								myOffsetCols = minColumnOffsetPixels;
							// EPPlus rows are zero-based here, hence row - 1. The image's top sits
							// 15 px below the top of the row.
							logo.SetPosition(row - 1, 15, col, myOffsetCols);
							logo.SetSize(width, 70);
						}
					} catch (ArgumentException) {
						// likely memory stream containing non-image data
						// happens in case of corrupted Adaxes databases
					}
				}
			}

			if (hasDate) {
				// Date
				string value = DateTime.Now.ToString("D", CultureInfo.CurrentCulture);
				dateCell.Value = value;
				dateCell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				// The date moves to the right edge when the image is on the left or in the centre;
				// otherwise it stays on the left.
				if ((imgBytes != null)
					&& ((alignment == ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_LEFT)
					|| (alignment == ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_CENTER))) {
					dateCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				} else {
					dateCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
				}
				dateCell.Style.Font.Color.SetColor(LightGreyColor);
			}

			ws.Row(row).Height = PxToPt(imageHeightPx);
		}


		/// <summary>
		/// The title row is merged across the header width, 26 pt and 85 px tall (63.75 pt). A
		/// TitleColor of -1 keeps the default font colour, and any other value is read as an ARGB
		/// integer.
		/// </summary>
		private void InsertTitle(ExcelWorksheet ws, string title) {
			int row = currentRowIndex++;
			ws.Cells[row, 1, row, headerMergeCells].Merge = true;
			ExcelRange cell = ws.Cells[row, 1];
			cell.Value = title;
			cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
			cell.Style.Font.Size = 26;
			if (GeneralSettings.TitleColor != -1)
				cell.Style.Font.Color.SetColor(Color.FromArgb(GeneralSettings.TitleColor));
			ws.Row(row).Height = PxToPt(85);
		}


		/// <summary>
		/// Written only when the description flag is in Content and the text is non-empty. The text
		/// wraps, is top-aligned and sits in a fixed 60 px row.
		/// </summary>
		private void InsertDescription(ExcelWorksheet ws, string description) {
			if (0 == (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_REPORTDESCRIPTION))
				return;
			if (string.IsNullOrEmpty(description)) {
				return;
			}

			int row = currentRowIndex++;
			ws.Cells[row, 1, row, headerMergeCells].Merge = true;
			ExcelRange cell = ws.Cells[row, 1];
			cell.Value = description;
			cell.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
			cell.Style.WrapText = true;
			cell.Style.Font.Size = 10;
			cell.Style.Font.Color.SetColor(DarkGreyColor);
			ws.Row(row).Height = PxToPt(60);
		}


		/// <summary>
		/// Writes a label in column A with values from column B up to headerMergeCells, for the
		/// scope objects, the scope include option and then each report parameter. It borders the
		/// section and puts every row at outline level 1 so Excel can fold it. Nothing is written
		/// when there is neither a scope base nor any parameter.
		/// </summary>
		private void InsertScopeAndParameters(ExcelWorksheet ws,
			IAdmObject reportObj, IAdmReportArguments args) {

			IAdmReportScope scope = args.Scope;

			// Scope
			IAdmReportPredefinedObject[] scopeBaseObjs = GetScopeBaseObjects(scope);
			bool hasScopeBase = (scopeBaseObjs != null) && (scopeBaseObjs.Length > 0);

			// Other parameters
			string[] paramNames = args.GetAllParameterNames(visibleOnlyArg: false);
			bool hasParams = paramNames.Length > 0;

			if (!hasScopeBase && !hasParams)
				return;

			int sectionStartRow = currentRowIndex;

			int valueMergeCells = Math.Max(1, this.headerMergeCells);
			// Objects are bound and parameter values resolved under the recipient's context when a
			// recipient is set, and under the report object's own context otherwise.
			ClientContext clientContext;
			if (args.Recipient != null) {
				clientContext = AdsiHelper.CreateUserClientContext((IAdmObject)args.Recipient);
			} else {
				clientContext = reportObj.ObjectInfo.ClientContext;
			}
			bool pipelined = reportObj.Pipelined;

			// Scope
			if (hasScopeBase) {
				int bbbRow = currentRowIndex++;
				Color clrBase = VeryDarkGreyColor;
				ExcelRange bbbLabel = ws.Cells[bbbRow, 1];
				bbbLabel.Style.Font.Size = 10;
				string scopeTitle = scope.Title;
				if (string.IsNullOrEmpty(scopeTitle)) {
					scopeTitle = ReportStrings.ReportDocumentScopeTitle;
				}
				scopeTitle += ":";
				bbbLabel.Value = scopeTitle;
				// The scope label is bold only when it heads several scope objects.
				if (scopeBaseObjs.Length > 1) {
					bbbLabel.Style.Font.Bold = true;
				}
				bbbLabel.Style.Font.Color.SetColor(clrBase);
				for (int i = 0; i < scopeBaseObjs.Length; i++) {
					if (valueMergeCells > 1) { // Skip cells merge for 1 cell
						ws.Cells[bbbRow, 2, bbbRow, valueMergeCells].Merge = true;
					}
					ExcelRange bbbValue = ws.Cells[bbbRow, 2];
					bbbValue.Style.Font.Size = 10;
					bbbValue.Style.Font.Color.SetColor(clrBase);
					bbbValue.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
					IAdmReportPredefinedObject scopeObj = scopeBaseObjs[i];
					// An object whose reference has an empty identifier is skipped entirely and
					// does not take a row. A null object or null reference under a location scope
					// shows the all-domains text. Otherwise InsertObjectName writes the name,
					// leaving the cell blank for a null reference.
					if ((scopeObj == null) || (scopeObj.ObjectReference == null)
						|| !string.IsNullOrEmpty(scopeObj.ObjectReference.Identifier)) {
						if (((scopeObj == null) || (scopeObj.ObjectReference == null))
							&& (scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION)) {
							bbbValue.Value = ReportStrings.ReportDocumentScopeAllDomains;
						} else {
							InsertObjectName(bbbValue, scopeObj, clientContext, pipelined);
						}
						// A new row is reserved only between written objects. The first row was
						// already taken before the loop, so currentRowIndex ends past the last
						// object.
						if (i != scopeBaseObjs.Length - 1) {
							bbbRow = currentRowIndex++;
						}
					}
				}

				// collapse parameters
				if (UserCanConfigureScopeIncludeOptions(scope)) {
					string sTitle = GetScopeIncludeOptionsCheckTitle(scope);
					string sRepr = AdmParameterDisplayUtils.GetCheckParamValueText(
						(GetScopeIncludeOptionsCheckState(scope) ? 1 : 0));
					var values = new List<KeyValuePair<string, string>>();
					values.Add(new KeyValuePair<string, string>(sRepr, null));
					AddParameterInfo(ws, sTitle, valueMergeCells, values);
					// AddParameterInfo leaves currentRowIndex on the last row it wrote, so the
					// caller must advance it. The same holds in the parameter loop below.
					currentRowIndex++;
				}
			}

			// Other parameters
			if (hasParams) {
				foreach (string pName in paramNames) {
					AddParameterInfo(ws, pName, valueMergeCells, args, clientContext, pipelined);
					currentRowIndex++;
				}
			}

			// Collapse params
			int sectionEndRow = currentRowIndex - 1;
			// The section gets a medium top border on its first row and a medium bottom border on
			// its last, both across the header width.
			ExcelRange sectionRange = ws.Cells[sectionStartRow, 1, sectionStartRow, headerMergeCells];
			ExcelRange lastRowRange = ws.Cells[sectionEndRow, 1, sectionEndRow, headerMergeCells];
			sectionRange.Style.Border.Top.Style = ExcelBorderStyle.Medium;
			lastRowRange.Style.Border.Bottom.Style = ExcelBorderStyle.Medium;
			sectionRange.Style.Border.Top.Color.SetColor(DarkGreyColor);
			lastRowRange.Style.Border.Bottom.Color.SetColor(DarkGreyColor);
			for (int i = sectionStartRow; i <= sectionEndRow; i++) {
				ws.Row(i).OutlineLevel = 1;
				// Every row of the section gets the same Collapsed value from the setting read in
				// DeserializeFromXml.
				ws.Row(i).Collapsed = collapseScopeAndParameters;
			}
		}

		private void AddParameterInfo(ExcelWorksheet ws, string paramName,
			int valueMergeCells, IAdmReportArguments args, ClientContext clientContext,
			bool pipelined) {

			// With no arguments or an unknown parameter nothing is written, but the caller still
			// advances a row, which leaves that row empty.
			if (args == null)
				return;
			IAdmReportParameter param = args.GetParameter(paramName);
			if (param == null)
				return;
				// An empty display name falls back to the parameter's internal name.
				string paramDisplayName = param.DisplayName;
				if (string.IsNullOrEmpty(paramDisplayName)) {
					paramDisplayName = paramName;
				}

			List<KeyValuePair<string, string>> paramValues = GetParameterValues(param, args, clientContext, pipelined);
			AddParameterInfo(ws, paramDisplayName, valueMergeCells, paramValues);
		}


		/// <summary>
		/// Writes "displayName:" in column A of currentRowIndex and the values in column B. A null
		/// or empty list shows the grey empty-value placeholder. Each further value pre-increments
		/// currentRowIndex, so the index ends on the last written row, not past it.
		/// </summary>
		private void AddParameterInfo(ExcelWorksheet ws, string displayName,
			int valueMergeCells, List<KeyValuePair<string, string>> valueInfoList) {

			Color clrBase = VeryDarkGreyColor;
				int row = currentRowIndex;
			ExcelRange valueCell = ws.Cells[row, 2];
			ExcelRange titleCell = ws.Cells[row, 1];
			titleCell.Style.Font.Size = 10;
			titleCell.Style.Font.Color.SetColor(clrBase);
			titleCell.Value = displayName + ":";

			if ((valueInfoList == null) || (valueInfoList.Count == 0)) {
				valueCell.Style.Font.Color.SetColor(LightGreyColor);
				valueCell.Style.Font.Size = 10;
				if (valueMergeCells > 1) {
					ws.Cells[row, 2, row, valueMergeCells].Merge = true;
				}
				valueCell.Value = ParameterStrings.EmptyParamValue;
				return;
			}

			for (int i = 0; i < valueInfoList.Count; i++) {
				if (i > 0) {
					row = ++currentRowIndex;
					valueCell = ws.Cells[row, 2];
				}
				valueCell.Style.Font.Size = 10;
				valueCell.Style.Font.Color.SetColor(clrBase);
				valueCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
				KeyValuePair<string, string> valueInfo = valueInfoList[i];
				string valueStr = valueInfo.Key;
				string valueUrl = valueInfo.Value;
				if (valueMergeCells > 1) { // Skip cells merge for 1 cell
					ws.Cells[row, 2, row, valueMergeCells].Merge = true;
				}
				// A non-empty Value in the pair is the link target for that value's text.
				if (!string.IsNullOrEmpty(valueUrl)) {
					InsertHyperlink(valueCell, valueUrl, valueStr);
				} else {
					valueCell.Value = valueStr;
				}
			}
		}

		private IAdmExecutionLogEntryCollection InsertChart(ExcelWorksheet ws,
				IAdmReportChart chart, IAdmListItems reportItems, IAdmReportArguments args) {
			// The chart is rendered at 2550 by 1000 px. When the renderer returns no bytes, no row
			// is used but the chart's log is still returned.
			byte[] bytes = CreateChartRenderer().DrawChart(chart, reportItems, args, 2550, 1000);
			if (bytes != null) {
				const float scale = 2.55f;
				int logoWidthPx = (int)(223f * scale);
				int chartRow = this.currentRowIndex++;
				ws.Cells[chartRow, 1, chartRow, this.headerMergeCells].Merge = true;
				// The chart row is 225 px tall (168.75 pt). It is merged across the header width
				// so the picture sits on a clear band.
				ws.Row(chartRow).Height = PxToPt(75 * 3);
				using (var m = new System.IO.MemoryStream(bytes)) {
					using (System.Drawing.Image img = System.Drawing.Image.FromStream(m)) {
						ExcelPicture legend = ws.Drawings.AddPicture(
							ReportStrings.XslxChartImageName, img);
						// anchored on top left of the cell, with offset x
						legend.SetPosition(chartRow - 1, 1, 0, 1);
						// The picture is 568 by 223 px, since 223 * 2.55 = 568.65 is truncated to
						// 568. This keeps the 2.55 aspect ratio of the rendered bitmap.
						legend.SetSize(logoWidthPx, 223);
					}
				}
			}
			return chart.Log;
		}


		/// <summary>
		/// Writes one merged, right-aligned, grey 9 pt row, 50 px tall, with the item count placed
		/// into a resource template using the current culture.
		/// </summary>
		private void InsertTotalCount(ExcelWorksheet ws, IAdmListItems reportItems) {
			// Count
			int row = currentRowIndex++;
			ws.Cells[row, 1, row, headerMergeCells].Merge = true;
			ws.Row(row).Height = PxToPt(50);
			ExcelRange cell = ws.Cells[row, 1];

			cell.Style.Font.Size = 9;
			cell.Style.Font.Color.SetColor(LightGreyColor);
			cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
			int count = reportItems.GetCount(true);
			string totalCountStr = string.Format(
				CultureInfo.CurrentCulture, ReportStrings.DocumentTotalCountTemplate, count);
			cell.Value = totalCountStr;
		}


		/// <summary>
		/// Resolves a display name for a scope object. Template text wins outright. A reference
		/// that cannot become an ADS path shows its raw identifier. If binding fails with a
		/// COMException, the name is taken from the path alone and given no link.
		/// </summary>
		private void InsertObjectName(ExcelRange cell,
				IAdmReportPredefinedObject obj, ClientContext clientContext,
				bool pipelined) {
			if ((obj == null) || (obj.ObjectReference == null))
				return;
			IAdmObjectReference obRef = obj.ObjectReference;
			if (!string.IsNullOrEmpty(obRef.Template)) {
				cell.Value = obRef.Template;
				return;
			}

			AdsPath adsPath;
			try {
				adsPath = AdmObjectReference.ToAdsPath(obRef);
			} catch (ArgumentException) {
				cell.Value = obRef.Identifier;
				return;
			}

			try {
				var referencedObject = AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined);
				InsertObjectName(cell, referencedObject);
			} catch (COMException) {
				string objName = ObjectNameHelper.GetObjectName(adsPath, ObjectNameFormattingOptions.None);	// to comply with ANR
				cell.Value = objName;
			}
		}


		/// <summary>
		/// A single value may become a hyperlink. Several values are joined with line breaks into
		/// one wrapped, top-aligned cell with no link. An empty array takes the multi-value branch
		/// and yields empty text.
		/// </summary>
		private void AddTableValuesText(ExcelRange cell, ColumnInfo columnInfo,
				object[] values, IAdmSearchResult searchResult, bool bold) {
			string resultText;
			string resultUrl = string.Empty;

			if (values.Length == 1) {
				// Single values may have links
				object value = values[0];
				HyperlinkType hyperlinkType;
				resultUrl = EnableObjectLinks
					? GetColumnValueUrl(columnInfo, value, searchResult, 0, out hyperlinkType)
					: string.Empty;
				resultText = GetCellValueText(columnInfo, value);
			} else {
				// Multiple values do not have links
				cell.Style.WrapText = true;
				cell.Style.VerticalAlignment = ExcelVerticalAlignment.Top;

				var sb = new StringBuilder();
				for (int i = 0; i < values.Length; i++) {
					if (i != 0) {
						sb.Append(Environment.NewLine);
					}
					string value = GetCellValueText(columnInfo, values[i]);
					sb.Append(value);
				}
				resultText = sb.ToString();
			}
			if (!string.IsNullOrEmpty(resultUrl)) {
				InsertHyperlink(cell, resultUrl, resultText);
			} else {
				cell.Value = resultText;
			}
			if (bold) {
				cell.Style.Font.Bold = true;
			}
		}

		private string GetCellValueText(ColumnInfo columnInfo, object value) {
			string result;
			// Binary syntaxes always use display text, even when UseRawValues asks for raw text.
			if (columnInfo.Syntax.IsBinary()) {
				result = ColumnValueProcessor.GetValueDisplayText(columnInfo, value, ServiceContext.Instance);
			} else {
				result = UseRawValues
					? ColumnValueProcessor.GetValueRawText(columnInfo, value, ServiceContext.Instance)
					: ColumnValueProcessor.GetValueDisplayText(columnInfo, value, ServiceContext.Instance);
			}
			return result;
		}

		private void InsertObjectName(ExcelRange cell, IAdmObject obj) {
			if (obj == null) {
				return;
			}
			string name = ObjectNameHelper.GetObjectName(obj.ObjectInfo.Path, ObjectNameFormattingOptions.None); // to comply with ANR
			if (EnableObjectLinks) {
				// With links enabled the name becomes a hyperlink to the object's URL; otherwise
				// it is plain text.
				string url = BuildObjectUrl((IAdmTop)obj);
				InsertHyperlink(cell, url, name);
			} else {
				cell.Value = name;
			}
		}


		/// <summary>
		/// Chooses the picture for an item. Items without a user image, and photos that fail to
		/// load as images, get the shared placeholder. Otherwise the first thumbnailPhoto value is
		/// squared by SquareImage and used. An empty value array inserts no picture.
		/// </summary>
		private void InsertUserImage(ExcelWorksheet ws, int row, int column,
			IAdmSearchResult searchResult, int rowHeight, string cellText, System.Drawing.Image unknownUserPhoto) {

			if (AdmReportDocumentExtended.HasUserImage(searchResult) == false) {
				InsertUserImage(ws, row, column, unknownUserPhoto, rowHeight, cellText);
			} else {
				object[] photos = (object[])searchResult.GetPropertyByName("thumbnailPhoto").Values;
				if (0 != photos.Length) {
					byte[] photo = (byte[])photos[0];
					photo = SquareImage(photo);
					try {
						using (MemoryStream ms = new MemoryStream(photo)) {
							using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms)) {
								InsertUserImage(ws, row, column, img, rowHeight, cellText);
							}
						}
					} catch (ArgumentException) {
						InsertUserImage(ws, row, column, unknownUserPhoto, rowHeight, cellText);
						return;
					}
				}
			}
		}

		/// <summary>
		/// The picture is inset 4 px from the top and 1 px from the column's left edge, and its
		/// height is rowHeight - 8, so 24 px for a 32 px row. Its width follows the aspect ratio,
		/// which makes a squared photo 24 by 24. TwoCell anchoring makes it move and size with the
		/// cells it spans.
		/// </summary>
		private void InsertUserImage(ExcelWorksheet ws, int row, int column, System.Drawing.Image img,
				int rowHeight, string cellText) {
			// avoid dup names
			string picName = GeneratePictureName(cellText);
			const int innerMargin = 4; // margin inside the cell
			const int insetCol = 1;	// position the image inside the user cell column
			ExcelPicture picture = ws.Drawings.AddPicture(picName, img);
			picture.SetPosition(row - 1, innerMargin, column, insetCol);
			int pictWidthPx = rowHeight - innerMargin*2;
			float ratio = ((float)img.Size.Width) / ((float)img.Size.Height);
			int width = (int)(pictWidthPx * ratio);
			picture.SetSize(width, pictWidthPx);
			picture.EditAs = OfficeOpenXml.Drawing.eEditAs.TwoCell;
			// XSLX cell padding, by using a non empty cell (h align or inset)
			ws.Cells[row, column + 1].Style.Indent = 3;
		}


		/// <summary>
		/// Sets the cell's hyperlink and underlines it when the URL parses. An unparsable URL is
		/// added as a cell comment, and the display text is written as plain text. With an empty
		/// URL the cell is left untouched, so the caller must write any text itself.
		/// </summary>
		private static void InsertHyperlink(ExcelRange cell, string url, string displayText) {
			ExcelHyperLink hl = null;
			string hlerr = null;
			if (!string.IsNullOrEmpty(url)) {
				try {
					hl = new ExcelHyperLink(url);
					hl.Display = displayText;
				} catch (UriFormatException) {
					hlerr = url;
				}
			}
			// Add link only if URL parsing succeed.
			if (hl!=null) {
				cell.Hyperlink = hl;
				cell.Style.Font.UnderLine = true;
			} else {
				if (!string.IsNullOrEmpty(hlerr)) {
					cell.AddComment(hlerr, ReportStrings.XlsxCommentAuthorInvalidUrl);
					cell.Value = displayText;
				}
			}
		}

		/// <summary>
		/// Generate a unique(ish) name for an image in xlsx report. The name is used as heading in the "goto image" box,
		/// but its legal "range" in Excel is unknown, at least 31 chars.
		/// </summary>
		/// <param name="cellText">The text to be included in the picture name.</param>
		/// <returns>A unique string.</returns>
		private string GeneratePictureName(string cellText) {
			// too long text in the image/comment is accepted
			const int nameMaxLenInChars = 64; // the status bar box discard older characters
			// Text is cut to 64 characters. A repeat, compared case-insensitively, gets the first
			// free counter from 1: Sales, Sales, Sales becomes Sales, Sales1, Sales2. The set
			// lives for one document.
			if (cellText.Length>nameMaxLenInChars)
				cellText = cellText.Substring(0, nameMaxLenInChars);
			string picName = cellText;
			if (pictureNames.Contains(picName)) {
				string common = picName;
				int number = 1;
				do {
					picName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", common, number++);
				} while (pictureNames.Contains(picName));
			}
			pictureNames.Add(picName);
			return picName;
		}


		/// <summary>
		/// Converts pixels at 96 per inch to points at 72 per inch: 32 px is 24 pt.
		/// </summary>
		private static double PxToPt(int px) {
			// pt = px * 72 / 96
			return (((double)px * 72)/96);
		}

		private static void SetColumnWidthPx (ExcelWorksheet ws, int col, int widthPx) {
			// the column width unit is the space of one character in the normal font
			const int margstyle = 12 /*=2*6*/;
			const int chratio = 7 /*=99pix/15.1*/;
			// Converts pixels to Excel character-width units. Example: 110 px gives (110 - 12 + 5)
			// / 7 + 1, about 15.71. The division is done in double, so the fraction is kept.
			ws.Column(col).Width = ((widthPx - margstyle) + 5) / (double)chratio + 1;
		}

		/// <summary>
		/// Adds the item's list style to a cell. A colour of -1 means unset. Font flags only switch
		/// bold, italic and strike-through on and never off. The fill pattern is set to solid so
		/// that the background colour shows.
		/// </summary>
		private static void ApplyItemStyle(ExcelRange cell, IAdmSearchResult searchResult) {
			if (cell == null) {
				return;
			}
			if (searchResult == null) {
				return;
			}
			IAdmListItemStyle itemStyle = GetItemStyleFromSearchResult(searchResult);
			if (itemStyle == null) {
				return;
			}
			if (itemStyle.TextColor != -1) {
				Color tcolor = Color.FromArgb(itemStyle.TextColor);
				cell.Style.Font.Color.SetColor(tcolor);
			}
			if (itemStyle.BackgroundColor != -1) {
				Color bkcolor = Color.FromArgb(itemStyle.BackgroundColor);
				cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
				cell.Style.Fill.BackgroundColor.SetColor(bkcolor);
			}
			if ((itemStyle.FontStyle & ADM_LISTITEMFONTSTYLES_ENUM.ADM_LISTITEMFONTSTYLE_BOLD) != 0) {
				cell.Style.Font.Bold = true;
			}
			if ((itemStyle.FontStyle & ADM_LISTITEMFONTSTYLES_ENUM.ADM_LISTITEMFONTSTYLE_ITALIC) != 0) {
				cell.Style.Font.Italic = true;
			}
			if ((itemStyle.FontStyle & ADM_LISTITEMFONTSTYLES_ENUM.ADM_LISTITEMFONTSTYLE_STRIKEDOUT) != 0) {
				cell.Style.Font.Strike = true;
			}
		}

		#endregion


		#region Private fields

		/// <summary>
		/// Height in pixels of every item row; the picture size in InsertUserImage is derived from
		/// it.
		/// </summary>
		private const int tableItemRowHeightPx = 32;
		/// <summary>
		/// Lowest column offset in pixels for the header image, which bounds how far a centred
		/// image may shift left of its anchor column.
		/// </summary>
		private const int minColumnOffsetPixels = -60;

		private const string currentXmlVersion = "1.0";
		private const string xmlElementXlsx = "xlsx";

		//Attributes
		private const string xmlAttributeCollapseScopeAndParameters = "collapseScopeAndParameters";

		/// <summary>
		/// Picture names already used in the current document, compared case-insensitively and
		/// cleared by ResetDocument.
		/// </summary>
		private HashSet<string> pictureNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		//fields
		private bool collapseScopeAndParameters;

		private ExcelWorkbook workbook;
		/// <summary>
		/// Next 1-based worksheet row to write. Each section claims rows by advancing it.
		/// </summary>
		private int currentRowIndex;
		/// <summary>
		/// Number of columns that header, footer and message rows merge across. It is estimated in
		/// GenerateXlsxDocument before any such row is written.
		/// </summary>
		private int headerMergeCells;

		// Put a user image or the unknown one in a cell
		struct InsertImageParams {
			/// <summary>
			/// Row is 1-based and Column is zero-based, matching the arguments InsertUserImage
			/// passes to SetPosition and uses for the cell indent.
			/// </summary>
			private readonly int row;
			private readonly int column;
			private readonly IAdmSearchResult searchResult;
			private readonly string cellText;

			public InsertImageParams(int row, int column, IAdmSearchResult searchResult, string cellText){
				this.row = row;
				this.column = column;
				this.searchResult = searchResult;
				this.cellText = cellText;
			}
			public int Row {
				get {
					return this.row;
				}
			}
			public int Column {
				get {
					return this.column;
				}
			}
			public IAdmSearchResult SearchResult {
				get {
					return this.searchResult;
				}
			}
			public string CellText {
				get {
					return this.cellText;
				}
			}
		}

		#endregion
		}
}
