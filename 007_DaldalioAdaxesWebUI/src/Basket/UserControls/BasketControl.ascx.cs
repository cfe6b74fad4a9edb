/*
 * User control showing the basket grid with a label and a checkbox for keeping basket items,
 * paired with a client-side script component. On the first load it sets the checkbox from the
 * current user's saved settings; on postbacks the checkbox keeps its posted state. The script
 * component receives the callback handler key and the checkbox element.
 */
using System;

using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Basket.Controls;

namespace Daldalio.Adaxes.Web.UI.Basket.UserControls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Basket/BasketControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.BasketControl")]
    [RequiredScript(typeof(BalloonExtender))]
	public class BasketControl : ScriptUserControlBase
	{
        protected System.Web.UI.WebControls.Label NameLabel;
        protected System.Web.UI.WebControls.CheckBox PersistBasketCheckBox;
        protected BasketGridView Grid;

        protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // Loading only on the first request keeps a postback from overwriting the checkbox
            // state the user just submitted with the stored value.
            if (!IsPostBack)
            {
                IHttpContext context = HttpContextImpl.GetCurrent(Context);
                AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);

                UserUISettings settings = userInfo.LoadUserSettings(context);
                PersistBasketCheckBox.Checked = settings.Basket.PersistItems;
            }
		}

        protected override void BuildScriptDescriptor(System.Web.UI.ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            descriptor.AddProperty("callbackRequestHandlerKey", "BasketRequestHandler");

            // ClientID is the rendered id, which can differ from the server ID inside naming
            // containers, so the script needs it to locate the checkbox.
            descriptor.AddElementProperty("persistBasketCheckBox", PersistBasketCheckBox.ClientID);
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            NameLabel.Text = Strings.Basket;
        }
	}
}
