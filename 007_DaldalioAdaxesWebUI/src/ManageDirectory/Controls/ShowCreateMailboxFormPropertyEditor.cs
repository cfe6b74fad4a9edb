/*
 * Editor row whose values cell holds a script-backed panel with one checkbox and an info label.
 * The panel gives its client component the parent form view's client ID. The editor changes no
 * directory properties: it lists none as affected, binds no data and returns no modifications. The
 * checkbox is reachable only through ShowCreateMailboxCheckbox.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Collections.Generic;
	using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.Utils;

    public class ShowCreateMailboxFormPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// An empty shared array, so the editor claims no directory property.
        /// </summary>
        private static readonly string[] affectedPropertyNames = new string[] { };
		private const string cssClass = "createMailboxEditor";
		private const string infoLabelCssClass = "createMailboxEditor-info";
        private CreateMailboxCheckBoxPanel createMailboxCheckBoxPanel;

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();
            this.PropertyNameLabel.Text = global::Resources.ManageDirectoryStrings.ExchangeMailBox;
        }

        protected override void PopulatePropertyValuesCell()
        {
            // The panel keeps the form view passed here and reads its ClientID later, when the
            // script descriptor is built.
            this.createMailboxCheckBoxPanel = new CreateMailboxCheckBoxPanel(this.ParentFormView);

            this.PropertyValuesCell.Controls.Add(this.createMailboxCheckBoxPanel);
        }

        protected override IList<string> AffectedPropertyNames
        {
            get { return affectedPropertyNames; }
        }

        /// <summary>
        /// Returns true even though GetModifications yields nothing.
        /// </summary>
        protected override bool ContainsEditableControls
        {
            get { return true; }
        }

        protected override void DataBind(IDictionary<string, PropertyInfo> data)
        {
        }

        protected override PropertyModification[] GetModifications()
        {
            // Returns null rather than an empty array, so nothing is written from this row.
            return null;
        }

        public CheckBox ShowCreateMailboxCheckbox
        {
            get
            {
                this.EnsureChildControls();
                // EnsureChildControls creates the panel. The panel's own CheckBox getter then
                // builds the panel's children, so the checkbox is never null here.
                return this.createMailboxCheckBoxPanel.CheckBox;
            }
        }

        [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/CreateMailboxCheckBoxPanel.js")]
        [ClientScriptComponentType("Daldalio.Adaxes.CreateMailboxCheckBoxPanel")]
        private class CreateMailboxCheckBoxPanel : Common.Controls.ScriptControlBase
        {
            private DirectoryObjectFormView parentFormView;
            private CheckBox checkBox;

            public CreateMailboxCheckBoxPanel(DirectoryObjectFormView parentFormView)
            {
                this.parentFormView = parentFormView;
            }

            protected override void CreateChildControls()
            {
                this.checkBox = new CheckBox();
                this.checkBox.CssClass = "checkbox";
                this.checkBox.Text = global::Resources.ManageDirectoryStrings.ShowCreateMailboxFormAfterCreation;
                this.Controls.Add(this.checkBox);

                var infoLabel = new Label();
                this.Controls.Add(infoLabel);
                infoLabel.Text = global::Resources.ManageDirectoryStrings.IfMailboxNotCreatedAutomatically;
				// The "quiet" class is added alongside the info-label class.
				infoLabel.CssClass = infoLabelCssClass + " quiet";
            }

            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Div; }
            }

            protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
            {
                if (descriptor == null)
                {
                    throw new ArgumentNullException("descriptor");
                }

                base.BuildScriptDescriptor(descriptor);
                // Hands the client component the rendered ID of the form view this panel was built
                // with.
                descriptor.AddProperty("parentFormViewId", this.parentFormView.ClientID);
            }

            public CheckBox CheckBox
            {
                get
                {
                    this.EnsureChildControls();
                    return this.checkBox;
                }
            }
        }
    }
}
