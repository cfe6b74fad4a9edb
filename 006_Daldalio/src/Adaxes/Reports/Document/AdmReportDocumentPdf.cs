/*
 * Renders a report to PDF bytes: the base class builds a MigraDoc document, which
 * PdfDocumentRenderer lays out and saves into a memory stream. While that document is being built,
 * a throwaway XGraphics is kept in a field so the text helpers can measure cell text in the report
 * table font. When the url flag is set, text too wide for its cell is cut and ends with an
 * ellipsis; other text gets soft hyphens inside long unbroken words so it can wrap. Images are
 * passed inline as base64 rather than written to files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Document
{
	[ComVisible(true)]
	public class AdmReportDocumentPdf : AdmReportDocumentMigraDoc
	{
		#region XGraphics object management

		/// <summary>
		/// Holds a graphics object only while CreateMigraDocDocument runs; the measuring helpers
		/// below read it, and outside that window it is null or refers to the disposed instance.
		/// </summary>
		private XGraphics xGraphics;
		/// <summary>
		/// Created lazily by GetCellFont and kept for the life of this object, one regular and one
		/// bold.
		/// </summary>
		private XFont cellFont;
		private XFont cellFontBold;

		#endregion XGraphics object management

		public AdmReportDocumentPdf(IAdmReport report)
			: base(ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF, report)
		{}

		#region Generate MigraDoc document

		protected override byte[] CreateDocumentCore(GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			MigraDocCore.DocumentObjectModel.Document document;
			// The field must be assigned before CreateMigraDocDocument, because measuring helpers
			// called while the document is built read it.
			using (XGraphics graphics = CreateXGraphics())
			{
				// PdfSharp's XGraphics is not thread safe, every time the document is created we will need
				// a separate XGraphics instance
				this.xGraphics = graphics;
				document = (MigraDocCore.DocumentObjectModel.Document)CreateMigraDocDocument(context, out chartLog);
			}

			// Layout and rendering run after the using block has ended, so they do not rely on
			// xGraphics.
			PdfDocumentRenderer renderer = new PdfDocumentRenderer();
			renderer.Document = document;
			renderer.RenderDocument();
			using (MemoryStream ms = new MemoryStream())
			{
				// False keeps the stream open; it is then rewound so the whole PDF can be copied
				// into an array sized by its length.
				renderer.Save(ms, false);
				byte[] dataBytes = new byte[ms.Length];
				ms.Seek(0, SeekOrigin.Begin);
				ms.Flush();
				ms.Read(dataBytes, 0, (Int32)ms.Length);

				return dataBytes;
			}
		}

		#endregion Generate MigraDoc document

		/// <summary>
		/// The image travels inline as a base64 source string, so unlike the RTF output no
		/// temporary file is written.
		/// </summary>
		internal override string GetImageFileName(byte[] imageBytes)
		{
			return "base64:" + Convert.ToBase64String(imageBytes);
		}

		/// <summary>
		/// The object argument must hold a MigraDoc Unit; url text is cut to fit, and other text
		/// only gets wrap points.
		/// </summary>
		internal override string PreprocessValueText(string text, Object maxWidthObj, Boolean url, Boolean bold)
		{
			Unit maxWidth = ((Unit)maxWidthObj);
			return url ? CutTextToFitCell(text, maxWidth, bold) : AddSoftBreaks(text, maxWidth, bold);
		}

		internal override Object GetTableRowHeight()
		{
			return MultipleTables ? Unit.FromCentimeter(1.0) : Unit.FromCentimeter(0.9);
		}

		/// <summary>
		/// The dummy document is disposed on return; within this class the graphics object is used
		/// only for MeasureString calls.
		/// </summary>
		private static XGraphics CreateXGraphics()
		{
			using (PdfDocument dummyDocument = new PdfDocument())
			{
				PdfPage page = dummyDocument.AddPage();
				return XGraphics.FromPdfPage(page);
			}
		}

		#region Work with long values (needed only for PDF and HTML)

		private String CutTextToFitCell(String text, Unit maxWidth, Boolean bold)
		{
			// Null, empty and one-character text come back unchanged.
			if (String.IsNullOrEmpty(text) || text.Length == 1)
			{
				return text;
			}

			XFont font = GetCellFont(bold);

			const String ellipsis = "…";
			if (xGraphics.MeasureString(text, font).Width > maxWidth)
			{
				// Because TooWide ignores strings of 12 characters or fewer, no break can happen
				// before i reaches 12. Example: a 40-character value whose 20-character prefix
				// plus ellipsis is the first to measure too wide returns those 20 characters plus
				// the ellipsis; if no prefix qualifies, the loop stops at Length - 1 and the last
				// character is replaced by the ellipsis.
				int i = 1;
				for (; i < text.Length - 1; i++)   //keeping first letter and leaving space for ellipsis
				{
					if (TooWide(text.Substring(0, i) + ellipsis, maxWidth, font))
					{
						break;
					}
				}

				return text.Substring(0, i) + ellipsis;
			}

			return text;
		}

		private Boolean TooWide(String word, Unit width, XFont font)
		{
			// Strings of 12 characters or fewer count as fitting and are never measured.
			return (word.Length > 12) && (xGraphics.MeasureString(word, font).Width > width);
		}

		private String AddSoftBreaks(String text, Unit maxWidth, Boolean bold)
		{
			XFont font = GetCellFont(bold);

			// look for the long words (without any spaces)
			IEnumerable<String> longWords =
				from s in text.Split(" ".ToCharArray()).Distinct()
				where TooWide(s, maxWidth, font)
				select s;

			StringBuilder sb = new StringBuilder(text);
			foreach (String word in longWords)
			{
				String softenedWord = AddSoftBreaks(word);
				sb.Replace(word, softenedWord);
			}

			return sb.ToString();
		}

		private static String AddSoftBreaks(String word)
		{
			//insert soft break after every ten symbols
			StringBuilder sb = new StringBuilder(word.Length * 2);
			// Example: a 25-character word becomes 10 characters, SHY, 10 characters, SHY, 5
			// characters; no hyphen follows the last chunk, so a word of 10 or fewer characters
			// comes back unchanged.
			for (int i = 0; i < word.Length; i += 10)
			{
				sb.Append(word.Substring(i, Math.Min(10, word.Length - i)));
				if (i + 10 < word.Length)
				{
					sb.Append('\u00AD'); //SOFT HYPHEN (SHY)	U+00AD
				}
			}
			return sb.ToString();
		}

		private XFont GetCellFont(Boolean bold)
		{
			// Font name and size are read from the report table style only on first use, so later
			// style changes do not reach the cached fonts.
			Style style = (Style)StyleReportTable;
			if (bold)
			{
				if (cellFontBold == null)
				{
					cellFontBold = new XFont(style.Font.Name, style.Font.Size.Point, XFontStyleEx.Bold);
				}

				return cellFontBold;
			}

			if (cellFont == null)
			{
				cellFont = new XFont(style.Font.Name, style.Font.Size.Point);
			}

			return cellFont;
		}

		#endregion Work with long values (needed only for PDF and HTML)
	}
}
