/*
 * Last wizard page: it composes the summary in infoLabel and enables Back and Finish. The text is
 * an intro naming this computer's fully qualified DNS name, worded by whether any interfaces will
 * be created. Then come the new interfaces followed by the enabled ones allowed on this computer,
 * and a closing note. If composing fails, the icon and label stay hidden.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.Web.Migration.UI.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    internal partial class ReadyPage : WizardPageBase
    {
        /// <summary>
        /// Cap for each list and for the printed list. A list that goes past it ends with a null
        /// marker that prints as an ellipsis.
        /// </summary>
        const int maxAvailableWebUICount = 11;
        private IMigrateConfigurationWizard wizard;

        public ReadyPage(IMigrateConfigurationWizard wizard)
        {
            InitializeComponent();

            this.wizard = wizard;
            pageTitle.ForeColor = Program.AccentColor;
        }

        public override string Title
        {
            get { return String.Empty; }
        }

        public override string Subtitle
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Acts only when the page is shown; taking data from the controls has nothing to store.
        /// </summary>
        public override void UpdateData(bool fromControls)
        {
            if (!fromControls)
            {
                wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Finish));
                // Hidden first so that a failure below leaves no stale text visible.
                pictureBox1.Visible = false;
                infoLabel.Visible = false;
                try
                {
                    UpdateInformationText();

                    pictureBox1.Visible = true;
                    infoLabel.Visible = true;
                }
                catch (Exception)
                {
                }
            }
        }

        private void UpdateInformationText()
        {
            IList<string> newInterfaces = GetNewWebInterfaces();
            string avaliableInterfacesIntroduction = newInterfaces.Count > 0
                ? Strings.AvailableWebInterfacesIntroWithNew
                : Strings.AvailableWebInterfacesIntroNoNew;
            var hostName = SafeNativeMethods.GetComputerName(
                Interop.ComputerNameFormat.DnsFullyQualified);
            var intro = String.Format(System.Globalization.CultureInfo.CurrentCulture, avaliableInterfacesIntroduction, hostName);

            IList<string> availableInterfaces = GetAvailableWebInterfaces();

            List<string> availableAndNewInterfaces = new List<string>();
            availableAndNewInterfaces.AddRange(newInterfaces);
            availableAndNewInterfaces.AddRange(availableInterfaces);

            // New interfaces come first, so they take precedence when the printed list hits the
            // cap. For example, 3 new and 12 available give 3 new names, 8 available names and
            // then an ellipsis.
            var interfacesList = availableAndNewInterfaces.Count == 0 ?
                Strings.None :
                CreateInterfaceList(availableAndNewInterfaces);

            // Invariant culture is used because the format only joins the three parts with blank
            // lines.
            var text = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\n\n{1}\n\n{2}", intro, interfacesList, Strings.AvailableWebInterfacesEnding);
            infoLabel.Text = text;
        }

        /// <summary>
        /// Entries are separated by line breaks. A null or empty entry, or reaching the cap, writes
        /// an ellipsis and stops, so a null marker at the end of the new list hides all available
        /// names.
        /// </summary>
        private static string CreateInterfaceList(List<string> availableAndNewInterfaces)
        {
            StringBuilder sb = new StringBuilder();
            int n = 0;

            foreach (var name in availableAndNewInterfaces)
            {
                if (sb.Length != 0)
                {
                    sb.AppendLine();
                }

                if (String.IsNullOrEmpty(name) || n >= maxAvailableWebUICount)
                {
                    sb.Append("           ...");
                    break;
                }
                else
                {
                    sb.AppendFormat("      ● {0}", name);
                    n++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lists the display names of enabled configurations allowed on this computer. A null
        /// marker is added when a twelfth qualifying configuration exists.
        /// </summary>
        private List<string> GetAvailableWebInterfaces()
        {
            var availableWebInterfaces = new List<string>();
            int count = 0;

            using (new WinForms.Common.Utils.WaitCursor())
            {
                var webConfigs = wizard.ServiceWebConfigs;
                if (webConfigs != null)
                {
                    // The reference carries this computer's unique-id name as its GUID, so
                    // IsAllowedOn tests the configuration against this computer.
                    Adsi.AdmObjectReference adminObject = new Adsi.AdmObjectReference();
                    adminObject.ObjectGuid = SafeNativeMethods.GetComputerName(
                        Interop.ExtendedNameFormat.UniqueId);
                    foreach (var webConfig in webConfigs)
                    {
                        if (webConfig != null &&
                            webConfig.Enabled &&
                            webConfig.IsAllowedOn(adminObject))
                        {
                            if (count >= maxAvailableWebUICount)
                            {
                                availableWebInterfaces.Add(null);
                                break;
                            }

                            var map = new DestinationConfigItem(webConfig);
                            availableWebInterfaces.Add(map.DisplayName);
                            count++;
                        }
                    }
                }
            }

            return availableWebInterfaces;
        }

        private List<string> GetNewWebInterfaces()
        {
            var newWebInterfaces = new List<string>();
            var map = wizard.ConfigMap;
            if (map != null)
            {
                int i = 0;

                foreach (var item in map)
                {
                    // Only checked mappings whose destination portal does not exist yet and must
                    // be created are listed as new, and only they count towards the cap.
                    if (item != null &&
                        item.Checked && item.DestinationConfig != null &&
                        item.DestinationConfig.MustBeCreated)
                    {
                        // A twelfth qualifying item adds the null marker instead of its name.
                        if (i >= maxAvailableWebUICount)
                        {
                            newWebInterfaces.Add(null);
                            break;
                        }

                        newWebInterfaces.Add(item.DestinationConfig.DisplayName);
                        i++;
                    }
                }
            }

            return newWebInterfaces;
        }
    }
}
