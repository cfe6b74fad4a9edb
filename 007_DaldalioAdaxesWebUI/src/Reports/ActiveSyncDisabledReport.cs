/*
 * Report of objects whose ActiveSync state is disabled. It takes its search filter from
 * ReportHelper.BuildActiveSyncStateReport(false) and offers no options control. Its options
 * description is the same text as its main description.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using CommonGridView=Daldalio.Adaxes.Web.Common.Controls.GridView;
using Web=Daldalio.Adaxes.Web.UI;
using Resources = Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// See <see cref="Report"/> for comments on what Reports and Report classes are.
	/// </summary>
	/// <remarks>
	/// Contains Report configuration and settings.
	/// </remarks>
	public class ActiveSyncDisabledReport : Report
	{
		protected override string Description
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.ActiveSyncDisabledDescription;
			}
		}

		protected override string Name
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.ActiveSyncDisabled;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get 
			{
				return Description; 
			}
		}


		/// <summary>
		/// Returning null means the report has no options to configure.
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			return null;
		}


		protected override void InitDirectoryGridView(Daldalio.Adaxes.Web.Common.Controls.GridView.IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// The base setup runs first, so the filter assigned next replaces any filter the base
			// set.
			base.InitDirectoryGridView(gridView);
			gridView.SearchFilter = ReportHelper.BuildActiveSyncStateReport(false);
		}
	}
}
