/*
 * Builds the directory search filter for a report listing computer accounts that are either
 * enabled or disabled. The choice comes from the Enabled flag of StatusReport, which reads the
 * radio button list that the base options control creates. OptionsSpecificDescription and
 * InitDirectoryGridView both follow that flag, and CreateOptionsControl reuses the base control,
 * replacing only its caption with a computer-specific one.
 */
using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// 'Computer status' report
	/// </summary>
	public class ComputerStatusReport : StatusReport
	{
		/// <summary>
		/// Gets a description for the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.ComputerStatusDescription;
			}
		}

		/// <summary>
		/// Gets a name for the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.ComputerStatus;
			}
		}

		/// <summary>
		/// Gets a description of the report options.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get
			{
				// The description tracks the selected radio button, so it changes whenever the
				// status option changes.
				return Enabled ? ReportsEmbeddedStrings.EnabledComputersDescription : ReportsEmbeddedStrings.DisabledComputersDescription;
			}
		}

		/// <summary>
		/// <see cref="Report.InitDirectoryGridView"/>
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if ( gridView == null )
			{
				throw new ArgumentNullException("gridView");
			}

			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "computer"));
			filter.Append(FilterBuilder.Create("objectClass", "computer"));
			// Matching the machine account type limits results to computer accounts.
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_MACHINE_ACCOUNT));

			// Both branches test the same disabled bit of userAccountControl: enabled computers
			// are those where the bit-and match fails, disabled ones where it succeeds.
			if ( Enabled )
			{
				filter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", (int) Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)));
			}
			else
			{
				filter.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", (int) Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE));
			}

			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		/// <summary>
		/// <see cref="Report.CreateOptionsControl"/>
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			Control optionsControl = base.CreateOptionsControl();

			// The base call builds the caption label, so its text can only be replaced after it;
			// the trailing non-breaking space keeps a gap before the radio buttons.
			CaptionLabel.Text = ReportsEmbeddedStrings.SelectComputerStatus + "&nbsp;";

			return optionsControl;
		}
	}
}
