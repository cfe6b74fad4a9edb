/*
 * Supplies the Exchange base presenter with the task to run and the message shown when no selected
 * object qualifies, and widens the Exchange support check so that it also passes when the action
 * reports an O365 tenant with Exchange.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class ModifyExchangePropertiesHomeActionControlPresenter
        : ExchangeHomeActionControlPresenter<ITargetObjectHomeActionControl>
    {
        public ModifyExchangePropertiesHomeActionControlPresenter(ITargetObjectHomeActionControl view)
            : base(view)
        {
        }

        protected override string UnablePerformOperationSelectedObjectsMessage
        {
            get { return Strings.ErrorNoneObjectExchangeRecipient; }
        }

        protected override ExchangeTask ExchangeTask
        {
            get { return ExchangeTask.EditExchangeProperties; }
        }

        protected override bool IsExchangeSupported()
        {
            //purpose to display action if tenant with out exchange exist
            bool isExchangeSupported = base.IsExchangeSupported();
            // A false base result is not final: the action's O365TenantWithExchangeExist flag can
            // still turn it true, while a true base result is returned without reading the flag.
            if (!isExchangeSupported)
            {
                ModifyExchangePropertiesHomeAction action = (ModifyExchangePropertiesHomeAction)View.Action;
                isExchangeSupported = action.O365TenantWithExchangeExist;
            }
            return isExchangeSupported;
        }
    }
}
