/*
 * Offers enabling a disabled account. LoadView hides the panel when there is no target, when
 * userAccountControl may not be modified, or when the account is not disabled. The click handler
 * calls AdsiHelper.EnableAccount, shows the result and redirects to the path it returns.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class EnableAccountOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public EnableAccountOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
                throw new ArgumentNullException("requiredProperties");

            base.AddRequiredProperties(requiredProperties);

            requiredProperties.Add("userAccountControl");
        }

        protected override void InitView()
        {
            var linkButton = (ILinkButton)View.MainControl;
            linkButton.Click += LinkButton_Click;
            linkButton.Text = Strings.EnableAccount;
        }

        protected override void LoadView()
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("userAccountControl"))
            {
                View.Visible = false;
                return;
            }

            // This is the last check: only a disabled account keeps the panel visible, the reverse
            // of the check in the disable panel.
            if (!View.TargetObject.Disabled)
            {
                View.Visible = false;
            }
        }

        private void LinkButton_Click(object sender, EventArgs e)
        {
            // EnableAccount fills newPath, and the redirect below follows it.
            var newPath = String.Empty;
            var operationResult = AdsiHelper.EnableAccount(View.TargetObject.AdmObject, out newPath);

            View.Page.DisplayResult(operationResult);
            RedirectToSamePageWithUpdatedPath(newPath);
        }
    }
}
