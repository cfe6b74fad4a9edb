using System;
using System.Globalization;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Common;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Represents a custom visualizer for the target object of Exchange operations.
    /// </summary>
    public class ExchangeOperationInfoTargetObjectVisualizer : OperationInfoDirectoryObjectVisualizer
    {
        /// <summary>
        /// Creates target object info panel. Adds alias, email and mailbox store information to the panel.
        /// </summary>
        /// <param name="operationInfo">OperationInfo from which informtion is taken.</param>
        /// <returns>The target object info panel.</returns>
        protected override Panel CreateTargetObjectInfoPanel(OperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                throw new ArgumentNullException("operationInfo");
            }

            Panel targetObjectPanel = base.CreateTargetObjectInfoPanel(operationInfo);

            // Each extra value is shown only when present; a null means the operation did not
            // record it, and the label is skipped.
            string alias = (string)operationInfo.GetExtraInfo("mailNickname");
            if (alias != null)
            {
                Label aliasLabel = new Label();
                aliasLabel.Text = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.AliasTemplate, alias);
                targetObjectPanel.Controls.Add(aliasLabel);
            }

            string email = (string)operationInfo.GetExtraInfo("mail");
            if (email != null)
            {
                Label emailLabel = new Label();
                emailLabel.Text = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.EmailTemplate, email);
                targetObjectPanel.Controls.Add(emailLabel);
            }

            // The store is shown as the raw homeMDB value, formatted into the template without
            // being resolved.
            string homeMDB = (string)operationInfo.GetExtraInfo("homeMDB");
            if (homeMDB != null)
            {
                Label homeMDBLabel = new Label();
                homeMDBLabel.Text = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.MailboxStoreTemplate, homeMDB);
                targetObjectPanel.Controls.Add(homeMDBLabel);
            }

            return targetObjectPanel;
        }
    }
}
