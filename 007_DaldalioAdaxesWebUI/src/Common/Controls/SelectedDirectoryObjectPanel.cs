/*
 * Renders only the selected-object area as a script component. A container div holds an attention
 * pane with the no-selection text and a selected-objects pane that starts hidden on the client.
 * The client script receives just the folder of object-type icons. The CSS class names repeat
 * those of the full picker control's footer, so both render with the same styling.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Strings = Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [ClientScriptComponentType("Daldalio.Adaxes.SelectedDirectoryObjectPanel")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/SelectedDirectoryObjectPanel.js")]
    public class SelectedDirectoryObjectPanel : ScriptControlBase
    {
        #region Constants

        private const string selectedObjectsContainerPanelCssClass =
            "selectObjCtrl-selectedObjectsContainerPnl";
        private const string noSelectedObjectsPanelCssClass = "selectObjCtrl-noSelectedObjectPnl";
        private const string selectedObjectsPanelCssClass = "selectObjCtrl-selectedObjectsPnl";
        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Panel objectControlPanel = new Panel();
            Controls.Add(objectControlPanel);
            objectControlPanel.CssClass = selectedObjectsContainerPanelCssClass;

            Panel noSelectedObjectsPanel;
            noSelectedObjectsPanel = new Panel();
            objectControlPanel.Controls.Add(noSelectedObjectsPanel);
            noSelectedObjectsPanel.CssClass = "pane attentionPane " +
                noSelectedObjectsPanelCssClass;

            Label nosSelectedObjectsLabel = new Label();
            noSelectedObjectsPanel.Controls.Add(nosSelectedObjectsLabel);
            nosSelectedObjectsLabel.Text = Strings.NoSelectObjectDescription;

            Panel selectedObjectsPanel;
            selectedObjectsPanel = new Panel();
            objectControlPanel.Controls.Add(selectedObjectsPanel);
            selectedObjectsPanel.CssClass = "pane " + selectedObjectsPanelCssClass;

            // Hidden only on the client side, so the pane is still rendered and stays available to
            // the client script.
            selectedObjectsPanel.ClientVisible = false;
        }

        #region Rendering
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }

        }

        /// <summary>
        /// Unlike the full picker, this passes no postback references or delete icon, only the
        /// resolved icon folder.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (null == descriptor)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("objectTypeIconsDir",
                ResolveUrl("~/Images/ObjectTypeIcons/"));
        }
        #endregion Rendering
    }
}
