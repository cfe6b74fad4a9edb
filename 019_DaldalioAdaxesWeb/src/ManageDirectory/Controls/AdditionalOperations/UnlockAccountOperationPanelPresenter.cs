/*
 * Unlocks a locked user account from the object management page. LoadView shows the link only when
 * the user may modify lockoutTime, the target is an IAdmUser and the account is currently locked.
 * On click, AdsiHelper.UnlockAccount does the work, the result is displayed, and the page reloads
 * with the path it returns.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class UnlockAccountOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:UnlockAccountOperationPanelPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public UnlockAccountOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        {}

        #region OperationPanelPresenter overrides

        protected override void InitView()
        {
            ILinkButton unlockAccount = (ILinkButton)View.MainControl;
            unlockAccount.Click += new EventHandler(LinkButton_Click);

            unlockAccount.Text = Strings.UnlockAccount;
        }

        protected override void LoadView()
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            // The permission check runs before the IAdmUser cast, so an object whose lockoutTime
            // cannot be modified is hidden without its lock state being read.
            if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("lockoutTime"))
            {
                View.Visible = false;
                return;
            }

            IAdmUser user = View.TargetObject.AdmObject as IAdmUser;
            if (user == null)
            {
                View.Visible = false;
                return;
            }

            // The link appears only for locked accounts, so unlocked users and computers never
            // show it.
            if (!user.IsAccountLocked)
            {
                View.Visible = false;
            }
        }

        #endregion OperationPanelPresenter overrides

        #region Event handlers

        private void LinkButton_Click(object sender, EventArgs e)
        {
            string objectPath;
            // UnlockAccount returns both the result and the object path used for the redirect.
            OperationResult funcResult = AdsiHelper.UnlockAccount(View.TargetObject.AdmObject, out objectPath);

            View.Page.DisplayResult(funcResult);
            RedirectToSamePageWithUpdatedPath(objectPath);
        }

        #endregion Event handlers
    }
}
