/*
 * Property editor for a password entered twice. Its name cell carries the usual label plus a
 * second label for re-entry. Each value panel it creates, once data-bound, gives a PasswordEditor
 * the form's validator validation group and the target object's path as a string. Its client-side
 * type name is fixed rather than derived.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;
    using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

    public class UnicodePwdPropertyEditor : SmartPropertyEditor
    {
		private const string cssClass = "unicodePwdEditor";

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Appends the editor's class to any CssClass already set instead of replacing it.
			this.CssClass = HtmlUtils.AddCssClass(this.CssClass, cssClass);
		}

        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();
            this.PropertyNameLabel.Text = global::Resources.ManageDirectoryStrings.ChoosePassword;

            Label label = new Label();
            label.Text = global::Resources.ManageDirectoryStrings.ReEnterPassword;
            this.PropertyNameCell.Controls.Add(label);
            label.CssClass = "fieldName";
        }

        protected override string ClientSideTypeName
        {
            get { return "Daldalio.Adaxes.UnicodePwdPropertyEditor"; }
        }

        internal override ValueEditorPanel CreateValueEditorPanel(int index)
        {
            // Called once per value index. Each panel is the subclass below, so binding gets the
            // password-specific setup.
            return new UnicodePwdEditorPanel(index, this);
        }

        private class UnicodePwdEditorPanel : ValueEditorPanel
        {
            public UnicodePwdEditorPanel(int index, UnicodePwdPropertyEditor parentEditor)
                : base(index, parentEditor)
            {
            }

            public override void DataBind()
            {
                base.DataBind();

                // A panel whose editor is not a PasswordEditor keeps only what the base DataBind
                // set.
                PasswordEditor passwordEditor = this.ValueEditor as PasswordEditor;
                if (passwordEditor != null)
                {
                    passwordEditor.ValidationGroup = this.ParentEditor.ParentFormView.ValidatorValidationGroup;
                    // TargetObject is cast to DirectoryObjectInfo, and its Path is passed as a
                    // string.
                    passwordEditor.TargetObjectPath = ((Web.Common.DirectoryObjectInfo)this.ParentEditor.ParentFormView.TargetObject).Path.ToString();
                }
            }
        }
    }
}
