/*
 * Lists normal user accounts whose password was set within the last DaysNumber days, with the day
 * count taken from the DaysNumberReport base options. The cutoff is local time DaysNumber days
 * ago, converted to a Windows file time, which uses the same 100-nanosecond tick format as
 * pwdLastSet. The filter keeps accounts whose pwdLastSet is not less than that cutoff.
 */
using System;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class PasswordChangedUsersReport : DaysNumberReport
	{
		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.PasswordChangedUsersDescription; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return string.Format(CultureInfo.CurrentCulture, ReportsEmbeddedStrings.PasswordChangedUsersOptionsDescriptionTemplate, DaysNumber); }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.PasswordChangedUsers; }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// With DaysNumber 7 this is the current local time minus seven days. ToFileTime
			// converts it to UTC ticks.
			long lastWeekFileTime = DateTime.Now.AddDays(-this.DaysNumber).ToFileTime();

			StringBuilder searchFilter = new StringBuilder("(&");
				searchFilter.Append(
					FilterBuilder.Create("objectCategory", "user")
				);
				searchFilter.Append(
					FilterBuilder.Create("objectClass", "person")
				);
				searchFilter.Append(
					FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT)
				);
				// Negating "less than the cutoff" keeps values at or after it. A pwdLastSet of 0
				// is below any cutoff and is therefore left out.
				searchFilter.Append(
					FilterBuilder.CreateNegation(FilterBuilder.CreateLess("pwdLastSet", lastWeekFileTime))
				);
			searchFilter.Append(")");

			gridView.SearchFilter = searchFilter.ToString();
		}

		/// <summary>
		/// Reuses the caption and text box created by the base class, setting only the caption text
		/// and filling the box with DefaultValue.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			System.Web.UI.Control container = base.CreateOptionsControl();

			this.CaptionLabel.Text = ReportsEmbeddedStrings.PasswordChangedUsersForLast + "&nbsp;";
			this.DaysNumberTextBox.Text = this.DefaultValue.ToString(CultureInfo.InvariantCulture);

			return container;
		}
	}
}
