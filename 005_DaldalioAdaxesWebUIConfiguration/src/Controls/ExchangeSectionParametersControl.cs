using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// Exchange section settings edit form.
    /// </summary>
    internal partial class ExchangeSectionParametersControl : UserControl
    {
        /// <summary>
        /// One instance is shared by SetData and GetDataFromControl, so GetDataFromControl relies
        /// on the Subset assigned by an earlier SetData call.
        /// </summary>
        private ControlData controlData = new ControlData();

        public ExchangeSectionParametersControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets controls data.
        /// </summary>
        /// <param name="objectType">Object type.</param>
        /// <param name="section">Exchange section.</param>
        internal void SetData(string objectType, WebInterfaceExchangeSectionSettings section)
        {
            this.showEditButtonCBox.Checked = section.ShowEditButton;

            controlData.Bag = section.ExchangeProperties.Bag;
            // Bag and Subset must both be assigned before the tree control receives controlData
            // below.
            controlData.Subset = ControlDataBuilder.GetSubset(objectType);

            propertiesTreeCtl.SetData(controlData);
        }

        /// <summary>
        /// Gets controls data.
        /// </summary>
        /// <param name="section">Exchange section.</param>
        internal void GetDataFromControl(WebInterfaceExchangeSectionSettings section)
        {
            section.ShowEditButton = this.showEditButtonCBox.Checked;

            // Points the bag at the target section before GetData, so the tree control works
            // against the section being saved rather than the one last loaded.
            controlData.Bag = section.ExchangeProperties.Bag;
            propertiesTreeCtl.GetData(controlData);
        }

        /// <summary>
        /// Displays error message (balloon tooltip).
        /// </summary>
        /// <param name="title">Message title.</param>
        /// <param name="text">Message text.</param>
        public void ShowError(string title, string text)
        {
            Daldalio.Adaxes.WinForms.Common.Utils.BalloonHelper.Show(toolTip, 
                propertiesTreeCtl, ToolTipIcon.Error, 
                Resources.Strings.ExchangePropertiesMessageTitle_NoPropertiesSelected,
                Resources.Strings.ExchangePropertiesMessageText_SpecifyAvailableProperties);
        }

        /// <summary>
        /// <see cref="Control.Dispose(bool)"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Fix bug in ToolTip object when handle is not destroyed
                toolTip.Active = false;
                toolTip.RemoveAll();

                // The tooltip was created with this container, so this also disposes it, after it
                // has been deactivated and emptied above.
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
