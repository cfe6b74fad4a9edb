/*
 * Lists organizational units created after a cutoff a number of days back, with localized name and
 * descriptions. Unlike the user and computer reports, this filter has no sAMAccountType test. It
 * only pairs objectCategory and objectClass with the whenCreated bound. The base class supplies
 * DaysNumber, DefaultValue and the options controls.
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
	public class RecentlyCreatedOrganizationalUnitsReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedOrganizationalUnitsDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyCreatedOrganizationalUnitsDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedOUs;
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

			// The cutoff is local now minus DaysNumber days, passed through
			// Transform.ToGeneralizedTime because whenCreated is compared as text. A DaysNumber of
			// 0 puts the cutoff at the current moment.
			string timestampLower =
				Transform.ToGeneralizedTime(DateTime.Now.AddDays(-DaysNumber));

			StringBuilder ldapFilter = new StringBuilder("(&");
			ldapFilter.Append(FilterBuilder.Create("objectCategory",
				"organizationalUnit")
			);
			ldapFilter.Append(FilterBuilder.Create("objectClass",
				"organizationalUnit")
			);
			ldapFilter.Append(FilterBuilder.CreateGreater("whenCreated",
				timestampLower)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			// The base method runs before the caption and default count are set, so any text it
			// puts there is overwritten.
			Control optionsControl = base.CreateOptionsControl();
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyCreatedOrganizationalUnitsForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
