/*
 * Builds the directory search for user accounts whose badPasswordTime is later than a cutoff a
 * chosen number of days back, along with the report's name and descriptions. The base class
 * supplies DaysNumber, DefaultValue and the options controls, and this class fills in their text.
 * InitDirectoryGridView hands the finished LDAP filter string to the grid through SearchFilter.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RecentlyBadLoggedOnUsersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyBadLoggedOnUsersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyBadLoggedOnUsersOptionsDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyBadLoggedOnUsers;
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

			// The cutoff is local now minus DaysNumber days, turned by ToFileTime into a Windows
			// file-time integer, which is how badPasswordTime is compared. For example, a
			// DaysNumber of 7 gives the tick count for seven days before the current moment.
			long badLogonTime = DateTime.Now.AddDays(-DaysNumber).ToFileTime();

			StringBuilder ldapFilter = new StringBuilder("(&");
			ldapFilter.Append(FilterBuilder.Create("objectClass", "user"));
			ldapFilter.Append(FilterBuilder.Create("objectCategory",
				"person"));
			ldapFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType",
				805306368));
			ldapFilter.Append(FilterBuilder.CreateGreater("badPasswordTime",
				badLogonTime));
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();
			// The base call comes first, so the caption and default day count written after it are
			// the values left on those controls. The trailing "&nbsp;" keeps a space between the
			// caption and the text box.
			CaptionLabel.Text = ReportsEmbeddedStrings.BadLoggedOnUsersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
