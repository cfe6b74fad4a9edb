/*
 * Lists computer accounts whose whenCreated is later than a cutoff a number of days back, with the
 * report's name and day-count descriptions. The base class holds DaysNumber and DefaultValue and
 * builds the options controls that this class relabels. The finished LDAP filter goes into the
 * grid's SearchFilter, and the grid uses it for its query.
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
	public class RecentlyCreatedComputersReport : DaysNumberReport
	{
		#region public properties

		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedComputersDescription;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.RecentlyCreatedComputersDescriptionTemplate,
					DaysNumber);
			}
		}

		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.RecentlyCreatedComputers;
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

			// whenCreated is compared as a string, so the cutoff goes through
			// Transform.ToGeneralizedTime rather than ToFileTime. The cutoff is local now minus
			// DaysNumber days; for DaysNumber 30, it is thirty days before now.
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
			ldapFilter.Append(FilterBuilder.CreateGreater("whenCreated",
				timestampLower)
			);
			ldapFilter.Append(")");

			gridView.SearchFilter = ldapFilter.ToString();
		}

		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();
			CaptionLabel.Text = ReportsEmbeddedStrings.RecentlyCreatedComputersForLast + "&nbsp;";
			// DefaultValue is formatted with the invariant culture, so the prefilled day count
			// does not vary with the request's culture.
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}

		#endregion protected methods
	}
}
