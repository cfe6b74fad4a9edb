/*
 * Sets a fixed filter for group objects that have any mailNickname value; the report takes no
 * options, so its filter never depends on user input.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides information about the mail-enabled groups
	/// </summary>
	public class MailEnabledGroupsReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.MailEnabledGroupsDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.MailEnabledGroups; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			StringBuilder builder = new StringBuilder();

			// The group category test and mailNickname presence are ANDed. Group type is not
			// tested, so every kind of group with a nickname qualifies.
			builder.Append("(&");
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Group));
			builder.Append(
				FilterBuilder.Create(AttributeNames.MailNickname, "*", true));

			builder.Append(")");

			gridView.SearchFilter = builder.ToString();			
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			// No options control is supplied, so nothing is shown for the user to set and the same
			// filter is used on every run.
			return null;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
