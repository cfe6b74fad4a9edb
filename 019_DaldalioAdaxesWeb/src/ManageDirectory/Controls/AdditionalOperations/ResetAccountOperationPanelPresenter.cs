/*
 * Resets a computer account's password from the object management page. A link button asks for
 * confirmation in the browser before posting back. LoadView hides the panel unless the target is
 * an IADsUser whose userAccountControl, requested through AddRequiredProperties, carries a
 * workstation or server trust flag, and the user holds the force-change-password extended right.
 * On click, the password is set to the lowercased RDN value followed by a dollar sign, the result
 * is shown, and the page reloads with the object's restored path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class ResetAccountOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:ResetAccountOperationPanelPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public ResetAccountOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        #region AdditionalOperationPanelPresenter overrides

        /// <summary>
        /// Adds the required properties to the set of required properties.
        /// </summary>
        /// <param name="requiredProperties">The set of required properties.</param>
        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            // LoadView reads userAccountControl through GetPropertyValue, so it has to be
            // requested here.
            requiredProperties.Add("userAccountControl");
        }

        #endregion AdditionalOperationPanelPresenter overrides

        #region OperationPanelPresenter overrides

        protected override void InitView()
        {
            ILinkButton resetAccount = (ILinkButton)View.MainControl;
            resetAccount.Click += new EventHandler(LinkButton_Click);

            resetAccount.Text = Strings.ResetAccount;
            // The escaped message is placed inside a double-quoted JavaScript string. If the user
            // cancels confirm, the handler returns false and ASP.NET skips the postback.
            resetAccount.OnClientClick = string.Format(CultureInfo.InvariantCulture, "return confirm(\"{0}\");", JavaScriptUtils.EscapeString(Strings.ResetComputerAccountConfirm, false));
        }

        protected override void LoadView()
        {
            base.LoadView();

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            // Computer objects are handled through IADsUser here, and a target without that
            // interface cannot have its password set.
            if ((View.TargetObject.AdmObject as IADsUser) == null)
            {
                View.Visible = false;
                return;
            }

            // Only workstation (0x1000) and server (0x2000) trust accounts are computer accounts.
            ADS_USER_FLAG_ENUM accountControl = View.TargetObject.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");
            // Masking with both flags gives a non-zero value when either trust bit is set; a value
            // with neither bit set yields zero and hides the panel.
            if ((accountControl & (ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT | ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT)) == 0)
            {
                View.Visible = false;
                return;
            }

            // Resetting needs the same extended right as a user password reset.
            if (!View.TargetObject.AllowedOperationsInfo.IsExtendedRightGranted(ExtendedRights.UserForceChangePassword))
            {
                View.Visible = false;
            }
        }

        #endregion OperationPanelPresenter overrides

        #region Event handlers

        private void LinkButton_Click(object sender, EventArgs e)
        {
            Rdn accountRdn = new Rdn(View.TargetObject.AdmObject.Name);
            // For an object whose Rdn value is WS01, the new password is ws01$.
            string newPassword = accountRdn.Value.ToLowerInvariant() + '$';

            OperationResult funcResult;
            // Only COMException is caught, and success and failure both read the last operation
            // info from the same AdmObject.
            try
            {
                ((IADsUser)View.TargetObject.AdmObject).SetPassword(newPassword);
                funcResult = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(View.TargetObject.AdmObject));
            }
            catch (COMException comExc)
            {
                funcResult = OperationResult.CreateErrorOperationResult(comExc, AdsiHelper.GetLastOperationInfo(View.TargetObject.AdmObject));
            }
            
            // The object's path is rebuilt after the operation, and the page is reloaded with it.
            string objectPath = AdsiHelper.RestoreObjectPath(View.TargetObject.AdmObject);
            View.Page.DisplayResult(funcResult);
            RedirectToSamePageWithUpdatedPath(objectPath);

        }

        #endregion Event handlers
    }
}
