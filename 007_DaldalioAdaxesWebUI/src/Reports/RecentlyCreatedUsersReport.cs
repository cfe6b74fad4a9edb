/*
 * Lists user accounts created after a cutoff a number of days back, with the report's localized
 * name and descriptions. The filter ANDs objectClass user, objectCategory person and a bitwise-AND
 * match on sAMAccountType with a whenCreated lower bound. The base class owns DaysNumber,
 * DefaultValue and the options controls this class relabels.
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
	public class RecentlyCreatedUsersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedUsersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyCreatedUsersDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedUsers;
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

			// The bound is local now minus DaysNumber days in Transform.ToGeneralizedTime form.
			// For DaysNumber 14, only accounts created in the last two weeks pass.
			string timestampLower =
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
			ldapFilter.Append(FilterBuilder.CreateGreater("whenCreated",
				timestampLower)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();
			// The "&nbsp;" keeps the caption separated from the day-count box. The box starts at
			// DefaultValue in invariant-culture digits.
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyCreatedUsersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
