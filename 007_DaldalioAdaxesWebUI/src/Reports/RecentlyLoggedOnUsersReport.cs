/*
 * Lists user accounts whose lastLogonTimestamp is later than a cutoff a number of days back, with
 * the report's name and descriptions. The filter ANDs objectClass, objectCategory and a
 * sAMAccountType bitwise-AND match with that bound and is handed to the grid as SearchFilter. Day
 * count, default and options controls come from the base class.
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
	public class RecentlyLoggedOnUsersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyLoggedOnUsersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyLoggedOnUsersOptionsDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyLoggedOnUsers;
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

			// lastLogonTimestamp is held as a file-time integer, so the cutoff (local now minus
			// DaysNumber days) is converted with ToFileTime rather than to a time string. For
			// DaysNumber 30, that is thirty days before now.
			long logonTime = DateTime.Now.AddDays(-DaysNumber).ToFileTime();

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
			ldapFilter.Append(FilterBuilder.CreateGreater("lastLogonTimestamp",
				logonTime)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			// The base call must come first; the caption and default text written after it
			// override whatever it set.
			Control optionsControl = base.CreateOptionsControl();
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyLoggedOnUsersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
