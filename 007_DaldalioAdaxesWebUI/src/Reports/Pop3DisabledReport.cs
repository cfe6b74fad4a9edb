/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and a POP3 entry in protocolSettings that does not match the
 * "*POP3§1§*" pattern. The grid runs the resulting string. The report has no options, so the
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
	public class Pop3DisabledReport : Report
	{
		public Pop3DisabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.Pop3DisabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.Pop3Disabled; }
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
				// Both clauses are needed. The first requires some POP3 entry and the second
				// rejects users whose entry matches the longer pattern. A user with no POP3 entry
				// at all is therefore not listed here.
				searchFilter.Append(
					FilterBuilder.Create("protocolSettings", "*POP3§*", true)
				);
				searchFilter.Append(
					FilterBuilder.CreateNegation(FilterBuilder.Create("protocolSettings", "*POP3§1§*", true))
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
