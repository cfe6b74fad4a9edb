/*
 * Directory object for the reports root container, bound to objects of type
 * "adm-ReportsRootContainer". The report document look settings (header image and its alignment,
 * font, title color and footer) are read and written through
 * AdmReportDocumentGeneralSettingsHelper, which receives this container. Pinned reports and
 * document creation are forwarded to their own helpers. Pipelined calls go to an
 * AdmReportsRootContainerPipelined made by CreatePipelinedObject and described by the shared
 * static objectTypeInfo.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Reports.Document;

namespace Daldalio.Adaxes.Reports
{
	[DirectoryObjectType("adm-ReportsRootContainer")]
	public class AdmReportsRootContainer : AdmContainer,
		IAdmReportDocumentGeneralSettings,
		IAdmPinnedReportsOps,
		IAdmReportDocumentFactory
	{
		public AdmReportsRootContainer()
		{ }

		public AdmReportsRootContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{ }

		#region IAdmReportDocumentGeneralSettings

		public bool IsHeaderImageEnabled
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.IsHeaderImageEnabled(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.EnableHeaderImage(this, value);
			}
		}

		public byte[] HeaderImage
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetHeaderImage(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetHeaderImage(this, value);
			}
		}

		public byte[] DefaultHeaderImage
		{
			// The default image is requested without passing this container, so it does not depend
			// on any value stored on it.
			get { return AdmReportDocumentGeneralSettingsHelper.GetDefaultHeaderImage(); }
		}

		public ADM_DOCUMENTIMAGEALIGNMENT_ENUM HeaderImageAlignment
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetHeaderImageAlignment(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetHeaderImageAlignment(this, value);
			}
		}

		public string FontName
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetFontName(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetFontName(this, value);
			}
		}

		public int TitleColor
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetTitleColor(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetTitleColor(this, value);
			}
		}

		public string FooterText
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetFooterText(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetFooterText(this, value);
			}
		}

		#endregion

		#region IAdmPinnedReportsOps members

		public IAdmPinnedReport[] GetPinnedReports()
		{
			// The pinned list is looked up with this object's client context. The pipelined
			// counterpart calls this method and then wraps each report.
			return AdmPinnedReportsHelper.GetPinnedReports(ObjectInfo.ClientContext, false);
		}

		#endregion

		#region IAdmReportDocumentFactory members

		public IAdmReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM documentTypeArg, IAdmReport reportArg)
		{
			// Forwards to the static factory. The container's own settings are not passed to it
			// here.
			return AdmReportDocument.CreateDocument(documentTypeArg, reportArg);
		}

		#endregion

		#region Pipelined members

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmReportsRootContainerPipelined(this);
		}

		/// <summary>
		/// One static instance is shared by all containers. It pairs the pipelined type with
		/// IADsContainer.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmReportsRootContainerPipelined),
			typeof(IADsContainer)
		);

		#endregion
	}
}
