using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// A combination of the control editbox, a readonly textbox with a domain name and a label.
    /// Is used for editing accounts' logon names.
    /// </summary>
    [ValidationProperty("UserName")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SamAccountNameEditor.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SamAccountNameEditor")]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class SamAccountNameEditor : ScriptControlBase, INamingContainer
    {
        #region Fields

        private const string defaultCssClass = "samAccountNameEditor";
        private const string domainTextBoxCssClass = defaultCssClass + "-domainTBox";
        private const string userTextBoxCssClass = defaultCssClass + "-userTBox";

        private TextBox domainTextBox;
		private TextBox userNameTextBox;

		#endregion

        #region ScriptControlBase implementation
        /// <summary>
        /// This method is intended to create child server controls if the derived control contains
        /// child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The child IDs are fixed because the client script and postbacks find the boxes by
            // these IDs inside the naming container.
            domainTextBox = new TextBox();
            domainTextBox.ID = "DTBox";
            Controls.Add(domainTextBox);

            domainTextBox.CssClass = domainTextBoxCssClass + " readonlyTextBox";
            // The domain box is read-only; only the user box takes input, and UserName is the
            // value that gets validated.
            domainTextBox.ReadOnly = true;

            userNameTextBox = new TextBox();
            userNameTextBox.ID = "UTBox";
            Controls.Add(userNameTextBox);

            userNameTextBox.CssClass = userTextBoxCssClass + " textBox";
        }

        /// <summary>
        /// The type of the outer tag that wraps around the rendering of the control
        /// and its children.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override bool IsClientSideInjectionEnabled
        {
            // despite the control has child controls, the implementation of the client script
            // doesn't need to scan child TextBox controls for V2.01
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adding css class name.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
        }
        #endregion

		#region Public members
		/// <summary>
        /// Gets or sets a value indicating whether the control is enabled.
        /// </summary>
        /// <returns>true if enabled; otherwise, false.</returns>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                // Child controls must exist before their Enabled state is copied, or the setter
                // would hit null boxes.
                EnsureChildControls();
                domainTextBox.Enabled = value;
                userNameTextBox.Enabled = value;

                base.Enabled = value;
            }
        }


		/// <summary>
		/// Gets or sets the domain name of the account.
		/// </summary>
		/// <value>The domain.</value>
        [DefaultValue("")]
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

				// Null or empty values are stored as given, without the trailing backslash.
				if (string.IsNullOrEmpty(value))
				{
					domainTextBox.Text = value;
				}
				else
				{
					// SAM accounts must be specified in terms of netbios,
					// because (according to the MSDN "Naming Properties"),
					// the Security Accounts Manager does not support distinguished names,
					// user principal names (UPNs), canonical names,
					// binary names, or effective names.
					string domainNetbios = AdsiHelper.ConvertToFlatDomain(value,
						HttpContextImpl.GetCurrent(Context));
					domainTextBox.Text = domainNetbios + "\\";
				}
            }
        }

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>The name of the user.</value>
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
		#endregion
    }
}
