using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using System.Runtime.InteropServices;
using IAdmReportCategory=Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportCategory;

namespace Daldalio.Adaxes.Reports.Overviews
{
	/// <summary>
	/// Represents an Adaxes report overview.
	/// </summary>
	/// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.Overviews.IAdmReportOverview"/>
	// Adaxes object: Report overview
	[ComVisible(true)]
	public class AdmReportOverviewPipelined : AdmContainerPipelined, IAdmReportOverview
	{
		/// <summary>
		/// Initializes an instance of the AdmReportOverviewPipelined class.
		/// </summary>
		public AdmReportOverviewPipelined(AdmReportOverview nonPipelinedObject) : base(nonPipelinedObject)
		{
		}

		// Adaxes property: Name
		// ADSI emulated property
		public string OverviewName
		{
			get
			{
				// These accessors go through the same helpers and attribute names as
				// AdmReportOverview, so the two classes read and write the same data.
				return AdmReportHelper.GetName(this);
			}
			set
			{
				AdmReportHelper.SetName(this, value);
			}
		}

		public string OverviewId
		{
			get
			{
				return AdmReportHelper.GetId(this);
			}
		}

		public IAdmReportOverviewItem[] MainReports
		{
			get
			{
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewMainReports", true);
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewMainReports", value);
			}
		}

		public IAdmReportOverviewItem[] SidebarReports
		{
			get
			{
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewSidebarReports", true);
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewSidebarReports", value);
			}
		}

		public IAdmReportOverviewItem[] RelatedReports
		{
			get
			{
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewRelatedReports", true);
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewRelatedReports", value);
			}
		}

		// Adaxes property: Disabled
		// ADSI emulated property: adm-Enabled
		public bool Disabled
		{
			get
			{
				return AdmReportHelper.IsDisabled(this);
			}
			set
			{
				// As on the non-pipelined class, Disabled is stored inverted in adm-Enabled.
				Put("adm-Enabled", !value);
			}
		}

		public IAdmReportCategory[] Categories
		{
			get
			{
				return AdmReportHelper.GetCategories(this);
			}
		}

		public string[] CategoryIDs
		{
			get
			{
				return AdmReportHelper.GetCategoryIDs(this);
			}
		}

		public string[] CategoryGuids
		{
			get
			{
				return AdmReportHelper.GetCategoryGuids(this);
			}
		}
		/// <summary>
		/// Creates a new object property builder that can be used to initialize or modify report overview properties in atomic way. This method is designed for usage with the CreateObject() method.
		/// </summary>
		public IAdmReportOverviewBuilder CreateBuilder()
		{
			// On the pipelined side, the builder is produced by a server command run through the
			// operation pipeline rather than constructed locally.
			var operation = new BuildReportOverviewOperation(this);
			ExecuteOperation(operation, false);
			return operation.OverviewBuilder;
		}
	}
}
