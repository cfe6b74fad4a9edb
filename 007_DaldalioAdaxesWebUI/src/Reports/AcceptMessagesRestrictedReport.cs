using System;
using System.Text;
using System.Web.UI;

using ResourceString = Daldalio.Adaxes.Web.UI.Resources.ReportsEmbeddedStrings;
using GridViewAdaxesReport = Daldalio.Adaxes.Web.Common.Controls.GridView.IDirectoryGridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Displays users configured to accept messages only from restricted senders.
	/// </summary>
	public class AcceptMessagesRestrictedReport : Report
	{
		#region Report members overrides

		/// <summary>
		/// Gets an informative description of the report.
		/// </summary>
		protected override string Description
		{
			get
			{
				return ResourceString.AcceptMessagesRestrictedDescription;
			}
		}

		/// <summary>
		/// Gets the name of the report.
		/// </summary>
		protected override string Name
		{
			get
			{
				return ResourceString.AcceptMessagesRestricted;
			}
		}

		/// <summary>
		/// Gets an information about options of this report.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get
			{
				return this.Description;
			}
		}

		/// <summary>
		/// Initializes a specific directory grid view.
		/// </summary>
		/// <param name="gridView">The directory grid view.</param>
		protected override void InitDirectoryGridView(GridViewAdaxesReport gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// The filter is the same mail-enabled user filter as the "accept from everyone"
			// report, except that it requires authOrig or unauthOrig to be present.
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(Ldap.FilterBuilder.Create("objectCategory", "person"));
			filter.Append(Ldap.FilterBuilder.Create("objectClass", "user"));
			filter.Append(Ldap.FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
			// Contact-related attributes should be excluded by 'objectCategory = person' condition.
			filter.Append(Ldap.FilterBuilder.Create("mailNickname", "*", true));
			filter.Append("(|");
			filter.Append(Ldap.FilterBuilder.Create("homeMDB", "*", true));
			filter.Append(Ldap.FilterBuilder.Create("msExchHomeServerName", "*", true));
			filter.Append(Ldap.FilterBuilder.Create("targetAddress", "*", true));
			filter.Append(")");
			// Either restriction list is enough for a user to be listed.
			filter.Append("(|");
			filter.Append(Ldap.FilterBuilder.Create("authOrig", "*", true));
			filter.Append(Ldap.FilterBuilder.Create("unauthOrig", "*", true));
			filter.Append(")");
			filter.Append(")");
			gridView.SearchFilter = filter.ToString();
		}

		/// <summary>
		/// Creates a user control displaying specific parameters.
		/// </summary>
		/// <returns>
		/// The created control.
		/// </returns>
		protected override Control CreateOptionsControl()
		{
			// This report has no options, so no options control is created.
			return null;
		}

		#endregion
	}
}
