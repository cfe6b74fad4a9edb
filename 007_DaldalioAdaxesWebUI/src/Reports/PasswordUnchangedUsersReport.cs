/*
 * Lists normal user accounts whose password has not been set within the last DaysNumber days, with
 * the day count taken from the DaysNumberReport base. The cutoff is local time DaysNumber days
 * ago, expressed as a file time. The filter excludes pwdLastSet values of 0 and values greater
 * than the cutoff, so an account qualifies when its last set time is at or before the cutoff.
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
	public class PasswordUnchangedUsersReport : DaysNumberReport
	{
		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.PasswordUnchangedUsersDescription; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return string.Format(CultureInfo.CurrentCulture, ReportsEmbeddedStrings.PasswordUnchangedUsersOptionsDescriptionTemplate, DaysNumber); }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.PasswordUnchangedUsers; }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			long lastWeekFileTime = DateTime.Now.AddDays(-this.DaysNumber).ToFileTime();

			StringBuilder searchFilter = new StringBuilder("(&");
				searchFilter.Append(
					FilterBuilder.Create("objectClass", "user")
				);
				searchFilter.Append(
					FilterBuilder.Create("objectCategory", "person")
				);
				searchFilter.Append(
					FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT)
				);
				// A pwdLastSet of 0 is older than any cutoff and would otherwise fall into the
				// report, so it is excluded explicitly.
				searchFilter.Append(
					FilterBuilder.CreateNegation(FilterBuilder.Create("pwdLastSet", (0).ToString(CultureInfo.InvariantCulture)))
				);
				// With DaysNumber 30, a password set 31 days ago matches and one set 29 days ago
				// does not.
				searchFilter.Append(
					FilterBuilder.CreateNegation(FilterBuilder.CreateGreater("pwdLastSet", lastWeekFileTime))
				);
			searchFilter.Append(")");

			gridView.SearchFilter = searchFilter.ToString();
		}

		/// <summary>
		/// Only the caption text and the initial day count are set here; the controls themselves
		/// come from the base class.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			System.Web.UI.Control container = base.CreateOptionsControl();

			this.CaptionLabel.Text = ReportsEmbeddedStrings.PasswordUnchangedUsersForLast + "&nbsp;";
			this.DaysNumberTextBox.Text = this.DefaultValue.ToString(CultureInfo.InvariantCulture);

			return container;
		}
	}
}
