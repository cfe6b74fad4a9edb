/*
 * Disables the target account after a browser confirmation. AddRequiredProperties requests
 * userAccountControl and objectGuid. LoadView hides the panel when there is no target, when the
 * account is already disabled, or when userAccountControl may not be modified. Otherwise it sets a
 * confirm() prompt; for computers the prompt includes the object name and its domain. The click
 * handler calls AdsiHelper.DisableAccount, shows the result and redirects to the returned path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class DisableAccountOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public DisableAccountOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
                throw new ArgumentNullException("requiredProperties");

            base.AddRequiredProperties(requiredProperties);

            requiredProperties.Add("userAccountControl");
            requiredProperties.Add("objectGuid");
        }

        protected override void InitView()
        {
            base.InitView();

            var linkButton = (ILinkButton)View.MainControl;
            linkButton.Click += LinkButton_Click;
            linkButton.Text = Strings.DisableAccount;
        }

        protected override void LoadView()
        {
            base.LoadView();

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (View.TargetObject.Disabled)
            {
                View.Visible = false;
                return;
            }

            // The permission check is made on userAccountControl, the same property
            // AddRequiredProperties adds.
            if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("userAccountControl"))
            {
                View.Visible = false;
                return;
            }

            String confirm;
            // The object type is compared ignoring case, so "Computer" also matches. The template
            // is formatted in the current culture with the object name followed by the domain
            // taken from the object's path.
            if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "computer"))
            {
                var domain = AdsiHelper.GetObjectDomain(View.TargetObject.Path);
                confirm = string.Format(CultureInfo.CurrentCulture,
                    Strings.DisableComputerAccountConfirmTemplate,
                    View.TargetObject.Name,
                    domain);
            }
            else
            {
                confirm = Strings.YouSureDisableAccount;
            }

            var linkButton = (ILinkButton)View.MainControl;
            // EscapeString prepares the text for the double-quoted JavaScript string literal. When
            // the user declines, confirm() returns false, which cancels the postback.
            linkButton.OnClientClick = string.Format(
                CultureInfo.InvariantCulture,
                "return confirm(\"{0}\");",
                JavaScriptUtils.EscapeString(confirm, false));
        }

        private void LinkButton_Click(object sender, EventArgs e)
        {
            // DisableAccount fills newPath, and the redirect below follows it.
            var newPath = String.Empty;
            var operationResult = AdsiHelper.DisableAccount(View.TargetObject.AdmObject, out newPath);

            View.Page.DisplayResult(operationResult);
            RedirectToSamePageWithUpdatedPath(newPath);
        }
    }
}
