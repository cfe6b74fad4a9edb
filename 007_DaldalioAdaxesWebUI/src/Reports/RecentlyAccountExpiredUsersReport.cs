/*
 * Lists normal user accounts whose accountExpires falls between DaysNumber days ago and now. Both
 * bounds are taken from local time and converted to file time. The lower bound uses the days
 * option of the DaysNumberReport base, and the upper bound keeps out accounts that have not
 * expired yet.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using System.Globalization;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RecentlyAccountExpiredUsersReport : DaysNumberReport
	{
		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.RecentlyAccountExpiredUsersDescription; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return string.Format(CultureInfo.CurrentCulture, ReportsEmbeddedStrings.RecentlyAccountExpiredUsersOptionsDescription, DaysNumber); }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.RecentlyAccountExpiredUsers; }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// With DaysNumber 10, the window runs from ten days ago up to the current time. Each
			// bound reads DateTime.Now separately.
			long minimumExpirationDate =
					DateTime.Now.AddDays(-DaysNumber).ToFileTime();
			long maximumExpirationDate = DateTime.Now.ToFileTime();

			StringBuilder searchFilter = new StringBuilder("(&");
				searchFilter.Append(
					FilterBuilder.Create("objectCategory", "person")
				);
				searchFilter.Append(
					FilterBuilder.Create("objectClass", "user")
				);
				searchFilter.Append(
					FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT)
				);
				// A value of 0 is below any lower bound, and expiry times later than now are above
				// the upper bound. Both kinds of account fall outside the window.
				searchFilter.Append(
					FilterBuilder.CreateGreater("accountExpires", minimumExpirationDate)
				);
				searchFilter.Append(
					FilterBuilder.CreateLess("accountExpires", maximumExpirationDate)
				);
			searchFilter.Append(")");

			gridView.SearchFilter = searchFilter.ToString();
		}

		/// <summary>
		/// Reuses the base caption and text box, setting the caption text and filling the box with
		/// DefaultValue as the starting day count.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			System.Web.UI.Control container = base.CreateOptionsControl();

			this.CaptionLabel.Text = ReportsEmbeddedStrings.AccountExpiredIn + "&nbsp;";
			this.DaysNumberTextBox.Text = this.DefaultValue.ToString(CultureInfo.InvariantCulture);

			return container;
		}
	}
}
