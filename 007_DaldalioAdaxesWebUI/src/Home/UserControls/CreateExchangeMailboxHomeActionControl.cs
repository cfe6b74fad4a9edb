/*
 * Home action for creating an Exchange mailbox. It exposes a title control and a single picker for
 * the target object. It implements only the general ITargetObjectHomeActionControl, and
 * CreatePresenter hands this instance to a CreateExchangeMailboxHomeActionControlPresenter.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    public class CreateExchangeMailboxHomeActionControl : HomeActionControl,
        ITargetObjectHomeActionControl
    {
        protected UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;


        /// <summary>
        /// Returns the SOCtrl field as is, typed as the picker interface.
        /// </summary>
        public ISelectDirectoryObjectControl SelectTargetObjectControl
        {
            get
            {
                return SOCtrl;
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new CreateExchangeMailboxHomeActionControlPresenter(this);
        }

        /// <summary>
        /// Returns TitleCtrl, typed as the title interface, for the HomeActionControl base.
        /// </summary>
        protected override IHomeActionTitleControl TitleControl
        {
            get
            {
                return TitleCtrl;
            }
        }

        /// <summary>
        /// These explicit IControl events attach handlers straight to the ASP.NET lifecycle events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}
