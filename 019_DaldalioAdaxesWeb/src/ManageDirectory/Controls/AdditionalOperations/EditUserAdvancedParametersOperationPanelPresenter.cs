/*
 * Shows a link to the advanced user settings page for the current object. The link appears only
 * when the user may modify at least one of the properties that
 * AdvancedUserSettingsControlPresenter lists as required. Its URL carries the object's path and
 * the current request's raw URL as query arguments.
 */
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using System.Collections.Specialized;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class EditUserAdvancedParametersOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public EditUserAdvancedParametersOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        {}

        #region OperationPanelPresenter overrides

        protected override void LoadView()
        {
            base.LoadView();

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            // One modifiable property is enough, so the loop stops at the first hit; an empty
            // RequiredProperties list leaves the flag false and the panel hidden.
            bool isPropertyAllowed = false;
            foreach (var property in AdvancedUserSettingsControlPresenter.RequiredProperties)
            {
                if (View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified(property))
                {
                    isPropertyAllowed = true;
                    break;
                }
            }

            if (!isPropertyAllowed)
            {
                View.Visible = false;
                return;
            }

            {
                IHyperLink hyperLink = (IHyperLink)View.MainControl;
                // Capacity 2 matches the two arguments added below.
                NameValueCollection urlArgs = new NameValueCollection(2);
                urlArgs.Add("path", View.TargetObject.Path.ToString());
                // The current raw URL is passed as ReturnUrl, so the settings page is given the
                // address of the page that linked to it.
                urlArgs.Add("ReturnUrl", View.Context.Request.RawUrl);

                // UrlBuilder.BuildUrl joins the page address and both arguments into the hyperlink
                // target.
                hyperLink.NavigateUrl = UrlBuilder.BuildUrl("~/AdvancedUserSettings.aspx", urlArgs);
            }
        }

        #endregion OperationPanelPresenter overrides
    }
}
