/*
 * Builds a fixed LDAP filter for normal user accounts with a mail nickname and an
 * msExchHomeServerName value. Their protocolSettings must either have no IMAP4§ entry at all or
 * have one containing IMAP4§1§; the report has no options.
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
	/// Provides information about built-in IMAP4 protocol-enabled users.
	/// </summary>
	public class Imap4EnabledReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.Imap4EnabledDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.Imap4Enabled; }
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

			// Person category, user class and the normal-account bit match together keep only
			// ordinary user accounts.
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
			// Requires a home server value, which the IMAP4-disabled report does not test.
			builder.Append(
				FilterBuilder.Create("msExchHomeServerName", "*", true));

			// The OR lets users without any IMAP4 entry match as well. A user whose only IMAP4
			// value contains IMAP4§0§ fails both branches and is left out.
			builder.Append("(|");

			builder.Append(
				FilterBuilder.CreateNegation(
					FilterBuilder.Create(AttributeNames.ProtocolSettings, 
						"*IMAP4" + "§" + "*",
						true)));

			builder.Append(
				FilterBuilder.Create(AttributeNames.ProtocolSettings, 
					"*IMAP4" + 
						"§" + 
						"1" +
						"§" + "*",
					true)
			);

			// Closes the OR and then the outer AND.
			builder.Append("))");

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
