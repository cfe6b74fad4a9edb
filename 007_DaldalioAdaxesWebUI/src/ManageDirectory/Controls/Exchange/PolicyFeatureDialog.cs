/*
 * Dialog for choosing a mailbox policy by picking an object from a list box opened from a text
 * box. The constructor builds the caption label and the policy editor immediately, so the
 * write-only DialogCaption, PolicyEditorDialogTitle and AllowEmpty setters work straight after
 * construction. SetRecipientInfo later passes the recipient path to the editor. BuildCssClass adds
 * an extra editor class when empty values are allowed.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using IAdmExchangeMailboxFeature = Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailboxFeature;
using DirectoryObjectInfo = Daldalio.Adaxes.Web.Common.DirectoryObjectInfo;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/PolicyFeatureDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.PolicyFeatureDialog")]
	public class PolicyFeatureDialog : MailboxFeaturePropertiesDialog
	{
		private const string defaultCssClass = "policyFeatureDlg";
		private const string policyEditorCssClass = "policyFeatureDlg-policyEditor";
        private const string allowEmptyEditorCssClass = "allowEmptyEditor";

		private Label titleLabel;
		private SelectObjectTextBox policyEditor;

        public PolicyFeatureDialog(string policyType)
        {
            DialogWidth = 475; // px

            Panel captionPanel = new Panel();
            ContentPanel.Controls.Add(captionPanel);

            // Create title
            titleLabel = new Label();
            captionPanel.Controls.Add(titleLabel);
            // Default caption text, which the DialogCaption setter overwrites.
            titleLabel.Text = global::Resources.ManageDirectoryStrings.OutlookWebAppMailboxPolicy;

            // Create policy editor
            if (StringComparer.OrdinalIgnoreCase.Equals(policyType, "ActiveSyncPolicy"))
            {
                policyEditor = new SelectObjectTextBox(new ActiveSyncPolicyListBox());
            }
            else
            {
                policyEditor = new SelectObjectTextBox(new PolicyListBox(policyType));
            }

            ContentPanel.Controls.Add(policyEditor);

            policyEditor.CssClass = policyEditorCssClass;
            // The editor's own selection dialog is 600 px wide, wider than this 475 px dialog.
            policyEditor.DialogWidth = 600;
        }
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);

            // AllowEmpty is read when the CSS is built, so the allowEmptyEditor class reflects the
            // value set before rendering.
            if (policyEditor.AllowEmpty)
            {
                policyEditor.CssClass += " " + allowEmptyEditorCssClass;
            }
		}

		/// <summary>
		/// Returns true without inspecting allowedOperations, so this dialog is not restricted by
		/// the operation set.
		/// </summary>
		public override bool ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			return true;
		}

        public override void LoadData(IAdmExchangeMailboxFeature feature)
        {
        }

		/// <summary>
		/// Rejects null and lets the base dialog handle the recipient, then copies
		/// recipientInfo.Path to the editor.
		/// </summary>
		public override void SetRecipientInfo(DirectoryObjectInfo recipientInfo)
		{
			if (recipientInfo == null)
			{
				throw new ArgumentNullException("recipientInfo");
			}

			base.SetRecipientInfo(recipientInfo);

			EnsureChildControls();
			policyEditor.RecipientPath = recipientInfo.Path;
		}

		public string PolicyEditorDialogTitle
		{
			set { policyEditor.DialogTitle = value; }
		}

		public string DialogCaption
		{
			set { titleLabel.Text = value; }
		}

        public bool AllowEmpty
        {
            set { policyEditor.AllowEmpty = value; }
        }
    }
}
