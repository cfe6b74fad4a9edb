/*
 * Builds report documents as MigraDocCore object models, which PdfSharpCore later renders.
 * CreateMigraDocDocument first assigns the shared style fields through SetupStyles. It then fills
 * one section in this order: header, title, description, scope and parameters, chart, total count,
 * report items and footer. Items are laid out either as one wide table with a column per report
 * column, or as one small three-column table per item. Text shaping and row height are delegated
 * to the two abstract hooks, which subclasses implement. Images reach the library through
 * ToImageSource, either as inline base64 data or as file paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Reports.Charts;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Reports.Document
{
	using MigraDoc = MigraDocCore.DocumentObjectModel;

	/// <summary>
	/// Abstract base for MigraDoc-based report documents. Subclasses supply PreprocessValueText and
	/// GetTableRowHeight; this class owns styles, layout and table construction.
	/// </summary>
	[ComVisible(true)]
	public abstract class AdmReportDocumentMigraDoc : AdmReportDocumentExtendedWithLayout
	{
		/// <summary>
		/// Base point size of table text. AdjustTableFontSize may lower it for wide tables, down to
		/// 4 for more than 25 columns.
		/// </summary>
		private const int reportTableFontSize = 9;
		/// <summary>
		/// Relative width share of an ordinary column in the single-table layout; see
		/// GetTableColumnWidthWeight.
		/// </summary>
		private const double defaultColumnWidthWeight = 1.0d;
		/// <summary>
		/// A "description" column gets twice the share of an ordinary column, so with four ordinary
		/// columns it takes 2/6 of the width.
		/// </summary>
		private const double descriptionColumnWidthWeight = 2.0d;
		/// <summary>
		/// Base point size of header cells; also the base of the group-row size (8.5) and of the
		/// multi-table header style.
		/// </summary>
		public const int ReportTableHeaderFontSize = 8;

		/// <summary>
		/// MigraDocCore makes image sources through the implementation registered here: the ImageSharp
		/// one of PdfSharpCore, the package that renders the documents.
		/// </summary>
		static AdmReportDocumentMigraDoc()
		{
			// Registers the implementation only when none is set yet, so an implementation
			// registered earlier elsewhere is kept.
			if (MigraDoc.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
			{
				MigraDoc.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl =
					new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
			}
		}

		/// <summary>
		/// Style fields are assigned by SetupStyles for each new document. Every table and header
		/// method reads their Name, so SetupStyles must run before any of them for the current
		/// document.
		/// </summary>
		private MigraDoc.Style styleTitle;
		private MigraDoc.Style styleLightGrey;
		private MigraDoc.Style styleLightGreySmall;
		private MigraDoc.Style styleDarkGrey;
		private MigraDoc.Style styleVeryDarkGrey;
		private MigraDoc.Style styleReportTable;
		private MigraDoc.Style styleReportTableHeader;
		private MigraDoc.Style styleReportMultiTableHeader;
		private MigraDoc.Style styleReportTableGroup;
		private MigraDoc.Style styleFooter;


		/// <summary>
		/// Hook that shapes a value's text before it is added to a cell. maxWidthObj carries the
		/// usable cell width as a boxed MigraDoc Unit; url and bold tell whether the text becomes a
		/// hyperlink and whether it is bold.
		/// </summary>
		internal abstract string PreprocessValueText(string text, object maxWidthObj, bool url, bool bold);
		/// <summary>
		/// Must return a boxed MigraDoc Unit, because both table builders cast the result directly
		/// and would throw InvalidCastException otherwise.
		/// </summary>
		internal abstract object GetTableRowHeight();

		/// <summary>
		/// Adds no state of its own; type and report go straight to the base class.
		/// </summary>
		protected AdmReportDocumentMigraDoc(ADM_REPORTDOCUMENTTYPE_ENUM type, IAdmReport report)
			: base(type, report)
		{
		}

		/// <summary>
		/// Writes the placeholder shown when a report has no items: a centered light-grey message
		/// under a light-grey top rule, padded by two line breaks above and below.
		/// </summary>
		internal override void AddNoItemsText(object sectionObj)
		{
			if (sectionObj == null)
				throw new ArgumentNullException(nameof(sectionObj));

			// Both a null argument and a non-Section object are rejected before anything is added.
			MigraDoc.Section section = sectionObj as MigraDoc.Section;
			if (!(sectionObj is MigraDoc.Section))
				throw new InvalidCastException();

			MigraDoc.Paragraph para = section.AddParagraph();
			para.Format.Alignment = MigraDoc.ParagraphAlignment.Center;
			para.Format.Font.Color = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
			para.Format.Borders.Top.Visible = true;
			para.Format.Borders.Top.Color = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
			para.AddLineBreak();
			para.AddLineBreak();
			para.AddText(Adsi.Resources.ReportStrings.ReportDocumentNoItems);
			para.AddLineBreak();
			para.AddLineBreak();
		}

		/// <summary>
		/// Lays out all items in one table, with a header row and then one row per result.
		/// Group-name results become single merged rows spanning the table. When a name column
		/// exists, a narrow image column is inserted just before it, so user images sit beside
		/// names.
		/// </summary>
		internal override void AddItemsSingleTable(object sectionObj, IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos, string sortByColumnId, bool sortDescending, string groupByColumnId)
		{
			if (sectionObj == null)
				throw new ArgumentNullException(nameof(sectionObj));

			MigraDoc.Section section = sectionObj as MigraDoc.Section;
			if (section == null)
				throw new InvalidCastException();

			int columnCount = tableColumnInfos.Length;

			// Font size is chosen from the column count before the image column is added, so the
			// inserted column does not shrink the text.
			AdjustTableFontSize(columnCount);

			// Insert special tableColumnInfo containing data of images,
			// if Name column was found
			int imageColumnIndex = -1;
			int nameColumnIndex = -1;
			// Only the first name column gets an image column. Inserting at index i shifts the
			// name column to i + 1, which is what imageColumnIndex and nameColumnIndex record.
			for (int i = 0; i < tableColumnInfos.Length; ++i)
			{
				string columnId = tableColumnInfos[i].ColumnAsString;
				if (!string.IsNullOrEmpty(columnId) &&
					AdmReportDocumentExtended.IsNameColumn(columnId))
				{
					List<ColumnInfo> list = new List<ColumnInfo>(tableColumnInfos.Length + 1);
					list.AddRange(tableColumnInfos);
					// The inserted column info is built from a fixed identifier. At row time it
					// goes through the same value extraction as any other column.
					list.Insert(i, CreateColumnInfo("{F83E26A1-E030-4440-8F51-19EB2441C3AF}"));
					tableColumnInfos = list.ToArray();

					++columnCount;
					imageColumnIndex = i;
					nameColumnIndex = imageColumnIndex + 1;
					break;
				}
			}
			bool showImages = nameColumnIndex >= 0;

			MigraDoc.Tables.Table table = section.AddTable();
			table.Style = styleReportTable.Name;

			table.Borders.Visible = false;
			table.Borders.Width = 0.25d;
			table.Borders.Color = new MigraDoc.Color(VeryDarkGreyColor.R, VeryDarkGreyColor.G, VeryDarkGreyColor.B);

			table.Rows.LeftIndent = 0;
			table.Rows.VerticalAlignment = MigraDoc.Tables.VerticalAlignment.Center;
			table.Rows.Alignment = MigraDoc.Tables.RowAlignment.Left;
			// Row height comes from the subclass hook; it is a minimum height, and multi-value
			// cells can grow the row.
			MigraDoc.Unit rowHeightUnit = (MigraDoc.Unit)GetTableRowHeight();
			table.Rows.Height = rowHeightUnit;

			table.BottomPadding = MigraDoc.Unit.FromCentimeter(.1);
			table.TopPadding = MigraDoc.Unit.FromCentimeter(.1);

			const double imageWidthInCm = .55;

			// Image column width is the 0.55 cm picture plus 0.15 cm of slack, giving 0.7 cm.
			MigraDoc.Unit imageColumnWidth = MigraDoc.Unit.FromCentimeter(imageWidthInCm+.15);
			MigraDoc.Unit pageWidth = GetPageWidth(Orientation);
			double totalColumnWeight = 0;
			// The image column is excluded from the weight total because it has a fixed width
			// instead of a share.
			for (int i = 0; i < columnCount; ++i)
			{
				if (i != imageColumnIndex)
					totalColumnWeight += GetTableColumnWidthWeight(tableColumnInfos[i]);
			}
			MigraDoc.Unit minimalColumnWidth = MigraDoc.Unit.FromCentimeter(1);

			for (int i = 0; i < columnCount; ++i)
			{
				MigraDoc.Unit columnWidth;

				if (i == imageColumnIndex)
				{
					columnWidth = imageColumnWidth;
				}
				else
				{
					double weight = GetTableColumnWidthWeight(tableColumnInfos[i]);
					// Each column takes its weight's share of the page width. Example, portrait 16
					// cm with weights 1, 1, 2 (description) and 1: the total is 5, so weight-1
					// columns get 3.2 cm and the description column 6.4 cm.
					columnWidth = MigraDoc.Unit.FromCentimeter(pageWidth.Centimeter * weight / totalColumnWeight);
					// The name column gives up the image column's 0.7 cm, so in the example it
					// shrinks from 3.2 to 2.5 cm. The table then still sums to the page width.
					if (i == nameColumnIndex)
						columnWidth -= imageColumnWidth;
					// The 1 cm floor keeps very narrow columns readable, but with many columns the
					// table can then run past the page width.
					if (columnWidth < minimalColumnWidth)
						columnWidth = minimalColumnWidth;
				}

				MigraDoc.Tables.Column curColumn = table.AddColumn(columnWidth);
				if (i == imageColumnIndex)
				{
					// Zero indents let the small image use the whole narrow column.
					curColumn.Format.LeftIndent = 0;
					curColumn.Format.RightIndent = 0;
				}
			}

			MigraDoc.Tables.Row headerRow = table.AddRow();
			// HeadingFormat makes MigraDoc repeat this row at the top of every page the table
			// spans.
			headerRow.HeadingFormat = true;
			headerRow.Style = styleReportTableHeader.Name;
			headerRow.Borders.Bottom.Visible = true;
			headerRow.Borders.Top.Visible = true;

			for (int i = 0; i < columnCount; ++i)
			{
				if (imageColumnIndex >= 0 && i == (imageColumnIndex + 1))
					continue;
				MigraDoc.Tables.Cell cell = headerRow.Cells[i];
				// The image column's header cell is merged with the name column's, and i advances
				// so the merged cell shows the name column's title.
				if (i == imageColumnIndex && i < (columnCount-1))
				{
					cell.MergeRight = 1;
					++i;
				}
				string title = GetColumnTitle(tableColumnInfos[i], true);

				MigraDoc.Paragraph para = cell.AddParagraph(title);
				// An arrow is appended to the sorted column's title, ↓ for descending and ↑ for
				// ascending. Matching uses the column's string identifier, case-insensitively.
				if (!string.IsNullOrEmpty(sortByColumnId))
				{
					object column = tableColumnInfos[i].Column;
					if (column != null)
					{
						string columnId = ReportUtils.GetColumnStringIdentifier(column);
						if (StringComparer.OrdinalIgnoreCase.Equals(columnId, sortByColumnId))
						{
							string sortDirText = sortDescending ? "\u2193" : "\u2191";
							string sortText = " " + sortDirText;
							var textRun = para.AddFormattedText(sortText);
							textRun.Color = new MigraDoc.Color(VeryLightGreyColor.R, VeryLightGreyColor.G, VeryLightGreyColor.B);
							// The arrow is drawn one point smaller than the header font, lighter
							// and not bold, so it reads as a marker rather than part of the title.
							textRun.Font.Size = styleReportTableHeader.Font.Size - 1;
							textRun.Bold = false;
						}
					}
				}
			}

			for (int iVal = 0; iVal < itemValues.Length; ++iVal)
			{
				IAdmSearchResult searchResult = itemValues[iVal];
				// Null results are skipped without adding a row.
				if (searchResult == null)
					continue;
				MigraDoc.Tables.Row row = table.AddRow();
				// Group rows are recognised only when a grouping column is set. The group name
				// fills cell 0, which is merged across every other column.
				if (!string.IsNullOrEmpty(groupByColumnId) &&
					AdmReportDocument.IsGroupNameSearchResult(searchResult))
				{
					string groupName = AdmReportDocument.GetGroupNameFromSearchResult(searchResult);
					MigraDoc.Tables.Cell cell = row.Cells[0];
					cell.Style = styleReportTableGroup.Name;
					cell.AddParagraph(groupName);
					cell.MergeRight = columnCount - 1;
				}
				else
				{
					// Whether to show an image is decided per row, because ObjectNeedsImage
					// depends on the result.
					bool showCurImage = showImages && imageColumnIndex >= 0 &&
						AdmReportDocumentExtended.ObjectNeedsImage(searchResult);
					bool rowPadded = false;
					for (int iColumn = 0; iColumn < columnCount; ++iColumn)
					{
						MigraDoc.Tables.Cell cell = row.Cells[iColumn];
						MigraDoc.Tables.Column column = cell.Column;

						// Usable text width is the column width minus the border width and 0.25 cm
						// for cell padding. PreprocessValueText receives this value.
						MigraDoc.Unit cellTextWidth = column.Width - column.Table.Borders.Width - MigraDoc.Unit.FromCentimeter(.25);
						if (iColumn == imageColumnIndex)
						{
							// When an image is wanted but no file name is returned, the image cell
							// stays empty and the name stays in its own column.
							if (showCurImage)
							{
								// Show the user image
								string imageFileName = GetUserImageFileName(searchResult);
								if (!string.IsNullOrEmpty(imageFileName))
								{
									cell.Format.Alignment = MigraDoc.ParagraphAlignment.Center;

									cell.VerticalAlignment = MigraDoc.Tables.VerticalAlignment.Center;
									MigraDoc.Shapes.Image image = cell.AddParagraph().AddImage(ToImageSource(imageFileName));
									image.Height = MigraDoc.Unit.FromCentimeter(imageWidthInCm);
									image.LockAspectRatio = true;
								}
							}
							else
							{
								// Merge with the following column
								cell.MergeRight = 1;
								if (iColumn < columnCount - 1)
								{
									++iColumn;
									cellTextWidth += row.Cells[iColumn].Column.Width;
								}
							}
						}
						ColumnInfo columnInfo = tableColumnInfos[iColumn];
						// UseRawValues drives both the raw-value flag and the unindexed flag of
						// the extraction.
						bool rawValues = UseRawValues;
						bool unIndexed = UseRawValues;
						object[] valuesList = AdmReportDocument.ExtractColumnValues(searchResult, columnInfo, rawValues, unIndexed);
						if (valuesList != null)
						{
							this.AddValuesText(cell, columnInfo, valuesList, searchResult, cellTextWidth, false);

							// The first multi-value cell pads the whole row by 0.3 cm top and
							// bottom. rowPadded stops later cells from setting the same padding
							// again.
							if (valuesList.Length > 1 && !rowPadded)
							{
								rowPadded = true; // don't pad other cells of the same row
								cell.Row.BottomPadding = MigraDoc.Unit.FromCentimeter(.3d);
								cell.Row.TopPadding = MigraDoc.Unit.FromCentimeter(.3d);
							}
						}
						// Item styling runs after the values are added and on every cell,
						// including cells whose value list was null.
						ApplyItemStyle(cell, searchResult);
					}
				}
			}
		}

		/// <summary>
		/// Lays out each item as its own three-column table: a header column with column titles, a
		/// narrow image column and a value column, with one row per report column. Blank paragraphs
		/// separate the tables.
		/// </summary>
		internal override void AddItemsMultipleTables(object sectionObj, IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos, string groupByColumnId)
		{
			if (sectionObj == null)
				throw new ArgumentNullException(nameof(sectionObj));

			MigraDoc.Section section = sectionObj as MigraDoc.Section;
			if (section == null)
				throw new InvalidCastException();

			int columnCount = tableColumnInfos.Length;

			// find colInfo for Name
			int nameColumnIndex = -1;
			// The name column is the only row that can carry an image, and its value is drawn in
			// bold.
			for (int i = 0; i < tableColumnInfos.Length; ++i)
			{
				string columnId = tableColumnInfos[i].ColumnAsString;
				if (!string.IsNullOrEmpty(columnId) &&
					AdmReportDocumentExtended.IsNameColumn(columnId))
				{
					nameColumnIndex = i;
					break;
				}
			}

			// Setup style
			MigraDoc.Unit pageWidth = GetPageWidth(Orientation);

			const double imageWidthInCm = .55;
			MigraDoc.Unit imageColumnWidth = MigraDoc.Unit.FromCentimeter(imageWidthInCm+.15);

			// Title column width depends on orientation. Portrait uses 16 / 4 = 4 cm, leaving 16 −
			// 4 − 0.7 = 11.3 cm for values. Landscape uses 24.7 / 5.8, about 4.26 cm, leaving
			// about 19.74 cm.
			MigraDoc.Unit headerColWidth = (ADM_DOCUMENTORIENTATION_ENUM.ADM_DOCUMENTORIENTATION_PORTRAIT == Orientation) ?
				pageWidth / 4 : pageWidth / 5.8;

			MigraDoc.Unit infoColWidth = pageWidth - headerColWidth - imageColumnWidth;
			MigraDoc.Color lightGreyColor = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
			MigraDoc.Unit rowHeightUnit = (MigraDoc.Unit)GetTableRowHeight();
			// Group rows are 0.3 cm taller than item rows.
			MigraDoc.Unit namerowHeightUnit = rowHeightUnit + MigraDoc.Unit.FromCentimeter(.3);
			MigraDoc.Tables.Table nextTable = null;

			// insert items
			for (int iResult = 0; iResult < itemValues.Length; ++iResult)
			{
				IAdmSearchResult searchResult = itemValues[iResult];

				// insert empty line between 'tables'
				if (iResult > 0)
				{
					MigraDoc.Paragraph empty = section.AddParagraph();
					empty.AddLineBreak();
					empty.AddLineBreak();
				}

				// create new table unless the previous item was a grouping row
				MigraDoc.Tables.Table table = nextTable;
				nextTable = null;
				if (null == table)
				{
					table = section.AddTable();

					table.Style = styleReportTable.Name;

					table.Borders.Visible = false;
					table.Borders.Width = 0.15;
					table.Borders.Color = lightGreyColor;

					table.Rows.LeftIndent = 0;
					table.Rows.VerticalAlignment = MigraDoc.Tables.VerticalAlignment.Center;
					table.Rows.Alignment = MigraDoc.Tables.RowAlignment.Left;

					table.Rows.Height = rowHeightUnit;

					MigraDoc.Tables.Column headerColumn = table.AddColumn(headerColWidth);
					headerColumn.Style = styleReportMultiTableHeader.Name;

					MigraDoc.Tables.Column imageColumn = table.AddColumn(imageColumnWidth);
					imageColumn.Format.LeftIndent = 0;
					imageColumn.Format.RightIndent = 0;

					table.AddColumn(infoColWidth);
				}

				if (null == searchResult)
					continue;

				// add grouping row if needed
				if (!string.IsNullOrEmpty(groupByColumnId) &&
					AdmReportDocument.IsGroupNameSearchResult(searchResult))
				{
					MigraDoc.Tables.Row row = table.AddRow();
					row.Height = namerowHeightUnit;

					MigraDoc.Tables.Cell cell = row.Cells[0];
					string groupName = AdmReportDocument.GetGroupNameFromSearchResult(searchResult);
					cell.Style = styleReportTableGroup.Name;
					cell.AddParagraph(groupName);
					// Merges the group cell across the image and value columns, so the name spans
					// all three.
					cell.MergeRight = 2;

					// Reusing this table for the next item keeps the group heading attached to its
					// first item.
					nextTable = table;
					continue;
				}

				// insert values
				for (int iColumn = 0; iColumn < columnCount; ++iColumn)
				{
					// insert row
					MigraDoc.Tables.Row row = table.AddRow();
					// Only the item's last row gets a bottom rule and 0.3 cm bottom padding, which
					// closes off each item's block.
					if (iColumn == (columnCount - 1))
					{
						// in last row add bottom border
						row.Borders.Bottom.Visible = true;
						row.BottomPadding = MigraDoc.Unit.FromCentimeter(0.3);
					}

					// insert header
					MigraDoc.Tables.Cell headerCell = row.Cells[0];
					string title = GetColumnTitle(tableColumnInfos[iColumn], true);
					headerCell.AddParagraph(title);

					// insert value
					MigraDoc.Tables.Cell cell = row.Cells[1];

					// insert image
					bool showImage = false;
					if (nameColumnIndex == iColumn)
					{
						// show only images
						bool showCurImage = AdmReportDocumentExtended.ObjectNeedsImage(searchResult);
						if (showCurImage)
						{
							// Show the user image
							string imageFileName = GetUserImageFileName(searchResult);
							if (!string.IsNullOrEmpty(imageFileName))
							{
								cell.Format.Alignment = MigraDoc.ParagraphAlignment.Center;

								cell.VerticalAlignment = MigraDoc.Tables.VerticalAlignment.Center;
								MigraDoc.Shapes.Image image = cell.AddParagraph().AddImage(ToImageSource(imageFileName));
								image.Height = MigraDoc.Unit.FromCentimeter(imageWidthInCm);
								image.LockAspectRatio = true;
								showImage = true;
							}
						}
					}

					// With an image, the value moves to column 2. Without one, cell 1 is merged
					// into column 2 and the text width below grows by column 2's width.
					if (showImage)
						cell = row.Cells[2];
					else
						cell.MergeRight = 1;

					MigraDoc.Tables.Column cellColumn = cell.Column;
					MigraDoc.Unit cellTextWidth = cellColumn.Width - cellColumn.Table.Borders.Width - MigraDoc.Unit.FromCentimeter(.25);
					if (!showImage)
						cellTextWidth = cellTextWidth + row.Cells[2].Column.Width;

					ColumnInfo columnInfo = tableColumnInfos[iColumn];
					bool rawValues = UseRawValues;
					bool unIndexed = UseRawValues;
					object[] valuesList = AdmReportDocument.ExtractColumnValues(searchResult, columnInfo, rawValues, unIndexed);
					if (valuesList != null)
					{
						bool cellBold = nameColumnIndex == iColumn;
						AddValuesText(cell, columnInfo, valuesList, searchResult, cellTextWidth, cellBold);

						// Values are forced to very dark grey first. ApplyItemStyle runs
						// afterwards so that an item's own text color takes precedence.
						cell.Format.Font.Color = new MigraDoc.Color(VeryDarkGreyColor.R, VeryDarkGreyColor.G, VeryDarkGreyColor.B);
						ApplyItemStyle(cell, searchResult);

						// Unlike the single-table layout, every multi-value row gets its own 0.3
						// cm padding.
						if (valuesList.Length > 1)
						{
							// add padding to row for multivalue data
							cell.Row.BottomPadding = MigraDoc.Unit.FromCentimeter(.3);
							cell.Row.TopPadding = MigraDoc.Unit.FromCentimeter(.3);
						}
					}
				}
				// Setting KeepWith on the first row to the count of following rows asks MigraDoc
				// to keep the whole item block on one page. The first item is left free to split.
				if (table.Rows.Count > 0 && iResult != 0)
					table.Rows[0].KeepWith = table.Rows.Count - 1;
			}
		}

		/// <summary>
		/// Exposes the table style as an object to subclasses; it is null until SetupStyles has
		/// run.
		/// </summary>
		protected object StyleReportTable => styleReportTable;

		/// <summary>
		/// Builds the complete document model. The ADM_REPORTDOCUMENTCONTENT flags in Content
		/// decide which optional parts are added. chartLog stays null unless a chart is actually
		/// inserted.
		/// </summary>
		protected object CreateMigraDocDocument(AdmReportDocument.GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			chartLog = null;
			string title = context.DocumentTitle;
			string description = context.DocumentDescription;

			MigraDoc.Document mdoc = new MigraDoc.Document
			{
				Info = new MigraDoc.DocumentInfo
				{
					Title = title,
					Author = AdaxesEnvironment.ProductName,
					Subject = description,
				},
			};

			// Styles must exist before any content is added, because every later step applies them
			// by name.
			SetupStyles(mdoc);

			MigraDoc.Section section = mdoc.AddSection();

			bool landscape = ADM_DOCUMENTORIENTATION_ENUM.ADM_DOCUMENTORIENTATION_LANDSCAPE == Orientation;

			// The default page setup is cloned and given explicit dimensions for its page format,
			// so that the orientation set next is applied to known sizes. Table widths, however,
			// come from GetPageWidth, not from this setup.
			MigraDoc.PageSetup newSetup = mdoc.DefaultPageSetup.Clone();
			MigraDoc.PageSetup.GetPageSize(newSetup.PageFormat, out MigraDoc.Unit pageWidth, out MigraDoc.Unit pageHeight);
			newSetup.PageWidth = pageWidth;
			newSetup.PageHeight = pageHeight;
			newSetup.Orientation = landscape ? MigraDoc.Orientation.Landscape : MigraDoc.Orientation.Portrait;
			section.PageSetup = newSetup;

			// insert header into section
			byte[] headerImageBytes = GeneralSettings.IsHeaderImageEnabled ? GeneralSettings.HeaderImage : null;
			InsertHeader(section, headerImageBytes);

			// insert text
			{
				MigraDoc.Paragraph para = section.AddParagraph();

				para.Style = styleTitle.Name;
				if (headerImageBytes != null)
					para.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(.2);

				para.AddText(title);
				// A stored color of -1 means "not set". Alpha is forced to 0xff because only the
				// RGB part of the stored ARGB value is used.
				if (GeneralSettings.TitleColor != -1)
				{
					Color titleColor = Color.FromArgb(GeneralSettings.TitleColor);
					para.Format.Font.Color = new MigraDoc.Color(0xff, titleColor.R, titleColor.G, titleColor.B);
				}

				if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_REPORTDESCRIPTION) != 0 && !string.IsNullOrEmpty(description))
				{
					para = section.AddParagraph();
					para.Style = styleDarkGrey.Name;
					para.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(0.35);
					para.AddText(description);
				}

				if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_SCOPEANDPARAMETERS) != 0)
				{
					// The report object and arguments are passed through so parameter values can
					// be resolved and linked in the context of the report or the recipient.
					InsertScopeAndParameters(section, (IAdmObject)context.GetReport(true), context.GetReportArguments(true));
				}

				if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_CHART) != 0)
				{
					IAdmReportChart chart = context.ReportConfiguration.Generator.Chart;
					// A chart is drawn only if it exists, is enabled and has a defined type.
					if (chart != null && chart.Enabled && chart.Type != ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED)
					{
						chartLog = this.InsertChart(section, chart, context.ListItems, context.GetReportArguments(true));
					}
				}

				// This right-aligned small grey paragraph is always added and holds the item count
				// only when that content flag is set, so it also acts as spacing before the items.
				para = section.AddParagraph();
				para.Style = styleLightGreySmall.Name;
				para.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(.4);
				para.Format.SpaceAfter = MigraDoc.Unit.FromCentimeter(.1);
				para.Format.Alignment = MigraDoc.ParagraphAlignment.Right;
				para.Format.LineSpacingRule = MigraDoc.LineSpacingRule.Exactly;

				// Add total list items count
				if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TOTALCOUNT) != 0)
				{
					int totalCount = context.ListItems.GetCount(true);
					string totalCountText = string.Format(CultureInfo.CurrentCulture, Adsi.Resources.ReportStrings.DocumentTotalCountTemplate, totalCount);
					para.AddText(totalCountText);
				}
			}

			// Per-document column settings take precedence over the report generator's columns
			// when UseCustomColumnSettings is on.
			IAdmReportColumns columns = this.UseCustomColumnSettings ? this.Columns : context.ReportConfiguration.Generator.Columns;
			AddReportItems(context.ListItems, columns, section);

			// Footer
			string footerText = GeneralSettings.FooterText;
			if (!string.IsNullOrEmpty(footerText))
			{
				// The footer goes into the primary footer, so it repeats on every page.
				MigraDoc.Paragraph para = section.Footers.Primary.AddParagraph(footerText);
				para.Style = styleFooter.Name;
			}

			return mdoc;
		}

		/// Setup styles.
		private void SetupStyles(MigraDoc.Document document)
		{
			// An empty font setting leaves the built-in Normal font unchanged. All styles below
			// derive from Normal and so inherit the chosen font.
			string fontName = GeneralSettings.FontName;
			if (!string.IsNullOrEmpty(fontName))
			{
				MigraDoc.Style normalStyleCopy = document.Styles["Normal"];
				if (normalStyleCopy != null)
				{
					normalStyleCopy.Font.Name = fontName;
				}
			}

			this.styleTitle = document.Styles.AddStyle("ReportTitle", "Normal");
			styleTitle.Font.Size = 24;

			this.styleLightGrey = document.Styles.AddStyle("LightGreyText", "Normal");
			this.styleLightGrey.Font.Color = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
			this.styleLightGrey.Font.Size = reportTableFontSize;

			// Derives from LightGreyText, so it keeps that color at the smaller 8-point size.
			this.styleLightGreySmall = document.Styles.AddStyle("LightGreyTextSmall", this.styleLightGrey.Name);
			this.styleLightGreySmall.Font.Size = 8;

			this.styleDarkGrey = document.Styles.AddStyle("DarkGreyText", "Normal");
			this.styleDarkGrey.Font.Color = new MigraDoc.Color(DarkGreyColor.R, DarkGreyColor.G, DarkGreyColor.B);
			this.styleDarkGrey.Font.Size = reportTableFontSize;

			this.styleVeryDarkGrey = document.Styles.AddStyle("VeryDarkGreyText", "Normal");
			this.styleVeryDarkGrey.Font.Color = new MigraDoc.Color(VeryDarkGreyColor.R, VeryDarkGreyColor.G, VeryDarkGreyColor.B);
			this.styleVeryDarkGrey.Font.Size = reportTableFontSize;

			this.styleReportTable = document.Styles.AddStyle("Table", "Normal");
			this.styleReportTable.Font.Color = new MigraDoc.Color(DarkGreyColor.R, DarkGreyColor.G, DarkGreyColor.B);
			this.styleReportTable.Font.Size = reportTableFontSize;
			// The table style also sets the font name directly, in addition to inheriting it from
			// Normal.
			this.styleReportTable.Font.Name = fontName;

			this.styleReportTableHeader = document.Styles.AddStyle("TableHeader", "Normal");
			this.styleReportTableHeader.Font.Color = new MigraDoc.Color(DarkGreyColor.R, DarkGreyColor.G, DarkGreyColor.B);
			this.styleReportTableHeader.Font.Size = ReportTableHeaderFontSize;
			this.styleReportTableHeader.Font.Bold = true;

			this.styleReportTableGroup = document.Styles.AddStyle("TableGroup", "Normal");
			this.styleReportTableGroup.Font.Color = new MigraDoc.Color(VeryDarkGreyColor.R, VeryDarkGreyColor.G, VeryDarkGreyColor.B);
			this.styleReportTableGroup.Font.Size = ReportTableHeaderFontSize + 0.5;
			this.styleReportTableGroup.Font.Bold = true;

			this.styleReportMultiTableHeader = document.Styles.AddStyle("MultiTableHeader", "Normal");
			this.styleReportMultiTableHeader.Font.Color = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
			this.styleReportMultiTableHeader.Font.Size = ReportTableHeaderFontSize;
			this.styleReportMultiTableHeader.Font.Bold = true;

			this.styleFooter = document.Styles.AddStyle("DocumentFooter", "Normal");
			this.styleFooter.Font.Color = new MigraDoc.Color(VeryLightGreyColor.R, VeryLightGreyColor.G, VeryLightGreyColor.B);
			this.styleFooter.Font.Size = 7;
		}

		/// <summary>
		/// Writes a predefined object's name, trying progressively simpler sources: the reference's
		/// template text, then the bound object's name, then a name built from its path. If the
		/// reference cannot be turned into a path, the raw identifier is used.
		/// </summary>
		private void InsertObjectName(MigraDoc.Paragraph para, IAdmReportPredefinedObject obj, ClientContext clientContext, bool pipelined)
		{
			// Add object name specified as a predefined object
			if (para == null)
				return;

			if (obj == null || obj.ObjectReference == null)
				return;

			// prefer template if present
			Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference objRef = obj.ObjectReference;

			if (!string.IsNullOrEmpty(objRef.Template))
			{
				para.AddText(objRef.Template);
				return;
			}

			AdsPath path;
			try
			{
				path = AdmObjectReference.ToAdsPath(objRef);
			}
			catch (ArgumentException)
			{
				para.AddText(objRef.Identifier);
				return;
			}

			try
			{
				string[] props = null;
				IAdmObject curObject = AdmObjectBinder.BindToObject(path, clientContext, pipelined, props);

				InsertObjectName(para, curObject);
			}
			catch (COMException)
			{
				string stringPath = ObjectNameHelper.GetObjectName(path, ObjectNameFormattingOptions.None);
				para.AddText(stringPath);
			}
		}

		/// <summary>
		/// Writes the object's name from its path, as a hyperlink when links are enabled and a URL
		/// can be built, otherwise as plain text.
		/// </summary>
		private void InsertObjectName(MigraDoc.Paragraph para, IAdmObject obj)
		{
			// Add object name specified as an object
			if (para == null)
				return;

			if (obj == null)
				return;

			string name = ObjectNameHelper.GetObjectName(obj.ObjectInfo.Path, ObjectNameFormattingOptions.None);

			if (EnableObjectLinks)
			{
				string objUrl = this.BuildObjectUrl(obj);
				if (!string.IsNullOrEmpty(objUrl))
				{
					var hyperlink = para.AddHyperlink(objUrl, MigraDoc.HyperlinkType.Url);
					hyperlink.AddText(name);

					// Links are underlined explicitly here, as with every other hyperlink this
					// class creates.
					hyperlink.Font.Underline = MigraDoc.Underline.Single;
					return;
				}
			}

			para.AddText(name);
		}

		/// <summary>
		/// Writes "Display name: value" for one parameter. The parameter name stands in for a
		/// missing display name, and unknown parameters add nothing.
		/// </summary>
		private void AddParameterInfo(MigraDoc.Paragraph para, string paramName, IAdmReportArguments args, ClientContext clientContext, bool pipelined)
		{
			if (para == null)
				return;

			if (args == null)
				return;

			if (string.IsNullOrEmpty(paramName))
				return;

			IAdmReportParameter param = args.GetParameter(paramName);
			if (param == null)
				return;

			string dispName = param.DisplayName;

			if (string.IsNullOrEmpty(dispName))
				dispName = paramName;

			para.AddText(dispName + ": ");

			AddParameterValue(para, param, args, clientContext, pipelined);
		}

		private void AddParameterValue(MigraDoc.Paragraph para, IAdmReportParameter param, IAdmReportArguments args, ClientContext clientContext, bool pipelined)
		{
			if (para == null)
				return;

			if (param == null)
				return;

			if (args == null)
				return;

			// Each pair holds display text as Key and an optional link as Value.
			List<KeyValuePair<string, string>> values = GetParameterValues(param, args, clientContext, pipelined);
			if (values == null || values.Count == 0)
			{
				// No values at all are shown as the light-grey empty-value text, not as a blank.
				MigraDoc.FormattedText emptyText = para.AddFormattedText(Adsi.Resources.ParameterStrings.EmptyParamValue);
				emptyText.Color = new MigraDoc.Color(LightGreyColor.R, LightGreyColor.G, LightGreyColor.B);
				return;
			}

			for (int iValue = 0; iValue < values.Count; ++iValue)
			{
				// Values are separated by ", "; those with a link become underlined hyperlinks.
				if (iValue > 0)
					para.AddText(", ");

				KeyValuePair<string, string> value = values[iValue];
				string text = value.Key;
				string link = value.Value;

				if (string.IsNullOrEmpty(link))
				{
					para.AddText(text);
					continue;
				}

				// Insert link
				var hyperlink = para.AddHyperlink(link, MigraDoc.HyperlinkType.Url);
				hyperlink.AddText(text);

				hyperlink.Font.Underline = MigraDoc.Underline.Single;
			}
		}

		/// <summary>
		/// Adds one paragraph per value to the cell. Each value's text is resolved, optionally
		/// linked, passed through PreprocessValueText with the cell's usable width, and spaced 0.18
		/// cm from the next value.
		/// </summary>
		private void AddValuesText(MigraDoc.Tables.Cell cell, ColumnInfo columnInfo, object[] values, IAdmSearchResult searchResult, MigraDoc.Unit cellTextWidth, bool bold)
		{
			bool multiValue = values.Length > 1;

			for (int iValue = 0; iValue < values.Length; ++iValue)
			{
				object value = values[iValue];

				MigraDoc.Paragraph para = cell.AddParagraph();

				string text;
				// Binary-syntax values always use display text, even when raw values are
				// requested.
				if (columnInfo.Syntax.IsBinary())
				{
					text = ColumnValueProcessor.GetValueDisplayText(columnInfo, value, ServiceContext.Instance);
				}
				else
				{
					text = UseRawValues ?
						ColumnValueProcessor.GetValueRawText(columnInfo, value, ServiceContext.Instance) :
						ColumnValueProcessor.GetValueDisplayText(columnInfo, value, ServiceContext.Instance);
				}

				MigraDoc.HyperlinkType hyperlinkType = MigraDoc.HyperlinkType.Url;
				// When links are enabled, GetColumnValueUrl sets the hyperlink type through its
				// out parameter. Otherwise the type stays Url and the empty link means plain text.
				string link = EnableObjectLinks ?
					GetColumnValueUrl(columnInfo, value, searchResult, iValue, out hyperlinkType) :
					string.Empty;

				bool hyperlink = !string.IsNullOrEmpty(link);

				text = PreprocessValueText(text, cellTextWidth, hyperlink, bold);
				if (hyperlink)
				{
					// Create link
					var hl = para.AddHyperlink(link, hyperlinkType);
					hl.AddText(text);

					hl.Font.Underline = MigraDoc.Underline.Single;
				}
				else
				{
					// Create plain text
					para.AddText(text);
				}
				// The last value gets no spacing, so a multi-value cell does not end in extra
				// blank space.
				if (multiValue && iValue != (values.Length - 1))
				{
					para.Format.SpaceAfter = MigraDoc.Unit.FromCentimeter(.18);
				}
				if (bold)
					para.Format.Font.Bold = true;
			}
		}

		/// <summary>
		/// Pads an image to a minimum pixel height. An image already taller than the requested
		/// height is returned unchanged. Otherwise the original is drawn at the top of a same-width
		/// transparent canvas of the requested height. For example, 300×40 with height 100 becomes
		/// a 300×100 PNG with the picture in its top 40 rows.
		/// </summary>
		private static byte[] FixImageHeight(byte[] source, int height)
		{
			if (source == null || source.Length == 0)
				return source;

			using (MemoryStream mstreamin = new MemoryStream(source))
			{
				// The Bitmap constructor throws ArgumentException for unreadable image data;
				// InsertHeader catches it and drops the logo.
				using (Image image = new Bitmap(mstreamin))
				{
					if (height < image.Height)
						return source;

					Rectangle origRect = new Rectangle(0, 0, image.Width, image.Height);
					Rectangle newRect = new Rectangle(0, 0, image.Width, height);

					using (Bitmap newImage = new Bitmap(newRect.Width, newRect.Height))
					using (Graphics g = Graphics.FromImage(newImage))
					{
						g.InterpolationMode = InterpolationMode.High;
						// Source and destination rectangles are the same, so the picture is copied
						// at its original size and not scaled.
						g.DrawImage(image, origRect, origRect, GraphicsUnit.Pixel);

						// return the image in the same representation as the image was given (in byte[])
						using (MemoryStream mstreamout = new MemoryStream())
						{
							// The result is always PNG, whatever the input format was, so that the
							// padded area stays transparent.
							newImage.Save(mstreamout, ImageFormat.Png);
							return mstreamout.ToArray();
						}
					}
				}
			}
		}

		/// Adjusts the document's font size based on the number of columns that are to be displayed. The more columns there are, the smaller the font size.
		private void AdjustTableFontSize(int columnCount)
		{
			// Obtained the referenced values by experiment. It was determined how many columns with "the most common values" can be fit onto one page for a given font size.
			MigraDoc.Unit fontSizeDecrement;
			// Example: 12 columns fall into the 10–14 band, so the decrement is 2, giving table
			// text 7 pt and header 6 pt. One to three columns keep the base sizes.
			if (columnCount > 25)
			{
				fontSizeDecrement = 5;
			}
			else if (columnCount >= 20)
			{
				fontSizeDecrement = 4;
			}
			else if (columnCount >= 15)
			{
				fontSizeDecrement = 3;
			}
			else if (columnCount >= 10)
			{
				fontSizeDecrement = 2;
			}
			else if (columnCount >= 4)
			{
				fontSizeDecrement = 1;
			}
			else
			{
				return;
			}

			// Both style fields must already have been created by SetupStyles.
			this.styleReportTable.Font.Size = reportTableFontSize - fontSizeDecrement;
			this.styleReportTableHeader.Font.Size = ReportTableHeaderFontSize - fontSizeDecrement;
		}

		/// <summary>
		/// Returns the fixed usable text width: 16 cm for portrait and 24.7 cm for landscape. Any
		/// value other than landscape is treated as portrait.
		/// </summary>
		private static MigraDoc.Unit GetPageWidth(ADM_DOCUMENTORIENTATION_ENUM orientation)
		{
			return (ADM_DOCUMENTORIENTATION_ENUM.ADM_DOCUMENTORIENTATION_LANDSCAPE != orientation) ?
				(new MigraDoc.Unit(16, MigraDoc.UnitType.Centimeter)) :
				(new MigraDoc.Unit(24.7, MigraDoc.UnitType.Centimeter));
		}

		private static double GetTableColumnWidthWeight(ColumnInfo columnInfo)
		{
			// Only a column whose identifier is "description", ignoring case, gets the wider
			// weight.
			return StringComparer.OrdinalIgnoreCase.Equals(columnInfo.ColumnAsString, "description") ?
				descriptionColumnWidthWeight :
				defaultColumnWidthWeight;
		}

		/// <summary>
		/// Adds the header band, made of an optional logo and an optional generation date. Nothing
		/// is added when neither is enabled.
		/// </summary>
		private void InsertHeader(MigraDoc.Section section, byte[] headerImageBytes)
		{
			bool showDate = (Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_GENERATIONDATE) != 0;

			if (headerImageBytes == null && !showDate)
				// No date or logo are shown - no header is needed
				return;

			// Right is used only until the configured alignment is read; without a logo, the date
			// always goes left.
			ADM_DOCUMENTIMAGEALIGNMENT_ENUM imageAlignment = ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_RIGHT;
			MigraDoc.Unit headerHeight = new MigraDoc.Unit(1.4, MigraDoc.UnitType.Centimeter);

			if (headerImageBytes != null)
			{
				imageAlignment = GeneralSettings.HeaderImageAlignment;

				// Resize image
				try
				{
					// The logo is padded to at least 100 pixels high before it is scaled to the
					// 1.4 cm header height. Short, wide logos are therefore not enlarged to fill
					// that height.
					headerImageBytes = FixImageHeight(headerImageBytes, 100);
				}
				catch (ArgumentException)
				{
					headerImageBytes = null;
				}

				if (headerImageBytes != null)
				{
					MigraDoc.Shapes.Image headerImage = section.AddImage(ToImageSource(GetImageFileName(headerImageBytes)));
					headerImage.Height = headerHeight;
					headerImage.LockAspectRatio = true;
					headerImage.RelativeVertical = MigraDoc.Shapes.RelativeVertical.Line;
					headerImage.RelativeHorizontal = MigraDoc.Shapes.RelativeHorizontal.Margin;
					// The logo floats over the following one-row table (wrap Through, positioned
					// against the margin) instead of pushing it down. The table row only reserves
					// the vertical space.
					headerImage.WrapFormat.Style = MigraDoc.Shapes.WrapStyle.Through;
					switch (imageAlignment)
					{
						case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_LEFT:
							headerImage.Left = MigraDoc.Shapes.ShapePosition.Left;
							break;
						case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_RIGHT:
							headerImage.Left = MigraDoc.Shapes.ShapePosition.Right;
							break;
						case ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_CENTER:
							headerImage.Left = MigraDoc.Shapes.ShapePosition.Center;
							break;
						// Any unrecognised alignment value places the logo on the left.
						default:
							headerImage.Left = MigraDoc.Shapes.ShapePosition.Left;
							break;
					}
				}
			}

			MigraDoc.Tables.Table table = section.AddTable();
			table.Borders.Visible = false;
			table.BottomPadding = MigraDoc.Unit.FromCentimeter(0);
			table.TopPadding = MigraDoc.Unit.FromCentimeter(0);
			table.LeftPadding = MigraDoc.Unit.FromCentimeter(0);
			table.RightPadding = MigraDoc.Unit.FromCentimeter(0);
			table.Rows.VerticalAlignment = MigraDoc.Tables.VerticalAlignment.Center;
			MigraDoc.Tables.Column curColumn = table.AddColumn();
			curColumn.Width = GetPageWidth(Orientation);

			MigraDoc.Tables.Row row = table.AddRow();
			// If logo image is rendered, assign it the row height, otherwise decrease row height
			// a little to allow text to occupy all its cell
			if (headerImageBytes != null)
				row.Height = headerHeight;
			else
				row.Height = headerHeight / 1.5;

			MigraDoc.Tables.Cell cell = row.Cells[0];
			// Reset paragraph format after setting cell margins to 0:
			// it seems to perform padding in addition to margins, although
			// there is no way to set or get these paddings through the object model
			cell.Format.SpaceAfter = 0;

			if (showDate)
			{
				// Show date like "22 December 2020"
				string formattedDate = DateTime.Now.ToString("D", CultureInfo.CurrentCulture);

				// The date sits in a text frame sized to the whole row, so it can be pinned left
				// or right independently of the logo.
				MigraDoc.Shapes.TextFrame datePlaceHolder = cell.AddTextFrame();
				datePlaceHolder.MarginLeft = datePlaceHolder.MarginRight = MigraDoc.Unit.FromCentimeter(0);
				datePlaceHolder.MarginTop = MigraDoc.Unit.FromCentimeter(0);
				datePlaceHolder.MarginBottom = MigraDoc.Unit.FromCentimeter(0);
				datePlaceHolder.MarginLeft = MigraDoc.Unit.FromCentimeter(0);
				datePlaceHolder.MarginRight = MigraDoc.Unit.FromCentimeter(0);
				datePlaceHolder.Width = curColumn.Width;
				datePlaceHolder.Height = row.Height;

				MigraDoc.Paragraph dateParagraph = datePlaceHolder.AddParagraph();
				dateParagraph.Style = styleLightGrey.Name;
				dateParagraph.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(0);
				dateParagraph.Format.SpaceAfter = MigraDoc.Unit.FromCentimeter(0);
				dateParagraph.AddText(formattedDate);

				// The date is placed opposite the logo: a left or centered logo puts the date on
				// the right, and a right logo puts it on the left.
				if (headerImageBytes != null)
				{
					if (imageAlignment == ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_LEFT ||
						imageAlignment == ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_CENTER)
					{
						dateParagraph.Format.Alignment = MigraDoc.ParagraphAlignment.Right;
						datePlaceHolder.Left = MigraDoc.Shapes.ShapePosition.Right;
					}
					else
					{
						dateParagraph.Format.Alignment = MigraDoc.ParagraphAlignment.Left;
						datePlaceHolder.Left = MigraDoc.Shapes.ShapePosition.Left;
					}
				}
				else
				{
					dateParagraph.Format.Alignment = MigraDoc.ParagraphAlignment.Left;
					datePlaceHolder.Left = MigraDoc.Shapes.ShapePosition.Left;
				}
			}
		}

		/// <summary>
		/// Writes a right-aligned block listing the scope base objects and then each report
		/// parameter. It does nothing when there are no scope bases and no parameters.
		/// </summary>
		private void InsertScopeAndParameters(MigraDoc.Section section, IAdmObject reportObj, IAdmReportArguments args)
		{
			IAdmReportScope scope = args.Scope;
			IAdmReportPredefinedObject[] scopeBaseObjs = AdmReportDocument.GetScopeBaseObjects(scope);
			bool showCustomScope = scopeBaseObjs != null && scopeBaseObjs.Length > 0;

			string[] paramNames = args.GetAllParameterNames(true);
			bool showParams = paramNames.Length != 0;

			if (!showCustomScope && !showParams)
				return;

			ClientContext clientContext;
			// Names and parameter values are resolved with the recipient's context when the report
			// has a recipient, otherwise with the report object's own context.
			if (args.Recipient != null)
			{
				clientContext = AdsiHelper.CreateUserClientContext((IAdmObject)args.Recipient);
			}
			else
			{
				clientContext = reportObj.ObjectInfo.ClientContext;
			}

			bool pipelined = reportObj.Pipelined;

			MigraDoc.Paragraph para = section.AddParagraph();
			para.Style = styleVeryDarkGrey.Name;
			para.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(.2);
			para.Format.Alignment = MigraDoc.ParagraphAlignment.Right;

			bool hasScope = false;
			if (showCustomScope)
			{
				string scopeTitle = scope.Title;
				if (string.IsNullOrEmpty(scopeTitle))
					scopeTitle = Adsi.Resources.ReportStrings.ReportDocumentScopeTitle;

				scopeTitle = scopeTitle + ": ";
				MigraDoc.FormattedText scopeText = para.AddFormattedText(scopeTitle);

				// A bold scope label is used only when there are several base objects, which are
				// then listed one per line.
				bool hasMultipleBases = scopeBaseObjs.Length > 1;
				scopeText.Bold = hasMultipleBases;

				for (int iBase = 0; iBase < scopeBaseObjs.Length; ++iBase)
				{
					IAdmReportPredefinedObject curObjInfo = scopeBaseObjs[iBase];
					// Bases whose reference has an empty identifier are skipped, but the comma
					// logic below still counts them by index.
					if (curObjInfo != null && curObjInfo.ObjectReference != null && string.IsNullOrEmpty(curObjInfo.ObjectReference.Identifier))
						// Objects without an identifier are skipped
						continue;

					// A missing reference in a location scope stands for the whole directory, and
					// the "all domains" text is shown instead of a name.
					if ((curObjInfo == null || curObjInfo.ObjectReference == null) && scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION)
						// Whole directory
						para.AddText(Adsi.Resources.ReportStrings.ReportDocumentScopeAllDomains);
					else
						// Object bound from ref
						InsertObjectName(para, curObjInfo, clientContext, pipelined);

					if (iBase != scopeBaseObjs.Length - 1)
					{
						para.AddText(",");
						para.AddLineBreak();
					}
				}

				hasScope = hasMultipleBases;

				// When the scope has a user-configurable include option, its title and on/off
				// state are added on their own line.
				if (AdmReportDocumentExtended.UserCanConfigureScopeIncludeOptions(scope))
				{
					para.AddLineBreak();

					string checkTitle = AdmReportDocumentExtended.GetScopeIncludeOptionsCheckTitle(scope);
					para.AddText(checkTitle + ": ");

					bool check = AdmReportDocumentExtended.GetScopeIncludeOptionsCheckState(scope);
					string checkValueText = AdmParameterDisplayUtils.GetCheckParamValueText(check ? 1 : 0);
					para.AddText(checkValueText);
				}
			}

			if (showParams)
			{
				if (showCustomScope)
				{
					para.AddLineBreak();
				}

				// Multiple bases get an extra blank line before the parameters, matching their
				// bold multi-line layout.
				if (hasScope)
					para.AddLineBreak();

				for (int iParam = 0; iParam < paramNames.Length; ++iParam)
				{
					string paramName = paramNames[iParam];
					AddParameterInfo(para, paramName, args, clientContext, pipelined);

					if (iParam != paramNames.Length - 1)
					{
						para.AddLineBreak();
					}
				}
			}
		}

		/// <returns>Chart errors as a log entry collection, possibly empty, but never null.</returns>
		private IAdmExecutionLogEntryCollection InsertChart(MigraDoc.Section section, IAdmReportChart chart, IAdmListItems reportItems, IAdmReportArguments args)
		{
			// Renders the chart to image bytes and places it at full page width with its aspect
			// ratio locked. The chart's log is returned whether or not an image was produced.
			ReportChartRenderer renderer = CreateChartRenderer();

			// DrawChart receives a fixed 2500 together with 1000 for portrait or 700 for
			// landscape.
			int width = (ADM_DOCUMENTORIENTATION_ENUM.ADM_DOCUMENTORIENTATION_PORTRAIT == Orientation) ?
				1000 : 700;

			byte[] imageBytes = renderer.DrawChart(chart, reportItems, args, 2500, width);
			if (imageBytes != null)
			{
				MigraDoc.Paragraph para = section.AddParagraph();
				para.Format.Alignment = MigraDoc.ParagraphAlignment.Left;
				para.Format.SpaceBefore = MigraDoc.Unit.FromCentimeter(.45);

				MigraDoc.Shapes.Image chartImage = para.AddImage(ToImageSource(GetImageFileName(imageBytes)));

				MigraDoc.Unit pageWidth = GetPageWidth(Orientation);
				chartImage.Width = pageWidth;
				chartImage.LockAspectRatio = true;

				chartImage.RelativeVertical = MigraDoc.Shapes.RelativeVertical.Margin;
				chartImage.RelativeHorizontal = MigraDoc.Shapes.RelativeHorizontal.Margin;
				chartImage.Top = MigraDoc.Shapes.ShapePosition.Top;
				chartImage.Left = MigraDoc.Shapes.ShapePosition.Left;
				// WrapStyle.None keeps the chart out of the text flow, so following content starts
				// below it.
				chartImage.WrapFormat.Style = MigraDoc.Shapes.WrapStyle.None;
			}

			return chart.Log;
		}

		/// <summary>
		/// Applies an item's list style to one cell. Text and background colors of -1 mean "not
		/// set". Bold and italic are only ever turned on, never off.
		/// </summary>
		private static void ApplyItemStyle(MigraDoc.Tables.Cell cell, IAdmSearchResult searchResult)
		{
			if (cell == null)
				// Must have cell
				return;

			if (searchResult == null)
				// Must have search result
				return;

			IAdmListItemStyle objectStyle = AdmReportDocumentExtended.GetItemStyleFromSearchResult(searchResult);
			if (objectStyle == null)
				// No style
				return;

			// Now apply style
			if (objectStyle.TextColor != -1)
			{
				Color color = Color.FromArgb(objectStyle.TextColor);
				// Alpha is forced to 0xff because only the RGB part of the stored value is used.
				cell.Format.Font.Color = new MigraDoc.Color(0xff, color.R, color.G, color.B);
			}

			if (objectStyle.BackgroundColor != -1)
			{
				Color color = Color.FromArgb(objectStyle.BackgroundColor);
				cell.Shading.Color = new MigraDoc.Color(0xff, color.R, color.G, color.B);
			}

			ADM_LISTITEMFONTSTYLES_ENUM fontStyle = objectStyle.FontStyle;
			if ((fontStyle & ADM_LISTITEMFONTSTYLES_ENUM.ADM_LISTITEMFONTSTYLE_BOLD) != 0)
			{
				cell.Format.Font.Bold = true;
			}

			if ((fontStyle & ADM_LISTITEMFONTSTYLES_ENUM.ADM_LISTITEMFONTSTYLE_ITALIC) != 0)
			{
				cell.Format.Font.Italic = true;
			}
		}

		/// <summary>
		/// MigraDocCore takes images as image sources, not as file names: a "base64:" name (the
		/// inline data GetImageFileName gives for PDF) is decoded, any other name is read from its
		/// file.
		/// </summary>
		private static MigraDoc.MigraDoc.DocumentObjectModel.Shapes.ImageSource.IImageSource ToImageSource(string imageFileName)
		{
			const string base64Prefix = "base64:";
			// The prefix test is ordinal and case-sensitive; a null name goes to FromFile.
			if (imageFileName != null && imageFileName.StartsWith(base64Prefix, StringComparison.Ordinal))
			{
				byte[] imageBytes = Convert.FromBase64String(imageFileName.Substring(base64Prefix.Length));
				// Each decoded image gets a fresh GUID name, so separate images never share a name
				// even when their bytes match.
				return MigraDoc.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromBinary(
					Guid.NewGuid().ToString("N"), () => imageBytes, 100);
			}

			return MigraDoc.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(imageFileName, 100);
		}
	}
}
