/*
 * Lists user accounts whose whenChanged is later than a cutoff a number of days back, with the
 * report's name and descriptions. The filter ANDs objectClass user, objectCategory person and a
 * sAMAccountType bitwise-AND match with that bound. The grid receives it as SearchFilter, and the
 * base class supplies DaysNumber, DefaultValue and the options controls.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RecentlyModifiedUsersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedUsersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyModifiedUsersDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedUsers;
			}
		}

		#endregion public properties

		#region protected methods

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// timestampUpper holds the earliest whenChanged value the filter admits: local now
			// minus DaysNumber days in Transform.ToGeneralizedTime form. With DaysNumber 7, only
			// users changed within the last week pass.
			string timestampUpper =
				Transform.ToGeneralizedTime(DateTime.Now.AddDays(-DaysNumber));

			StringBuilder ldapFilter = new StringBuilder("(&");
			ldapFilter.Append(FilterBuilder.Create("objectClass",
				"user")
			);
			ldapFilter.Append(FilterBuilder.Create("objectCategory",
				"person")
			);
			ldapFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType",
				805306368)
			);
			ldapFilter.Append(FilterBuilder.CreateGreater("whenChanged",
				timestampUpper)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();
			// Set after the base call so these values win. The "&nbsp;" separates the caption from
			// the day-count box.
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyModifiedUsersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
