/*
 * Renders a hyperlink that opens an attached dialog in the browser, or shows an alert instead when
 * an error message is set. The hyperlink is created as the panel's child, and the attached dialog
 * is added as a child too. Both the Dialog and OpenDialogErrorMessage setters rewrite the link's
 * NavigateUrl, and a non-empty error message takes precedence over the dialog.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class DialogHyperLink : Panel, IDialogLink
	{
		#region Constants
		private const string defaultCssClass = "dialogLnk";
		#endregion

		#region Methods
		/// <summary>
		/// Creates only the hyperlink; every property that touches it calls EnsureChildControls
		/// first, so this field is set before use.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.link = new HyperLink();
			Controls.Add(this.link);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion

		#region Properties

		[System.ComponentModel.Localizable(true)]
        [System.ComponentModel.DefaultValue("")]
		public string LinkText
		{
			get
			{
				EnsureChildControls();
				return this.link.Text;
			}
			set
			{
				EnsureChildControls();
				this.link.Text = value;
			}
		}

        [System.ComponentModel.DefaultValue("")]
		public string LinkCssClass
		{
			get
			{
				EnsureChildControls();
				return this.link.CssClass;
			}
			set
			{
				EnsureChildControls();
				this.link.CssClass = value;
			}
		}


		public Dialog Dialog
		{
			get { return dialog; }
			set 
			{
				// Detaches the previous dialog before attaching the new one, so the panel never
				// holds two dialogs. With no error message the URL follows the dialog; with one,
				// the alert URL is left untouched.
				EnsureChildControls();
				if(this.dialog != null)
				{
					this.Controls.Remove(this.dialog);
					if (String.IsNullOrEmpty(OpenDialogErrorMessage))
						this.link.NavigateUrl = null;
				}
				this.dialog = value;
				if(this.dialog != null)
				{
					this.Controls.Add(this.dialog);
					if (String.IsNullOrEmpty(OpenDialogErrorMessage))
						this.link.NavigateUrl = "javascript:{$find('" + this.dialog.ClientID + "').open()}";
				}
			}
		}

        IDialog IDialogLink.Dialog
        {
            get { return this.Dialog; }
        }

        string IDialogLink.OpenDialogErrorMessage
        {
            get { return this.OpenDialogErrorMessage;}
            set { this.OpenDialogErrorMessage = value;}
        }

        /// <summary>
        /// Setting a different non-empty message replaces the link URL with an alert, overriding any
        /// dialog link; clearing it restores the dialog link; setting the same value changes nothing.
        /// </summary>
        public string OpenDialogErrorMessage
        {
            get { return ((string)ViewState["OpenDialogErrorMessage"]) ?? String.Empty; }
            set
            {
                EnsureChildControls();
                // The getter maps a missing value to empty, so assigning null to an unset message
                // still passes this check, stores null and rebuilds the dialog URL.
                if (OpenDialogErrorMessage != value)
                {
                    ViewState["OpenDialogErrorMessage"] = value;
                    if (String.IsNullOrEmpty(value))
                        link.NavigateUrl = this.dialog != null ? "javascript:{$find('" + this.dialog.ClientID + "').open()}" : null;
                    else
                        link.NavigateUrl = String.Format(
                            CultureInfo.InvariantCulture,
                            "javascript:{{alert({0})}}",
                            JavaScriptUtils.EscapeString(value, true)
                            );
                }
            }
        }

		#endregion Properties

		#region Fields
		HyperLink link;
        Dialog dialog;
        #endregion Fields
    }
}
