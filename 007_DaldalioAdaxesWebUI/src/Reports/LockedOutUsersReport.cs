using System;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Reports;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides info about the users that were locked out during the last domain lockout observation window.
	/// </summary>
	public class LockedOutUsersReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		override protected string Description
		{
			get { return ReportsEmbeddedStrings.LockedOutUsersDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		override protected string Name
		{
			get { return ReportsEmbeddedStrings.LockedOutUsers; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		override protected string OptionsSpecificDescription
		{
			get { return Description; }
		}

		/// <summary>
		/// See <see cref="Report.SupportAsyncFilterBuilding"/>.
		/// </summary>
		public override bool SupportAsyncFilterBuilding
		{
			// The filter is not built here; the grid gets a builder that runs asynchronously.
			get { return true; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		override protected void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			// The builder receives the base path and context captured now, so later changes to the
			// grid do not reach it.
			gridView.SearchFilterAsyncBuilder = new LockedOutUsersReportAsyncFilterBuilder(
				gridView.BaseObjectPath, gridView.Context);
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		override protected System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
		#endregion

	}
}
