/*
 * Adds the shown directory object to the current user's basket when its link is clicked. InitView
 * wires the click handler and sets the link text. LoadView hides the panel when there is no target
 * object or when the basket component is turned off in the web interface configuration. The click
 * handler reads the objectGuid that AddRequiredProperties requests, stores a basket item in the
 * user's settings and shows the result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Web.Basket;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class AddToBasketOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public AddToBasketOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        /// <summary>
        /// Throws on a null set before anything is added. objectGuid is added after the base
        /// entries because the click handler reads it from the target object.
        /// </summary>
        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
                throw new ArgumentNullException("requiredProperties");

            base.AddRequiredProperties(requiredProperties);

            requiredProperties.Add("objectGuid");
        }

        protected override void InitView()
        {
            base.InitView();

            var linkButton = (ILinkButton)View.MainControl;
            linkButton.Click += LinkButton_Click;
            linkButton.Text = Strings.AddToBasket;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // The click handler dereferences TargetObject, so the panel is hidden when there is
            // none. It is also hidden when BasketComponent.Enabled is false in the read-only
            // configuration instance.
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (!WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled)
            {
                View.Visible = false;
                return;
            }

            View.IsIconVisible = true;
            View.IconInfo = new OperationIconInfo(OperationIconType.Standard, 0);
        }

        private void LinkButton_Click(object sender, EventArgs args)
        {
            try
            {
                // A null GUID is reported as an error. Returning here skips the save and also
                // skips the redirect at the end of the method.
                var guid = View.TargetObject.GetPropertyValue<byte[]>("objectGuid");
                if (guid == null)
                {
                    var operationResult = new OperationResult(
                        Strings.ErrorAddToBasketObjectId,
                        OperationResultType.Error);
                    View.Page.DisplayResult(operationResult);
                    return;
                }

                var name = View.TargetObject.Name;
                var item = new BasketItem(guid, name);

                // The settings are loaded, the item is added in memory and the same info object is
                // then saved. A BasketSizeExceededException or COMException from any step in this
                // block is shown as an error result; any other exception type is not caught here.
                var info = CurrentUserInfo.LoadUserSettings(View.Context);

                info.Basket.Items.Add(item);

                CurrentUserInfo.SaveUISettings(info, View.Context);

                OperationResult result = OperationResult.CreateSuccessOperationResult(null);
                View.Page.DisplayResult(result);
            }
            catch (BasketSizeExceededException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
            catch (COMException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }

            // Runs after a success and after either caught error. The target's own path is used
            // because nothing in this handler changes the object.
            RedirectToSamePageWithUpdatedPath(View.TargetObject.Path.ToString());
        }
    }
}
