/*
 * Builds a report as a single UTF-8 HTML page held in one StringBuilder. CreateDocumentCore
 * appends the head, body style, optional header image and title. Where the Content flags allow it,
 * the description, scope and parameters, chart and total count follow. It then passes the builder
 * to AddReportItems and ends with the footer. The item-writing overrides expect their section
 * object to be a StringBuilder and cast it through GetSection. Text and links go through Encode,
 * colours through ToHtmlColor, and images, including the chart drawn by ReportChartRenderer, are
 * embedded as base64 data URIs by GetImageFileName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Reports.Charts;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Reports.Document
{
	/// <summary>
	/// Represents a report document class that generates the report as a single HTML page (the
	/// form a report takes in the body of a report e-mail). The page holds the same parts as the
	/// PDF document: header image, title, description, scope and parameters, chart, total count,
	/// the result items and the footer; images are embedded as data URIs.
	/// </summary>
	[ComVisible(true)]
	public class AdmReportDocumentHtml : AdmReportDocumentExtended
	{
		public AdmReportDocumentHtml(IAdmReport report)
			: base(ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML, report)
		{}

		#region Generate HTML document

		protected override byte[] CreateDocumentCore(GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// chartLog stays null unless an enabled chart of a defined type is inserted; in that
			// case it is the chart's log after drawing.
			chartLog = null;
			string title = context.DocumentTitle;
			string description = context.DocumentDescription;

			var html = new StringBuilder();
			html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
				.Append(Encode(title))
				.Append("</title></head>");

			// An empty font setting falls back to a generic font stack; a configured name is
			// HTML-encoded because it is placed inside the style attribute.
			string fontName = GeneralSettings.FontName;
			html.Append("<body style=\"font-family:")
				.Append(Encode(string.IsNullOrEmpty(fontName) ? "Segoe UI, Arial, sans-serif" : fontName))
				.Append(";font-size:10pt;color:")
				.Append(ToHtmlColor(VeryDarkGreyColor))
				.Append("\">");

			// The header image needs both the enabled flag and non-empty bytes, so an enabled but
			// empty image writes no img tag.
			byte[] headerImageBytes = GeneralSettings.IsHeaderImageEnabled ? GeneralSettings.HeaderImage : null;
			if (headerImageBytes != null && headerImageBytes.Length > 0)
			{
				html.Append("<div><img alt=\"\" src=\"").Append(GetImageFileName(headerImageBytes)).Append("\"></div>");
			}

			// A TitleColor of -1 means no custom colour; other values are ARGB, shown opaque.
			string titleColor = GeneralSettings.TitleColor != -1
				? ToHtmlColor(Color.FromArgb(GeneralSettings.TitleColor))
				: ToHtmlColor(DarkGreyColor);
			html.Append("<h1 style=\"font-size:16pt;font-weight:normal;color:").Append(titleColor).Append("\">")
				.Append(Encode(title))
				.Append("</h1>");

			// Content is a bit mask, so each optional part is tested on its own flag and any
			// combination of parts can appear.
			if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_REPORTDESCRIPTION) != 0 && !string.IsNullOrEmpty(description))
			{
				html.Append("<p style=\"color:").Append(ToHtmlColor(DarkGreyColor)).Append("\">")
					.Append(Encode(description))
					.Append("</p>");
			}

			if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_SCOPEANDPARAMETERS) != 0)
			{
				InsertScopeAndParameters(html, (IAdmObject)context.GetReport(true), context.GetReportArguments(true));
			}

			if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_CHART) != 0)
			{
				// The chart always comes from the report's generator configuration, even when the
				// document uses custom columns.
				IAdmReportChart chart = context.ReportConfiguration.Generator.Chart;
				if (chart != null && chart.Enabled && chart.Type != ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED)
				{
					chartLog = InsertChart(html, chart, context.ListItems, context.GetReportArguments(true));
				}
			}

			if ((Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TOTALCOUNT) != 0)
			{
				int totalCount = context.ListItems.GetCount(true);
				// The count is put into the resource template with the current culture and is
				// encoded only after formatting.
				html.Append("<p style=\"text-align:right;font-size:8pt;color:").Append(ToHtmlColor(LightGreyColor)).Append("\">")
					.Append(Encode(string.Format(CultureInfo.CurrentCulture, Adsi.Resources.ReportStrings.DocumentTotalCountTemplate, totalCount)))
					.Append("</p>");
			}

			// Custom column settings on this document take precedence over the generator's columns
			// when UseCustomColumnSettings is set.
			IAdmReportColumns columns = this.UseCustomColumnSettings ? this.Columns : context.ReportConfiguration.Generator.Columns;
			AddReportItems(context.ListItems, columns, html);

			string footerText = GeneralSettings.FooterText;
			if (!string.IsNullOrEmpty(footerText))
			{
				html.Append("<p style=\"font-size:8pt;color:").Append(ToHtmlColor(LightGreyColor)).Append("\">")
					.Append(Encode(footerText))
					.Append("</p>");
			}

			html.Append("</body></html>");
			// The bytes are UTF-8 to match the meta charset written in the head; GetBytes adds no
			// byte order mark.
			return Encoding.UTF8.GetBytes(html.ToString());
		}

		#endregion Generate HTML document

		internal override void AddNoItemsText(object sectionObj)
		{
			StringBuilder html = GetSection(sectionObj);
			html.Append("<p style=\"text-align:center;padding:2em 0;border-top:1px solid ")
				.Append(ToHtmlColor(LightGreyColor)).Append(";color:").Append(ToHtmlColor(LightGreyColor)).Append("\">")
				.Append(Encode(Adsi.Resources.ReportStrings.ReportDocumentNoItems))
				.Append("</p>");
		}

		/// <summary>
		/// Writes one table for all items with a header row, optional group rows, and one row per
		/// item.
		/// </summary>
		internal override void AddItemsSingleTable(object sectionObj, IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos, string sortByColumnId, bool sortDescending, string groupByColumnId)
		{
			StringBuilder html = GetSection(sectionObj);
			int columnCount = tableColumnInfos.Length;
			int nameColumnIndex = GetNameColumnIndex(tableColumnInfos);

			html.Append("<table style=\"border-collapse:collapse;width:100%;font-size:9pt\">");

			// Header row; the sort column carries an arrow for its direction.
			html.Append("<tr>");
			for (int i = 0; i < columnCount; ++i)
			{
				// The name column's header spans two cells, because each item row puts an image
				// cell before the name values.
				html.Append("<th style=\"text-align:left;padding:3px;border-top:1px solid ")
					.Append(ToHtmlColor(DarkGreyColor)).Append(";border-bottom:1px solid ").Append(ToHtmlColor(DarkGreyColor))
					.Append(";color:").Append(ToHtmlColor(DarkGreyColor)).Append("\"")
					.Append(i == nameColumnIndex ? " colspan=\"2\"" : string.Empty)
					.Append(">")
					.Append(Encode(GetColumnTitle(tableColumnInfos[i], true)));
				// The sort arrow is matched by column string identifier with case ignored;
				// descending gets the down arrow and ascending the up arrow.
				if (!string.IsNullOrEmpty(sortByColumnId) && tableColumnInfos[i].Column != null &&
					StringComparer.OrdinalIgnoreCase.Equals(ReportUtils.GetColumnStringIdentifier(tableColumnInfos[i].Column), sortByColumnId))
				{
					html.Append("<span style=\"font-weight:normal;color:").Append(ToHtmlColor(VeryLightGreyColor)).Append("\"> ")
						.Append(sortDescending ? "&#8595;" : "&#8593;")
						.Append("</span>");
				}
				html.Append("</th>");
			}
			html.Append("</tr>");

			// Counts the extra image cell. For example, 4 columns with a name column give 5, which
			// is the colspan of a group row.
			int tableColumnCount = nameColumnIndex >= 0 ? columnCount + 1 : columnCount;
			foreach (IAdmSearchResult searchResult in itemValues)
			{
				// Null entries are skipped and produce no row.
				if (searchResult == null)
				{
					continue;
				}

				html.Append("<tr>");
				// Group rows are recognised only when a group-by column is set; otherwise every
				// entry is written as an item row.
				if (!string.IsNullOrEmpty(groupByColumnId) && IsGroupNameSearchResult(searchResult))
				{
					html.Append("<td colspan=\"").Append(tableColumnCount.ToString(CultureInfo.InvariantCulture))
						.Append("\" style=\"padding:6px 3px 3px 3px;font-weight:bold;border-bottom:1px solid ")
						.Append(ToHtmlColor(LightGreyColor)).Append("\">")
						.Append(Encode(GetGroupNameFromSearchResult(searchResult)))
						.Append("</td>");
				}
				else
				{
					for (int iColumn = 0; iColumn < columnCount; ++iColumn)
					{
						if (iColumn == nameColumnIndex)
						{
							// The image cell goes directly before the name column's values, in
							// line with the two-cell header.
							AppendImageCell(html, searchResult);
						}
						AppendValuesCell(html, tableColumnInfos[iColumn], searchResult);
					}
				}
				html.Append("</tr>");
			}

			html.Append("</table>");
		}

		/// <summary>
		/// Writes one small table per item; group entries become h2 headings between the tables.
		/// </summary>
		internal override void AddItemsMultipleTables(object sectionObj, IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos, string groupByColumnId)
		{
			StringBuilder html = GetSection(sectionObj);
			int nameColumnIndex = GetNameColumnIndex(tableColumnInfos);

			// One small table per item: the name (with the image) as its heading, then one row per
			// other column with the column title and the values.
			foreach (IAdmSearchResult searchResult in itemValues)
			{
				if (searchResult == null)
				{
					continue;
				}

				if (!string.IsNullOrEmpty(groupByColumnId) && IsGroupNameSearchResult(searchResult))
				{
					html.Append("<h2 style=\"font-size:11pt;border-bottom:1px solid ").Append(ToHtmlColor(LightGreyColor)).Append("\">")
						.Append(Encode(GetGroupNameFromSearchResult(searchResult)))
						.Append("</h2>");
					continue;
				}

				html.Append("<table style=\"border-collapse:collapse;width:100%;font-size:9pt;margin-bottom:12px;border-top:1px solid ")
					.Append(ToHtmlColor(DarkGreyColor)).Append("\">");
				// The name row comes first, with the image; the loop below then skips the name
				// column so it is not written twice.
				if (nameColumnIndex >= 0)
				{
					html.Append("<tr>");
					AppendImageCell(html, searchResult);
					AppendValuesCell(html, tableColumnInfos[nameColumnIndex], searchResult);
					html.Append("</tr>");
				}

				for (int i = 0; i < tableColumnInfos.Length; ++i)
				{
					if (i == nameColumnIndex)
					{
						continue;
					}

					html.Append("<tr><td style=\"padding:3px;color:").Append(ToHtmlColor(DarkGreyColor)).Append("\">")
						.Append(Encode(GetColumnTitle(tableColumnInfos[i], true)))
						.Append("</td>");
					AppendValuesCell(html, tableColumnInfos[i], searchResult);
					html.Append("</tr>");
				}
				html.Append("</table>");
			}
		}

		/// <summary>
		/// Images are embedded in the page as data URIs, so no file is created.
		/// </summary>
		internal override string GetImageFileName(byte[] imageBytes)
		{
			// Empty or null bytes give an empty string, so the callers check the bytes before
			// writing an img tag.
			if (imageBytes == null || imageBytes.Length == 0)
			{
				return string.Empty;
			}

			return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
		}

		private void AppendImageCell(StringBuilder html, IAdmSearchResult searchResult)
		{
			html.Append("<td style=\"padding:3px;width:20px\">");
			// The cell is written even without an image, so the item's cells stay aligned under
			// the header.
			if (ObjectNeedsImage(searchResult))
			{
				string image = GetUserImageFileName(searchResult);
				if (!string.IsNullOrEmpty(image))
				{
					html.Append("<img alt=\"\" width=\"16\" height=\"16\" src=\"").Append(image).Append("\">");
				}
			}
			html.Append("</td>");
		}

		private void AppendValuesCell(StringBuilder html, ColumnInfo columnInfo, IAdmSearchResult searchResult)
		{
			html.Append("<td style=\"padding:3px;vertical-align:top;border-bottom:1px solid ")
				.Append(ToHtmlColor(ChartBackgroundColor)).Append("\">");

			object[] values = ExtractColumnValues(searchResult, columnInfo, UseRawValues, UseRawValues);
			if (values != null)
			{
				for (int iValue = 0; iValue < values.Length; ++iValue)
				{
					object value = values[iValue];
					string text;
					// Binary columns always use display text, even when UseRawValues asks for raw
					// text.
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

					// Multi-valued columns put each value on its own line inside one cell.
					if (iValue > 0)
					{
						html.Append("<br>");
					}

					// When links are off, or no URL is returned, AppendText writes the value as
					// plain text.
					string link = EnableObjectLinks ?
						GetColumnValueUrl(columnInfo, value, searchResult, iValue, out _) :
						string.Empty;
					AppendText(html, text, link);
				}
			}

			html.Append("</td>");
		}

		private void InsertScopeAndParameters(StringBuilder html, IAdmObject reportObj, IAdmReportArguments args)
		{
			// Nothing is written unless there is at least one scope base object or one parameter.
			IAdmReportScope scope = args.Scope;
			IAdmReportPredefinedObject[] scopeBaseObjs = GetScopeBaseObjects(scope);
			bool showCustomScope = scopeBaseObjs != null && scopeBaseObjs.Length > 0;

			string[] paramNames = args.GetAllParameterNames(true);
			bool showParams = paramNames.Length != 0;

			if (!showCustomScope && !showParams)
			{
				return;
			}

			// Object names and parameter values are read as the recipient sees them when there is
			// a recipient.
			ClientContext clientContext = args.Recipient != null
				? AdsiHelper.CreateUserClientContext((IAdmObject)args.Recipient)
				: reportObj.ObjectInfo.ClientContext;
			// The pipelined flag is passed on to object binding for scope objects and parameter
			// values.
			bool pipelined = reportObj.Pipelined;

			html.Append("<p style=\"text-align:right;color:").Append(ToHtmlColor(VeryDarkGreyColor)).Append("\">");

			if (showCustomScope)
			{
				string scopeTitle = scope.Title;
				if (string.IsNullOrEmpty(scopeTitle))
				{
					scopeTitle = Adsi.Resources.ReportStrings.ReportDocumentScopeTitle;
				}
				html.Append(Encode(scopeTitle + ": "));

				for (int iBase = 0; iBase < scopeBaseObjs.Length; ++iBase)
				{
					IAdmReportPredefinedObject curObjInfo = scopeBaseObjs[iBase];
					// A base object with an empty identifier is skipped.
					if (curObjInfo != null && curObjInfo.ObjectReference != null && string.IsNullOrEmpty(curObjInfo.ObjectReference.Identifier))
					{
						continue;
					}

					// A null entry in a location scope stands for all domains.
					if ((curObjInfo == null || curObjInfo.ObjectReference == null) && scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION)
					{
						html.Append(Encode(Adsi.Resources.ReportStrings.ReportDocumentScopeAllDomains));
					}
					else
					{
						InsertObjectName(html, curObjInfo, clientContext, pipelined);
					}

					// The separator goes between entries by index, so none follows the last entry.
					if (iBase != scopeBaseObjs.Length - 1)
					{
						html.Append(",<br>");
					}
				}

				// The include-options line is added only when the user can configure those options
				// for this scope.
				if (UserCanConfigureScopeIncludeOptions(scope))
				{
					html.Append("<br>")
						.Append(Encode(GetScopeIncludeOptionsCheckTitle(scope) + ": "))
						.Append(Encode(AdmParameterDisplayUtils.GetCheckParamValueText(GetScopeIncludeOptionsCheckState(scope) ? 1 : 0)));
				}
			}

			for (int iParam = 0; iParam < paramNames.Length; ++iParam)
			{
				// Puts a line break before each parameter, except the first one when no scope text
				// came before it.
				if (showCustomScope || iParam > 0)
				{
					html.Append("<br>");
				}

				IAdmReportParameter param = args.GetParameter(paramNames[iParam]);
				if (param == null)
				{
					continue;
				}

				// Falls back to the parameter's name when it has no display name.
				string dispName = string.IsNullOrEmpty(param.DisplayName) ? paramNames[iParam] : param.DisplayName;
				html.Append(Encode(dispName + ": "));

				List<KeyValuePair<string, string>> values = GetParameterValues(param, args, clientContext, pipelined);
				// A parameter with no values shows the grey empty-value text instead of a blank.
				if (values == null || values.Count == 0)
				{
					html.Append("<span style=\"color:").Append(ToHtmlColor(LightGreyColor)).Append("\">")
						.Append(Encode(Adsi.Resources.ParameterStrings.EmptyParamValue))
						.Append("</span>");
					continue;
				}

				for (int iValue = 0; iValue < values.Count; ++iValue)
				{
					if (iValue > 0)
					{
						html.Append(", ");
					}
					// Each pair's key is the shown text and its value is the link; an empty link
					// gives plain text.
					AppendText(html, values[iValue].Key, values[iValue].Value);
				}
			}

			html.Append("</p>");
		}

		/// <summary>
		/// A template is written as it is; a reference that can't be bound gives its path's name.
		/// </summary>
		private void InsertObjectName(StringBuilder html, IAdmReportPredefinedObject obj, ClientContext clientContext, bool pipelined)
		{
			// A null object or reference writes nothing here.
			if (obj == null || obj.ObjectReference == null)
			{
				return;
			}

			Interop.Adsi.IAdmObjectReference objRef = obj.ObjectReference;
			// A template is written as it is and never bound.
			if (!string.IsNullOrEmpty(objRef.Template))
			{
				html.Append(Encode(objRef.Template));
				return;
			}

			AdsPath path;
			try
			{
				// A reference that can't be turned into a path falls back to its raw identifier.
				path = AdmObjectReference.ToAdsPath(objRef);
			}
			catch (ArgumentException)
			{
				html.Append(Encode(objRef.Identifier));
				return;
			}

			try
			{
				// Binding uses the recipient's or the report's client context, so the name is read
				// with that context.
				IAdmObject curObject = AdmObjectBinder.BindToObject(path, clientContext, pipelined, null);
				string name = ObjectNameHelper.GetObjectName(curObject.ObjectInfo.Path, ObjectNameFormattingOptions.None);
				AppendText(html, name, EnableObjectLinks ? BuildObjectUrl(curObject) : null);
			}
			catch (COMException)
			{
				// When binding fails, the name is taken from the path and shown without a link.
				html.Append(Encode(ObjectNameHelper.GetObjectName(path, ObjectNameFormattingOptions.None)));
			}
		}

		private IAdmExecutionLogEntryCollection InsertChart(StringBuilder html, IAdmReportChart chart, Interop.Adsi.ListItems.IAdmListItems reportItems, IAdmReportArguments args)
		{
			ReportChartRenderer renderer = CreateChartRenderer();
			// The chart is drawn at 2500 by 1000 pixels and scaled down in the page by max-width;
			// a null result means there is nothing to show, so no div is written.
			byte[] imageBytes = renderer.DrawChart(chart, reportItems, args, 2500, 1000);
			if (imageBytes != null)
			{
				html.Append("<div style=\"margin-top:12px\"><img alt=\"\" style=\"max-width:100%\" src=\"")
					.Append(GetImageFileName(imageBytes))
					.Append("\"></div>");
			}

			// The chart's log is returned even when no image was produced.
			return chart.Log;
		}

		private static void AppendText(StringBuilder html, string text, string link)
		{
			if (string.IsNullOrEmpty(link))
			{
				html.Append(Encode(text));
				return;
			}

			// Both the link and the text are HTML-encoded, so quotes and ampersands in a URL
			// cannot break the href attribute.
			html.Append("<a href=\"").Append(Encode(link)).Append("\">").Append(Encode(text)).Append("</a>");
		}

		private static StringBuilder GetSection(object sectionObj)
		{
			// The section object has to be a StringBuilder: null throws ArgumentNullException and
			// any other type throws InvalidCastException.
			if (sectionObj == null)
			{
				throw new ArgumentNullException("sectionObj");
			}

			StringBuilder html = sectionObj as StringBuilder;
			if (html == null)
			{
				throw new InvalidCastException();
			}

			return html;
		}

		private static string Encode(string text)
		{
			// Null is encoded as an empty string, so callers can pass missing text directly.
			return WebUtility.HtmlEncode(text ?? string.Empty);
		}

		private static string ToHtmlColor(Color color)
		{
			// Alpha is dropped. For example, a colour with alpha 128 and RGB 255, 0, 0 becomes
			// "#FF0000".
			return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}
	}
}
