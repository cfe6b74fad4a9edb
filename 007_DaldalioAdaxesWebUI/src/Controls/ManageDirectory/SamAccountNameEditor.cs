/*
 * Renders a SAM account name as two text boxes, a read-only domain prefix and an editable user
 * name, with UserName exposed for validation. Each public property forwards to a child text box
 * and calls EnsureChildControls first, so it works whether it is touched before or after
 * CreateChildControls. Setting Domain converts the value to a flat domain name and appends a
 * backslash, so a flat name X shows as X\ before the user name. Reading Domain returns that
 * prefixed text, not the value originally assigned.
 */
using System.Security.Permissions;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// Sam account name editor control for editing user's sam account name.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ClientScriptComponentType("Daldalio.Adaxes.SamAccountNameEditorControl")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/SamAccountNameEditorControl.js")]
	[ValidationProperty("UserName")]
	public class SamAccountNameEditor : ScriptControlBase, INamingContainer
	{
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				// Enabled is pushed to both text boxes as well as to the container, so they must
				// exist first.
				EnsureChildControls();
				domainTextBox.Enabled = value;
				userNameTextBox.Enabled = value;
				base.Enabled = value;
			}
		}

		[DefaultValue("")]
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string", Justification = "Must be string.")]
		public string Domain
		{
			get
			{
				EnsureChildControls();
				return domainTextBox.Text;
			}
			set
			{
				EnsureChildControls();
				// Null or empty is assigned as is, clearing the prefix without adding a backslash.
				if (string.IsNullOrEmpty(value))
				{
					domainTextBox.Text = value;
				}
				else
				{
					string flatDomain = AdsiHelper.ConvertToFlatDomain(value);
					// The trailing backslash makes the prefix read as domain\ in front of the user
					// name box.
					domainTextBox.Text = flatDomain + "\\";
				}
			}
		}

		[DefaultValue("")]
		public string DomainTextBoxCssClass
		{
			get
			{
				EnsureChildControls();
				return domainTextBox.CssClass;
			}
			set
			{
				EnsureChildControls();
				domainTextBox.CssClass = value;
			}
		}

		[DefaultValue(typeof(Unit), "")]
		public Unit DomainTextBoxWidth
		{
			get
			{
				EnsureChildControls();
				return domainTextBox.Width;
			}
			set
			{
				EnsureChildControls();
				domainTextBox.Width = value;
			}
		}

		[DefaultValue("")]
		public string UserNameTextBoxCssClass
		{
			get
			{
				EnsureChildControls();
				return userNameTextBox.CssClass;
			}
			set
			{
				EnsureChildControls();
				userNameTextBox.CssClass = value;
			}
		}

		[DefaultValue(typeof(Unit), "")]
		public Unit UserNameTextBoxWidth
		{
			get
			{
				EnsureChildControls();
				return userNameTextBox.Width;
			}
			set
			{
				EnsureChildControls();
				userNameTextBox.Width = value;
			}
		}

		[DefaultValue("")]
		public string UserName
		{
			get
			{
				EnsureChildControls();
				return userNameTextBox.Text;
			}
			set
			{
				EnsureChildControls();
				userNameTextBox.Text = value;
			}
		}

		protected override void CreateChildControls()
		{
			domainTextBox = new TextBox();
			// The margin separates the domain prefix from the user name box.
			domainTextBox.Style[HtmlTextWriterStyle.MarginRight] = "5px";
			// The domain is display-only; users edit only the user name.
			domainTextBox.ReadOnly = true;
			Controls.Add(domainTextBox);
			userNameTextBox = new TextBox();
			Controls.Add(userNameTextBox);
		}

		/// <summary>
		/// Created in CreateChildControls; every accessor calls EnsureChildControls before using
		/// these.
		/// </summary>
		private TextBox domainTextBox;
		private TextBox userNameTextBox;
	}
}
