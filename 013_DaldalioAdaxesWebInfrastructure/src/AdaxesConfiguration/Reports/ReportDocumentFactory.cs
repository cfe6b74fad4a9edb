using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// This object is used to create report documents.
	/// </summary>
	[ServiceRegistration(typeof(IReportDocumentFactory))]
	public class ReportDocumentFactory : BaseAdmTopAdapter<Interop.Adsi.Reports.Document.IAdmReportDocumentFactory>,
		IReportDocumentFactory
	{
		private readonly ReportDocumentCreator documentCreator;


		public ReportDocumentFactory(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context,
			ReportDocumentCreator documentCreator) : base(adaptee, context)
		{
			if (documentCreator == null)
			{
				throw new ArgumentNullException(nameof(documentCreator));
			}

			this.documentCreator = documentCreator;
		}


		/// <summary>
		/// Creates a new report document of the given type.
		/// </summary>
		/// <param name="documentType">Report document type (<see cref="DocumentType"/>).</param>
		/// <returns>New report document (<see cref="IReportDocument"/> object).</returns>
		public IReportDocument CreateDocument(DocumentType documentType)
		{
			// Unknown is refused before any call to the raw factory, which would otherwise be asked
			// for a document with no format.
			if (documentType == DocumentType.Unknown)
			{
				throw new ArgumentOutOfRangeException(nameof(documentType));
			}

			// No report is passed, so the document is created without report context.
			var rawDocument = Adaptee.CreateDocument((Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM)documentType, null);
			return documentCreator.Invoke(rawDocument);
		}


		public IReportDocument CreateDocument(DocumentType documentType, IReport report)
		{
			if (documentType == DocumentType.Unknown)
			{
				throw new ArgumentOutOfRangeException(nameof(documentType));
			}

			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			// The report has to expose its raw adaptee; another IReport implementation makes this
			// cast fail.
			var rawReport = (IRawAdapteeProvider<Interop.Adsi.IAdmTop>)report;
			var rawDocument = Adaptee.CreateDocument((Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM)documentType, (Interop.Adsi.Reports.IAdmReport)rawReport.Adaptee);
			return documentCreator.Invoke(rawDocument);
		}
	}
}
