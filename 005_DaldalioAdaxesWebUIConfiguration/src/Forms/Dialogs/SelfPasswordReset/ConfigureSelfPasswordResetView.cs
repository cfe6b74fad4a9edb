/*
 * Lets the user edit the password self-service settings of the web interface. SetData copies a
 * settings object into three availability checkboxes, a prompt checkbox and a frequency combo, and
 * GetDataFromControls writes the controls back into a settings object. The frequency combo is
 * enabled only while the prompt checkbox is checked. SetData must run before GetDataFromControls,
 * because it replaces the combo items with ComboBoxItem entries and selects one, and
 * GetDataFromControls reads that selection.
 */
using System;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SelfPasswordReset
{
    internal sealed partial class ConfigureSelfPasswordResetView : UserControl
    {
        #region Constructor
        public ConfigureSelfPasswordResetView()
        {
            InitializeComponent();
            // Replaces the button captions set by the designer resources with the shared localized
            // OK and Cancel strings.
            InitControls();
        }
        #endregion

        #region Init controls
        #region Initialize
        private void InitControls()
        {
            OkButton.Text = Strings.Ok;
            CancelButton.Text = Strings.Cancel;
        }
        #endregion
        #endregion

        #region Data to Controls
        #region SetData(data)
        internal void SetData(Settings.WebInterfacePasswordSelfServiceComponentSettings data)
        {
            //
            // 1. Avail
            //
            showEnrolCheck.Checked = data.ShowEnrollLink;
            showReenrollCheck.Checked = data.ShowReenrollLink;
            showDisenrollCheck.Checked = data.ShowDisenrollLink;

            //
            // 2. Prompt
            //
            promptEnabledCheck.Checked = data.UserPssPromptConfigEnabled;

            // Clearing drops the designer's string items and any entries left by an earlier
            // SetData call. Every call therefore ends with exactly two entries in this order:
            // index 0 is EveryTime and index 1 is OnceADay.
            showPssCombo.Items.Clear();
            showPssCombo.Items.Add(new ComboBoxItem(Web.Common.UserPssPromptFrequency.EveryTime,
                Strings.UserPssPromptFrequency_EveryTime));

            showPssCombo.Items.Add(new ComboBoxItem(Web.Common.UserPssPromptFrequency.OnceADay,
    Strings.UserPssPromptFrequency_OnceADay));

            // EveryTime is the fallback. Any PromptUserToEnroll value other than OnceADay selects
            // index 0, so such a value is saved back as EveryTime.
            showPssCombo.SelectedIndex = 0;

            if (data.PromptUserToEnroll == Web.Common.UserPssPromptFrequency.OnceADay)
            {
                showPssCombo.SelectedIndex = 1;
            }


            //
            // 3. Update controls
            //
            promptEnabledCheck.CheckedChanged -= PromptEnabledCheckOnCheckedChanged;
            // Removing the handler before adding it keeps a single subscription when SetData runs
            // more than once; otherwise every call would attach one more handler.
            promptEnabledCheck.CheckedChanged += PromptEnabledCheckOnCheckedChanged;

            // On the first call the checkbox was set before the handler was attached, so no event
            // has synced the combo yet; this call does it directly.
            UpdateControls();
        }
        #endregion
        #endregion

        #region Controls to Data
        #region GetDataFromControls(data)
        internal void GetDataFromControls(Settings.WebInterfacePasswordSelfServiceComponentSettings data)
        {
            //
            // 1. Avail
            //
            data.ShowEnrollLink = showEnrolCheck.Checked;
            data.ShowReenrollLink = showReenrollCheck.Checked;
            data.ShowDisenrollLink = showDisenrollCheck.Checked;

            //
            // 2. Prompt
            //
            data.UserPssPromptConfigEnabled = promptEnabledCheck.Checked;
            // Reads the enum back from the selected item's Tag. If no item is selected, because
            // SetData never ran, SelectedItem is null and dereferencing Tag throws.
            data.PromptUserToEnroll = (Web.Common.UserPssPromptFrequency)(((ComboBoxItem)showPssCombo.SelectedItem).Tag);
        }
        #endregion
        #endregion


        #region PromptEnabledCheckOnCheckedChanged()
        private void PromptEnabledCheckOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            UpdateControls();
        }
        #endregion

        #region UpdateControls()
        private void UpdateControls()
        {
            // Only the combo depends on the prompt checkbox; the availability checkboxes stay
            // enabled whatever its state.
            showPssCombo.Enabled = promptEnabledCheck.Checked;
        }
        #endregion
    }
}
