/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and whose msExchOmaAdminWirelessEnable value has bit 2 set. All
 * clauses are ANDed, and the grid runs the resulting string. There are no report options, so the
 * options description repeats the description.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class OmaDisabledReport : Report
	{
		public OmaDisabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.OmaDisabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.OmaDisabled; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}
			
			StringBuilder searchFilter = new StringBuilder();
			searchFilter.Append("(&");
				searchFilter.Append(
					FilterBuilder.Create("objectCategory", "person")
				);
				searchFilter.Append(
					FilterBuilder.Create("objectClass", "user")
				);
				searchFilter.Append(
					FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT)
				);
				searchFilter.Append(
					FilterBuilder.Create("mailNickname", "*", true)
				);
				searchFilter.Append(
					FilterBuilder.Create("msExchHomeServerName", "*", true)
				);
				// A bitwise test does not match an entry that lacks the attribute. Users with no
				// msExchOmaAdminWirelessEnable value therefore never appear in this report;
				// OmaEnabledReport covers them.
				searchFilter.Append(
					FilterBuilder.CreateBitAndMatch("msExchOmaAdminWirelessEnable", 2)
				);
			searchFilter.Append(")");

			gridView.SearchFilter = searchFilter.ToString();
		}

		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
	}
}
