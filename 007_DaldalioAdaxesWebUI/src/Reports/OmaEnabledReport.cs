/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and whose msExchOmaAdminWirelessEnable is either absent or lacks bit
 * 2. Within those mailbox users it is the complement of the bit test in OmaDisabledReport. The
 * report has no options, so the options description repeats the description.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class OmaEnabledReport : Report
	{
		public OmaEnabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.OmaEnabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.OmaEnabled; }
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
				// Both branches are needed. A bitwise test on a missing attribute matches nothing,
				// not even once negated, so the negated bit test alone would drop users with no
				// msExchOmaAdminWirelessEnable value. The negated presence check catches those
				// users.
				searchFilter.Append("(|");
					searchFilter.Append(
						FilterBuilder.CreateNegation(FilterBuilder.Create("msExchOmaAdminWirelessEnable", "*", true))
					);
					searchFilter.Append(
						FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("msExchOmaAdminWirelessEnable", 2))
					);
				searchFilter.Append(")");
			searchFilter.Append(")");

			gridView.SearchFilter = searchFilter.ToString();
		}

		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
	}
}
