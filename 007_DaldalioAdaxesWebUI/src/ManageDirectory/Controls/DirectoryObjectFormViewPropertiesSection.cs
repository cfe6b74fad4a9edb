/*
 * Makes a properties section that shows one property editor per configured field in a form table,
 * with an optional remark label under it. Configure reads the field elements from the section's
 * configuration and adds an editor for each one. It passes a field's parameters to its editor only
 * when there are any. Editors is created lazily, on top of the properties table, after the child
 * controls are built. The remark label is created hidden and becomes visible only when it is given
 * text.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Security;

using ComponentArt.Web.UI;

using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory;

	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
		AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class DirectoryObjectFormViewPropertiesSection : DirectoryObjectPropertiesSection,
		IDirectoryObjectFormViewPropertiesSection
    {
        private const string remarkPanelCssClass = "formViewPropertiesSection-remark";

        /// <summary>
        /// Created on first read of Editors and then reused. It is bound to PropertiesTable, so the
        /// child controls must exist first.
        /// </summary>
        private PropertyEditorCollection editors;
        private Label remarkLabel;

        #region Properties

        /// <summary>
        /// Gets property editor collection.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual PropertyEditorCollection Editors
        {
            get
            {
                EnsureChildControls();
                if (editors == null)
                {
                    // The collection is built over PropertiesTable, which exists only after
                    // EnsureChildControls has run.
                    editors = new PropertyEditorCollection(PropertiesTable);
                }
                return editors;
            }
        }

        IPropertyEditorCollection IDirectoryObjectFormViewPropertiesSection.Editors
        {
            get { return Editors; }
        }

        /// <summary>
        /// Reads and writes remarkLabel directly. That label is created in
        /// PopulateSectionPaneContentPanel.
        /// </summary>
        public String Remark
        {
            get { return remarkLabel.Text; }
            set
            {
                remarkLabel.Text = value;
                // Setting null or an empty string hides the label, so no empty remark element is
                // rendered.
                remarkLabel.Visible = !String.IsNullOrEmpty(remarkLabel.Text);
            }
        }

        #endregion

        #region Overrides of DirectoryObjectSection

		#region Overrides of DirectoryObjectSection

		public override void Configure(DirectoryObjectSectionElement configElement,
			DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }

            base.Configure(configElement, objectTypeElementFacade);
			// Builds the child controls before any editor is added to the table.
			EnsureChildControls();

            DirectoryObjectFieldsSectionElement element = configElement as DirectoryObjectFieldsSectionElement;
            // Any other kind of section element keeps only the base configuration, and no editors
            // are created.
            if (element == null)
			{
				return;
			}

			// create editor for each field
			foreach (DirectoryObjectFieldElement fieldElement in element.SectionFields)
			{
				PropertyEditor editor = PropertyEditor.Create(fieldElement.Name, false);
				Editors.Add(editor);
				// An editor is configured only when its field has parameters, so a field with none
				// keeps its default settings.
				if (fieldElement.Parameters.Count > 0)
				{
					editor.Configure(fieldElement.Parameters);
				}
			}
        }

		#endregion

		#endregion

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, "form-section");
		}

		protected override void PopulateSectionPaneContentPanel()
		{
			base.PopulateSectionPaneContentPanel();
			HtmlUtils.AddCssClass(PropertiesTable, "form-mainTbl");

			remarkLabel = new Label();
			SectionPaneContentPanel.Controls.Add(remarkLabel);
			// The label starts hidden, and only setting a non-empty Remark makes it visible.
			remarkLabel.Visible = false;
			remarkLabel.CssClass = remarkPanelCssClass;
		}
	}
}
