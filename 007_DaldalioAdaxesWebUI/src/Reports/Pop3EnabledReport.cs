/*
 * Builds the LDAP filter for a report of normal user accounts that have mailNickname and
 * msExchHomeServerName values and either no POP3 entry in protocolSettings or one matching
 * "*POP3§1§*". The grid runs the resulting string. The report has no options, so the options
 * description repeats the description.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class Pop3EnabledReport : Report
	{
		public Pop3EnabledReport()
		{
		}

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.Pop3EnabledDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.Pop3Enabled; }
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
				// This OR is the logical negation of the two POP3 clauses in Pop3DisabledReport.
				// Every user matching the shared clauses therefore lands in exactly one of the two
				// reports, including users with no POP3 entry, who land here.
				searchFilter.Append("(|");
					searchFilter.Append(
						FilterBuilder.CreateNegation(FilterBuilder.Create("protocolSettings", "*POP3§*", true))
					);
					searchFilter.Append(
						FilterBuilder.Create("protocolSettings", "*POP3§1§*", true)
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
