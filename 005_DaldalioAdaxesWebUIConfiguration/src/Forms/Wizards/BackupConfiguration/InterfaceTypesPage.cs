/*
 * Lets the user choose which web interface configurations the backup wizard backs up, using a
 * checked list over every configuration the configuration manager holds. Loading refills the list
 * and checks each configuration whose type is already in the wizard's InterfaceTypes, then offers
 * Back and Finish. Saving rewrites InterfaceTypes from the checked rows. Finish saves first, then
 * validates, and is cancelled when no row is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration
{
    /// <summary>
    /// The backup wizard's page that picks the web interfaces whose configurations are backed up:
    /// one check box per configuration, all checked at first.
    /// </summary>
    internal class InterfaceTypesPage : WizardPageBase
    {
        /// <summary>
        /// Shared with the wizard: its InterfaceTypes collection is read when the page loads and
        /// rewritten when it saves.
        /// </summary>
        private readonly IBackupConfigurationWizard wizard;
        private readonly CheckedListBox interfaceList;

        public InterfaceTypesPage(IBackupConfigurationWizard wizard)
        {
            this.wizard = wizard;
            // CheckOnClick lets one click toggle a row, and IntegralHeight false lets the list
            // fill its anchored size exactly.
            this.interfaceList = new CheckedListBox
            {
                Name = "interfaceList",
                CheckOnClick = true,
                IntegralHeight = false,
                Location = new Point(39, 30),
                Size = new Size(400, 250),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            this.BackColor = Color.White;
            this.Controls.Add(this.interfaceList);
        }

        public override string Title
        {
            get { return String.Empty; }
        }

        public override string Subtitle
        {
            get { return String.Empty; }
        }

        public override void UpdateData(bool save)
        {
            if (save)
            {
                // Cleared first so unchecked types drop out; afterwards the collection holds the
                // checked rows' types in list order.
                this.wizard.InterfaceTypes.Clear();
                foreach (WebInterfaceConfiguration config in this.interfaceList.CheckedItems)
                {
                    this.wizard.InterfaceTypes.Add(config.ConfigurationType);
                }
                return;
            }

            // Cleared before refilling so returning to the page does not duplicate rows.
            this.interfaceList.Items.Clear();
            foreach (WebInterfaceConfiguration config in WebInterfaceConfigurationManager.Instance.Configurations)
            {
                // Each row holds the configuration object itself; saving reads its
                // ConfigurationType back from the checked rows.
                this.interfaceList.Items.Add(config, this.wizard.InterfaceTypes.Contains(config.ConfigurationType));
            }
            // The last page: Back and Finish.
            this.wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Finish));
        }

        public override bool ValidateData()
        {
            if (this.interfaceList.CheckedItems.Count > 0)
            {
                return true;
            }
            // With no row checked, a warning balloon points at the list and the page stays
            // invalid.
            BalloonHelper.ShowBalloon(this.interfaceList, ToolTipIcon.Warning,
                Strings.NoWebInterfaceSelectedCaption, Strings.RestoreWizardSelectInterfaceTypes);
            return false;
        }

        public override void OnWizardFinish(CancelEventArgs e)
        {
            // Saving runs before validation, so InterfaceTypes reflects the list even when Finish
            // is then cancelled.
            this.UpdateData(true);
            e.Cancel = !this.ValidateData();
        }
    }
}
