/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and whose protocolSettings matches either of two wildcard patterns:
 * one on the HTTP entry and one on the OWA entry. All other clauses are ANDed, and the grid runs
 * the finished string. The report has no options, so the options description repeats the
 * description.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class OwaDisabledReport : Report
	{
		public OwaDisabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.OwaDisabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.OwaDisabled; }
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
				// Either pattern suffices. Each is a substring match tried against every
				// protocolSettings value, so the '§'-separated fields must appear in exactly this
				// order. OwaEnabledReport tests the same OWA pattern negated.
				searchFilter.Append("(|");
					searchFilter.Append(
						FilterBuilder.Create("protocolSettings", "*HTTP§0§1*", true)
					);
					searchFilter.Append(
						FilterBuilder.Create("protocolSettings", "*OWA§0*", true)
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
