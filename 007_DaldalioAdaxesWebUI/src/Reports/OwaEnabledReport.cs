/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and whose protocolSettings either matches the HTTP pattern given
 * here or has no value matching the OWA pattern that OwaDisabledReport looks for. The grid runs
 * the resulting string. There are no options, so the options description repeats the description.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class OwaEnabledReport : Report
	{
		public OwaEnabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.OwaEnabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.OwaEnabled; }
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
				// A user with no protocolSettings value at all fails the substring test, so the
				// negated OWA branch matches and that user is listed here.
				searchFilter.Append("(|");
					searchFilter.Append(
						FilterBuilder.Create("protocolSettings", "*HTTP§1§1*", true)
					);
					searchFilter.Append(
						FilterBuilder.CreateNegation(FilterBuilder.Create("protocolSettings", "*OWA§0*", true))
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
