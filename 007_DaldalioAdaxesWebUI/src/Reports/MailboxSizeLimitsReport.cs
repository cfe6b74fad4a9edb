/*
 * Sets a fixed filter for normal user accounts with a mailbox (mailNickname and
 * msExchHomeServerName present) whose mDBUseDefaults is FALSE; the report takes no options.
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
	/// Provides information about the users that have mailbox limits defined
	/// </summary>
	public class MailboxSizeLimitsReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.MailboxSizeLimitsDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.MailboxSizeLimits; }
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

			// Same user and mailbox tests as the mailbox-enabled report, plus one extra condition.
			StringBuilder builder = new StringBuilder();

			builder.Append("(&");
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Person));
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectClass, ObjectClassNames.User));
			builder.Append(
				FilterBuilder.CreateBitAndMatch(
					AttributeNames.SamAccountType, Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT));
			builder.Append(
				FilterBuilder.Create(AttributeNames.MailNickname, "*", true));
			builder.Append(
				FilterBuilder.Create("msExchHomeServerName", "*", true));

			// Only the exact value FALSE matches, so users without mDBUseDefaults, or with TRUE,
			// are left out.
			builder.Append(
				FilterBuilder.Create("mDBUseDefaults", "FALSE"));

			builder.Append(")");

			gridView.SearchFilter = builder.ToString();			
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
