using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Draws the chart of a report into a PNG image for report documents: a pie or a bar chart of
	/// the chart items' values, horizontal bars for the top records, or the total count alone.
	/// </summary>
	internal class ReportChartRenderer
	{
		private static readonly Color[] palette =
		{
			Color.FromArgb(0x4E, 0x79, 0xA7), Color.FromArgb(0xF2, 0x8E, 0x2B), Color.FromArgb(0xE1, 0x57, 0x59),
			Color.FromArgb(0x76, 0xB7, 0xB2), Color.FromArgb(0x59, 0xA1, 0x4F), Color.FromArgb(0xED, 0xC9, 0x48),
			Color.FromArgb(0xB0, 0x7A, 0xA1), Color.FromArgb(0xFF, 0x9D, 0xA7), Color.FromArgb(0x9C, 0x75, 0x5F),
			Color.FromArgb(0xBA, 0xB0, 0xAC)
		};

		/// <summary>The unit the drawing is done in; with <see cref="GraphicsUnit.Document"/> and 300 dpi a unit is a pixel.</summary>
		public GraphicsUnit GraphicsUnit { get; set; } = GraphicsUnit.Pixel;

		/// <summary>The resolution of the image, in dots per inch.</summary>
		public int ImageResolution { get; set; } = 96;

		public Color ColorBackground { get; set; } = Color.White;

		public Color ColorLabelText { get; set; } = Color.Black;

		public Color ColorValueText { get; set; } = Color.Black;

		public string FontName { get; set; } = "Arial";

		/// <summary>
		/// Whether text is drawn twice over itself, which makes antialiased text darker and
		/// easier to read once the image is scaled down.
		/// </summary>
		public bool DrawTextMultipleTimes { get; set; }

		/// <summary>
		/// Draws the chart of the report items into a PNG image of the given size in pixels; null
		/// when the chart has nothing to show.
		/// </summary>
		public byte[] DrawChart(IAdmReportChart chart, IAdmListItems reportItems, IAdmReportArguments args, int width, int height)
		{
			if (chart == null)
			{
				throw new ArgumentNullException(nameof(chart));
			}
			if (reportItems == null)
			{
				throw new ArgumentNullException(nameof(reportItems));
			}
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentOutOfRangeException(width <= 0 ? nameof(width) : nameof(height));
			}

			var labels = new List<string>();
			var values = new List<double>();
			var colors = new List<Color>();
			bool pie = false;

			if (chart is IAdmReportChartMultiItem multiItemChart)
			{
				pie = chart.Type == ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE;
				IAdmReportChartItem[] items = (multiItemChart as AdmReportChartMultiItem)?.Items ?? Array.Empty<IAdmReportChartItem>();
				int[] itemValues = multiItemChart.CalculateChartItemValues(reportItems, args);
				for (int i = 0; i < items.Length && i < itemValues.Length; i++)
				{
					labels.Add(items[i].Label ?? string.Empty);
					values.Add(itemValues[i]);
					colors.Add(ToColor(items[i].Color, i));
				}
			}
			else if (chart is IAdmReportChartTopRecords topRecordsChart)
			{
				object labelColumn = topRecordsChart.FirstColumn?.Column;
				object valueColumn = topRecordsChart.SortByColumn?.Column;
				// The records come with the first column and the sort column.
				IAdmSearchResult[] records = topRecordsChart.GetRecords(reportItems, null);
				string labelColumnId = labelColumn == null ? null : ReportUtils.GetColumnStringIdentifier(labelColumn);
				string valueColumnId = valueColumn == null ? null : ReportUtils.GetColumnStringIdentifier(valueColumn);
				foreach (IAdmSearchResult record in records ?? Array.Empty<IAdmSearchResult>())
				{
					object value = GetFirstValue(record, valueColumnId);
					labels.Add(Convert.ToString(GetFirstValue(record, labelColumnId) ?? value, CultureInfo.CurrentCulture) ?? string.Empty);
					values.Add(ToNumber(value));
					colors.Add(ToColor(chart.Color, 0));
				}
			}

			// A total count chart (neither items nor top records) shows the count alone, whether
			// or not it is asked to display the count.
			bool totalCountChart = !(chart is IAdmReportChartMultiItem) && !(chart is IAdmReportChartTopRecords);
			string totalText = chart.DisplayTotalCount || totalCountChart
				? reportItems.GetCount(true).ToString("N0", CultureInfo.CurrentCulture)
				: null;
			if (labels.Count == 0 && totalText == null)
			{
				return null;
			}

			using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			{
				bitmap.SetResolution(ImageResolution, ImageResolution);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
					graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
					graphics.Clear(ColorBackground);
					graphics.PageUnit = GraphicsUnit;

					// The drawing area in page units.
					RectangleF area = new RectangleF(0, 0, width * UnitsPerPixel(), height * UnitsPerPixel());
					float fontSize = area.Height / 18f;
					using (var labelFont = new Font(FontName, fontSize, FontStyle.Regular, GraphicsUnit))
					using (var valueFont = new Font(FontName, fontSize, FontStyle.Bold, GraphicsUnit))
					using (var totalFont = new Font(FontName, fontSize * (labels.Count == 0 ? 4f : 1.3f), FontStyle.Bold, GraphicsUnit))
					{
						float margin = fontSize;
						area.Inflate(-margin, -margin);

						if (totalText != null)
						{
							if (labels.Count == 0)
							{
								DrawText(graphics, totalText, totalFont, ColorValueText, area, StringAlignment.Center);
								return ToPng(bitmap);
							}
							RectangleF totalArea = new RectangleF(area.X, area.Y, area.Width, totalFont.GetHeight(graphics) * 1.2f);
							DrawText(graphics, totalText, totalFont, ColorValueText, totalArea, StringAlignment.Near);
							area = RectangleF.FromLTRB(area.Left, totalArea.Bottom, area.Right, area.Bottom);
						}

						if (pie)
						{
							DrawPie(graphics, area, labels, values, colors, labelFont, valueFont);
						}
						else
						{
							DrawBars(graphics, area, labels, values, colors, labelFont, valueFont);
						}
					}
				}
				return ToPng(bitmap);
			}
		}

		private void DrawPie(Graphics graphics, RectangleF area, List<string> labels, List<double> values,
			List<Color> colors, Font labelFont, Font valueFont)
		{
			double total = 0;
			foreach (double value in values)
			{
				total += Math.Max(0, value);
			}

			float diameter = Math.Min(area.Height, area.Width / 2);
			RectangleF pieArea = new RectangleF(area.X, area.Y + (area.Height - diameter) / 2, diameter, diameter);
			float startAngle = -90;
			for (int i = 0; i < values.Count && total > 0; i++)
			{
				float sweep = (float)(Math.Max(0, values[i]) / total * 360);
				if (sweep <= 0)
				{
					continue;
				}
				using (var brush = new SolidBrush(colors[i]))
				{
					graphics.FillPie(brush, pieArea.X, pieArea.Y, pieArea.Width, pieArea.Height, startAngle, sweep);
				}
				startAngle += sweep;
			}

			// The legend: a colour box, the label and the value with its share, one line per item.
			float lineHeight = labelFont.GetHeight(graphics) * 1.4f;
			float legendX = pieArea.Right + labelFont.Size * 2;
			float y = area.Y + Math.Max(0, (area.Height - lineHeight * values.Count) / 2);
			for (int i = 0; i < values.Count; i++, y += lineHeight)
			{
				float box = labelFont.GetHeight(graphics) * 0.8f;
				using (var brush = new SolidBrush(colors[i]))
				{
					graphics.FillRectangle(brush, legendX, y + (lineHeight - box) / 2, box, box);
				}
				string share = total > 0 ? (values[i] / total).ToString("P0", CultureInfo.CurrentCulture) : string.Empty;
				RectangleF textArea = RectangleF.FromLTRB(legendX + box * 1.5f, y, area.Right, y + lineHeight);
				DrawText(graphics, labels[i] + ": " + FormatValue(values[i]) + (share.Length > 0 ? " (" + share + ")" : string.Empty),
					labelFont, ColorLabelText, textArea, StringAlignment.Near);
			}
		}

		/// <summary>Horizontal bars, one line per item: label, bar, value.</summary>
		private void DrawBars(Graphics graphics, RectangleF area, List<string> labels, List<double> values,
			List<Color> colors, Font labelFont, Font valueFont)
		{
			double max = 0;
			foreach (double value in values)
			{
				max = Math.Max(max, value);
			}

			float lineHeight = Math.Min(area.Height / Math.Max(1, values.Count), labelFont.GetHeight(graphics) * 2.2f);
			float labelWidth = area.Width * 0.3f;
			float valueWidth = area.Width * 0.12f;
			float barAreaWidth = area.Width - labelWidth - valueWidth;
			for (int i = 0; i < values.Count; i++)
			{
				float y = area.Y + i * lineHeight;
				DrawText(graphics, labels[i], labelFont, ColorLabelText,
					new RectangleF(area.X, y, labelWidth - labelFont.Size, lineHeight), StringAlignment.Far);

				float barWidth = max > 0 ? (float)(Math.Max(0, values[i]) / max * barAreaWidth) : 0;
				if (barWidth > 0)
				{
					using (var brush = new SolidBrush(colors[i]))
					{
						graphics.FillRectangle(brush, area.X + labelWidth, y + lineHeight * 0.15f, barWidth, lineHeight * 0.7f);
					}
				}
				DrawText(graphics, FormatValue(values[i]), valueFont, ColorValueText,
					new RectangleF(area.X + labelWidth + barWidth + labelFont.Size / 2, y, valueWidth + barAreaWidth - barWidth, lineHeight),
					StringAlignment.Near);
			}
		}

		private void DrawText(Graphics graphics, string text, Font font, Color color, RectangleF area, StringAlignment alignment)
		{
			using (var brush = new SolidBrush(color))
			using (var format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
			{
				format.FormatFlags |= StringFormatFlags.NoWrap;
				graphics.DrawString(text, font, brush, area, format);
				if (DrawTextMultipleTimes)
				{
					graphics.DrawString(text, font, brush, area, format);
				}
			}
		}

		/// <summary>How many page units of <see cref="GraphicsUnit"/> one pixel of the image spans.</summary>
		private float UnitsPerPixel()
		{
			float dpi = ImageResolution > 0 ? ImageResolution : 96;
			switch (GraphicsUnit)
			{
				case GraphicsUnit.Document:
					return 300f / dpi;
				case GraphicsUnit.Inch:
					return 1f / dpi;
				case GraphicsUnit.Millimeter:
					return 25.4f / dpi;
				case GraphicsUnit.Point:
					return 72f / dpi;
				case GraphicsUnit.Display:
					return 100f / dpi;
				default:
					return 1f;
			}
		}

		private static byte[] ToPng(Bitmap bitmap)
		{
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>A chart colour (RGB; -1 for none) or the palette's colour for the item's place.</summary>
		private static Color ToColor(int color, int index)
		{
			if (color == -1)
			{
				return palette[index % palette.Length];
			}
			return Color.FromArgb(255, Color.FromArgb(color));
		}

		private static object GetFirstValue(IAdmSearchResult record, string columnId)
		{
			if (record == null || string.IsNullOrEmpty(columnId) || !record.ContainsProperty(columnId))
			{
				return null;
			}
			object[] values = record.GetPropertyByName(columnId).Values as object[];
			return values != null && values.Length > 0 ? values[0] : null;
		}

		/// <summary>A numeric value as a number; any other value (dates, text) counts as 0.</summary>
		private static double ToNumber(object value)
		{
			switch (value)
			{
				case null:
					return 0;
				case bool _:
				case DateTime _:
				case string _:
					return 0;
				case IConvertible convertible:
					try
					{
						return convertible.ToDouble(CultureInfo.InvariantCulture);
					}
					catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
					{
						return 0;
					}
				default:
					return 0;
			}
		}

		private static string FormatValue(double value)
		{
			return value == Math.Floor(value)
				? value.ToString("N0", CultureInfo.CurrentCulture)
				: value.ToString("N2", CultureInfo.CurrentCulture);
		}
	}
}
