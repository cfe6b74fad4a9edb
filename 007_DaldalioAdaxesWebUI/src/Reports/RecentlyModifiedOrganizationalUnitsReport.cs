/*
 * Lists organizational units whose whenChanged is later than a cutoff a number of days back, with
 * localized name and descriptions. The filter only pairs objectCategory and objectClass
 * organizationalUnit with that bound and has no sAMAccountType test. DaysNumber, DefaultValue and
 * the options controls come from the base class.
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
	public class RecentlyModifiedOrganizationalUnitsReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedOrganizationalUnitsDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyModifiedOrganizationalUnitsDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyModifiedOUs;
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

			// The cutoff is local now minus DaysNumber days in Transform.ToGeneralizedTime form,
			// since whenChanged is compared as a string. A DaysNumber of 0 leaves only entries
			// changed after the current moment.
			string timestampLower =
				Transform.ToGeneralizedTime(DateTime.Now.AddDays(-DaysNumber));

			StringBuilder ldapFilter = new StringBuilder("(&");
			ldapFilter.Append(FilterBuilder.Create("objectCategory",
				"organizationalUnit")
			);
			ldapFilter.Append(FilterBuilder.Create("objectClass",
				"organizationalUnit")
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
			// The caption and default are set after the base call, so they are the values the
			// options control shows.
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyModifiedOrganizationalUnitsForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
