using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Represents a report for the 'User account expired' option.
	/// </summary>
	public class AccountExpiredUsersReport : Report
	{
		/// <summary>
		/// Gets a description for the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.AccountExpiredUsersDescription;
			}
		}

		/// <summary>
		/// Gets a name for the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.AccountExpiredUsers;
			}
		}

		/// <summary>
		/// Gets a description of the report options.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get
			{
				return Description;
			}
		}

		/// <summary>
		/// <see cref="Report.InitDirectoryGridView"/>
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if ( gridView == null )
			{
				throw new ArgumentNullException("gridView");
			}

			// accountExpires holds a file time, a count of 100-nanosecond ticks in UTC; ToFileTime
			// converts local time to the same units, so the less-than test compares like with
			// like.
			long now = DateTime.Now.ToFileTime();

			StringBuilder filter = new StringBuilder("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "person"));
			filter.Append(FilterBuilder.Create("objectClass", "user"));
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT));
			// Both 0 and Int64.MaxValue mean the account never expires; they are excluded first,
			// because 0 would otherwise pass the less-than test and be listed as expired.
			filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("accountExpires", 0.ToString(CultureInfo.InvariantCulture))));
			filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("accountExpires", Int64.MaxValue.ToString(CultureInfo.InvariantCulture))));
			// Together with the two exclusions above, this keeps only real expiry times that are
			// already in the past.
			filter.Append(FilterBuilder.CreateLess("accountExpires", now));
			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		/// <summary>
		/// <see cref="Report.CreateOptionsControl"/>
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			return null;
		}
	}
}
