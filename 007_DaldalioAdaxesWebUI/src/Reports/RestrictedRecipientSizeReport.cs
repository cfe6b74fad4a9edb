/*
 * Lists user accounts with msExchRecipLimit set. The filter requires objectCategory person,
 * objectClass user and the sAMAccountType bitwise-AND match. It also requires mailNickname,
 * msExchHomeServerName and msExchRecipLimit, each given with "*". As a plain Report subclass it
 * takes no day count, and its options description reuses Description.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RestrictedRecipientSizeReport : Report
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RestrictedRecipientSizeDescription;
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RestrictedRecipientSize;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return Description;
			}
		}

		#endregion public properties

		#region protected methods

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(FilterBuilder.Create("objectCategory",
				"person"));
			filter.Append(FilterBuilder.Create("objectClass",
				"user"));
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType",
				805306368));
			filter.Append(FilterBuilder.Create("mailNickname", "*", true));
			filter.Append(FilterBuilder.Create("msExchHomeServerName",
				"*", true));
			filter.Append(FilterBuilder.Create("msExchRecipLimit", "*", true));
			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			// Returns null rather than an options control, so this report offers no user input of
			// its own.
			return null;
		}

		#endregion protected methods
	}
}
