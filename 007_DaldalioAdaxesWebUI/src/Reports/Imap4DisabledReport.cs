/*
 * Builds a fixed LDAP filter for normal user accounts that have a mail nickname and a
 * protocolSettings value containing IMAP4§, but none containing IMAP4§1§; the report has no
 * options.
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
	/// Provides information about all the users with built-in IMAP4 protocol disabled.
	/// </summary>
	public class Imap4DisabledReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.Imap4DisabledDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.Imap4Disabled; }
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

			// All conditions are ANDed. Person category plus user class leaves out contacts and
			// computer objects, and the sAMAccountType bit match keeps only normal user accounts.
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

			// Requires some protocolSettings value that contains IMAP4§, so users with no IMAP4
			// entry at all are not listed.
			builder.Append(
				FilterBuilder.Create(
					AttributeNames.ProtocolSettings, "*IMAP4" + "§" + "*",true));

			// Negated pattern: a user with any value containing IMAP4§1§ is excluded, while one
			// whose only IMAP4 value contains IMAP4§0§ passes this test and the one above.
			builder.Append(
				FilterBuilder.CreateNegation(
					FilterBuilder.Create(AttributeNames.ProtocolSettings, 
						"*IMAP4" + 
						"§" + 
						"1" + 
						"§" + "*",
						true))
			);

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
