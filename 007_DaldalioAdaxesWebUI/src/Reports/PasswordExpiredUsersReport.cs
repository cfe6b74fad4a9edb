/*
 * Reports users whose passwords have already expired. Instead of a fixed filter string, it hands
 * the grid an AlreadyExpiredPasswordUsersAsyncFilterBuilder built from the grid's own settings.
 * The report offers no options, so the options description repeats the description.
 */
using System;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Reports;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class PasswordExpiredUsersReport : Report
	{
		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.PasswordExpiredUsersDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.PasswordExpiredUsers; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}

		#endregion //Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// Assigns SearchFilterAsyncBuilder rather than SearchFilter. The builder gets the
			// grid's base path, context and size limit as they stand at this call.
			gridView.SearchFilterAsyncBuilder = new AlreadyExpiredPasswordUsersAsyncFilterBuilder(gridView.BaseObjectPath, gridView.Context, gridView.SizeLimit);
		}

		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
	}
}
