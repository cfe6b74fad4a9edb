/*
 * Lists computer accounts whose whenChanged is later than a cutoff a number of days back, with
 * localized name and descriptions. The filter matches objectCategory and objectClass computer and
 * a bitwise-AND on sAMAccountType, and adds the whenChanged bound. The base class supplies
 * DaysNumber, DefaultValue and the options controls relabeled here.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class RecentlyModifiedComputersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedComputersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyModifiedComputersDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedComputers;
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

			// whenChanged is compared as text, so the cutoff goes through
			// Transform.ToGeneralizedTime. The cutoff is local now minus DaysNumber days; with
			// DaysNumber 1, only computers changed within the last day pass.
			string timestampLower =
				Transform.ToGeneralizedTime(DateTime.Now.AddDays(-DaysNumber));

			StringBuilder ldapFilter = new StringBuilder("(&");
			ldapFilter.Append(FilterBuilder.Create("objectCategory",
				"computer")
			);
			ldapFilter.Append(FilterBuilder.Create("objectClass",
				"computer")
			);
			ldapFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType",
				805306369)
			);
			ldapFilter.Append(FilterBuilder.CreateGreater("whenChanged",
				timestampLower)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();
			// Runs after the base call, so this caption and the invariant-culture default replace
			// any values the base method left on those controls.
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyModifiedComputersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
