using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Represents a report for the 'Computers trusted for delegation' option.
	/// </summary>
	public class ComputersTrustedForDelegationReport : Report
	{
		/// <summary>
		/// Gets a description for the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.ComputersTrustedForDelegationDescription;
			}
		}

		/// <summary>
		/// Gets a name for the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.ComputersTrustedForDelegation;
			}
		}

		/// <summary>
		/// Gets a description of the report options.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get
			{
				return Description;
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
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_MACHINE_ACCOUNT));
			// Keeps only machine accounts with the trusted-for-delegation bit set in
			// userAccountControl.
			filter.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", (int) Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION));
			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		/// <summary>
		/// <see cref="Report.CreateOptionsControl"/>
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			return null;
		}
	}
}
