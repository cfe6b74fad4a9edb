/*
 * Renders a report to RTF bytes: the base class builds the MigraDoc document, and
 * RtfDocumentRenderer writes it into a memory stream that is then copied to an array. Unlike the
 * PDF variant it measures nothing, so cell text passes through untouched and no XGraphics is
 * created. Images are written as files in a temporary application data directory, and their full
 * paths are returned as image file names.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using MigraDoc.RtfRendering;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Document
{
	[ComVisible(true)]
	public class AdmReportDocumentRtf : AdmReportDocumentMigraDoc
	{
		#region Constructor

		public AdmReportDocumentRtf(IAdmReport report)
			: base(ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF, report)
		{}

		#endregion Constructor

		#region Generate MigraDoc document

		protected override byte[] CreateDocumentCore(GenerateDocumentContext context, out IAdmExecutionLogEntryCollection chartLog)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			MigraDocCore.DocumentObjectModel.Document document = (MigraDocCore.DocumentObjectModel.Document)CreateMigraDocDocument(context, out chartLog);

			RtfDocumentRenderer renderer = new RtfDocumentRenderer();
			using (MemoryStream ms = new MemoryStream())
			{
				// The stream is rewound after rendering so the whole RTF text can be copied out in
				// a single Read.
				renderer.Render(document, ms, false, String.Empty);
				byte[] dataBytes = new byte[ms.Length];
				ms.Seek(0, SeekOrigin.Begin);
				ms.Flush();
				ms.Read(dataBytes, 0, (Int32)ms.Length);

				return dataBytes;
			}
		}

		#endregion Generate MigraDoc document

		internal override string GetImageFileName(byte[] imageBytes)
		{
			// Null or empty image data yields an empty name, and no file is written.
			if (imageBytes == null || imageBytes.Length == 0)
			{
				return String.Empty;
			}

			String path = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
			String extension = ImageExtensionDetector.GetImageExtension(imageBytes).ToUpperInvariant();
			// A random GUID in N format, 32 hex digits, keeps the names unique; the extension is
			// detected from the image bytes and uppercased.
			String fileName = Guid.NewGuid().ToString("N") + "." + extension;
			String fullFileName = Path.Combine(path, fileName);
			File.WriteAllBytes(fullFileName, imageBytes);
			AddTempFilePath(fullFileName);

			return fullFileName;
		}

		/// <summary>
		/// No measuring is done for RTF, so values are returned as given, without truncation or
		/// soft hyphens.
		/// </summary>
		internal override String PreprocessValueText(String text, Object maxWidthObj, Boolean url, Boolean bold)
		{
			return text;
		}

		internal override Object GetTableRowHeight()
		{
			// Single-table rows are 0.8 cm, 0.1 cm lower than in the PDF output; with multiple
			// tables both formats use 1.0 cm.
			return MultipleTables ? Unit.FromCentimeter(1.0) : Unit.FromCentimeter(0.8);
		}
	}
}
