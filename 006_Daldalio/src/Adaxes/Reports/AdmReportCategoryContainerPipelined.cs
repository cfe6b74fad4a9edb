using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// This implementation is a non-pipelined extension for <see cref="Daldalio.Adaxes.Interop.Adsi.Reports.AdmReportCategoryContainer"/> object
	/// </summary>
	[ComVisible(true)]
	public class AdmReportCategoryContainerPipelined : AdmContainerPipelined, IAdmReportCategoryContainer
	{
		/// <summary>
		/// Creates a new <see cref="AdmReportCategoryContainerPipelined"/> wrapper object.
		///</summary>
		///<param name="nonPipelinedObject">Non-pipelined wrapped object.</param>
		public AdmReportCategoryContainerPipelined(AdmReportCategoryContainer nonPipelinedObject): base(nonPipelinedObject)
		{}

		#region IAdmReportCategoryContainer Members

		/// <summary>
		/// Retrieves a set of report categories.
		/// </summary>
		/// <returns>An array of report category objects.</returns>
		public IAdmReportCategory[] GetReportCategories()
		{
			// Delegates to the shared report helper, which receives this wrapper rather than the
			// wrapped object, so the categories are read through this wrapper.
			return AdmReportHelper.GetAllReportCategories(this);
		}
		#endregion

	}
}
