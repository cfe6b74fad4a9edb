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
	/// Represents a report for the 'User account never expires' option.
	/// </summary>
	public class AccountNeverExpiryUsersReport : Report
	{
		/// <summary>
		/// Gets a description for the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.AccountNeverExpiryUsersDescription;
			}
		}

		/// <summary>
		/// Gets a name for the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.AccountNeverExpiryUsers;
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

			StringBuilder filter = new StringBuilder("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "person"));
			filter.Append(FilterBuilder.Create("objectClass", "user"));
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT));
			// Opens an OR group inside the outer AND, so a user matches with either never-expires
			// value; the two closing parentheses below close the OR and then the AND.
			filter.Append("(|");
			// 0 and Int64.MaxValue are the two values that both mean the account never expires, so
			// both must be listed here.
			filter.Append(FilterBuilder.Create("accountExpires", 0L.ToString(CultureInfo.InvariantCulture)));
			filter.Append(FilterBuilder.Create("accountExpires", Int64.MaxValue.ToString(CultureInfo.InvariantCulture)));
			filter.Append(")");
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
