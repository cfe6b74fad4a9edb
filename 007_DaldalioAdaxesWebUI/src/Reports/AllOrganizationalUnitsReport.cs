using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Represents a report for the 'All OUs' option.
	/// </summary>
	public class AllOrganizationalUnitsReport : Report
	{
		/// <summary>
		/// Gets a description for the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ReportsEmbeddedStrings.AllOUsDescription;
			}
		}

		/// <summary>
		/// Gets a name for the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ReportsEmbeddedStrings.AllOUs;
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

			// Both category and class must match, so only real organizational units are listed.
			StringBuilder filter = new StringBuilder("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "organizationalUnit"));
			filter.Append(FilterBuilder.Create("objectClass", "organizationalUnit"));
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
