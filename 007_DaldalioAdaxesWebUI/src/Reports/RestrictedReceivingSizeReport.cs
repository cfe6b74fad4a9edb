/*
 * Lists user accounts with delivContLength set. The filter requires objectCategory person,
 * objectClass user and the sAMAccountType bitwise-AND match. It also requires mailNickname,
 * msExchHomeServerName and delivContLength, each given with "*". The class derives from Report
 * rather than DaysNumberReport, so it has no day count, and its options description just repeats
 * Description.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RestrictedReceivingSizeReport : Report
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RestrictedReceivingSizeDescription;
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RestrictedReceivingSize;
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
			filter.Append(FilterBuilder.Create("delivContLength", "*", true));
			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			// Returns null instead of an options control, so this report builds no options UI of
			// its own.
			return null;
		}

		#endregion protected methods
	}
}
