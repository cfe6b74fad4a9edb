/*
 * Report of objects whose ActiveSync state is enabled. It takes its search filter from
 * ReportHelper.BuildActiveSyncStateReport(true) and has no options control. It matches
 * ActiveSyncDisabledReport except for that flag.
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
	public class ActiveSyncEnabledReport : Report
	{
		protected override string Description
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.ActiveSyncEnabledDescription;
			}
		}

		protected override string Name
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.ActiveSyncEnabled;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get 
			{
				// Reuses the main description, so the report has no separate options text.
				return Description; 
			}
		}


		protected override Control CreateOptionsControl()
		{
			// Returning null means the report has no options to configure.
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
			gridView.SearchFilter = ReportHelper.BuildActiveSyncStateReport(true);
		}
	}
}
