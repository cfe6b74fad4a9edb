/*
 * Home action for creating a directory object. It holds a container picker in its own panel and a
 * host panel for an object creator that is supplied at run time. The members of
 * CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl are implemented
 * explicitly, so they can be reached only through that interface. CreatePresenter hands this
 * instance to that presenter. Setting ObjectCreator places the given creator into the host panel,
 * replacing any earlier one.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    public class CreateObjectHomeActionControl : HomeActionControl,
        CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl
    {
        /// <summary>
        /// Held as the concrete UI type so it can be added as a child control; it stays null until
        /// ObjectCreator is set.
        /// </summary>
        private UI.ManageDirectory.UserControls.DirectoryObjectCreator objectCreator;


        protected UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected UI.Common.Controls.Panel SelectContainerPnl;
        protected UI.Common.Controls.SelectDirectoryContainerControl SContainerCtrl;
        /// <summary>
        /// This field has the same name as the explicit interface property, and inside that
        /// property the name refers to the field.
        /// </summary>
        protected UI.Common.Controls.Panel ObjectCreatorPanel;


        IPanel CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl.SelectContainerPanel
        {
            get
            {
                return SelectContainerPnl;
            }
        }

        ISelectDirectoryContainerControl CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl.SelectContainerControl
        {
            get
            {
                return SContainerCtrl;
            }
        }

        IPanel CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl.ObjectCreatorPanel
        {
            get
            {
                return ObjectCreatorPanel;
            }
        }

        Web.ManageDirectory.UserControls.IDirectoryObjectCreator CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl.ObjectCreator
        {
            get
            {
                return objectCreator;
            }
            set
            {
                // A null value throws ArgumentNullException. The cast throws InvalidCastException
                // for any IDirectoryObjectCreator that is not the UI DirectoryObjectCreator.
                if (value == null)
                    throw new ArgumentNullException("value");

                objectCreator = (UI.ManageDirectory.UserControls.DirectoryObjectCreator)value;

                // Clearing first leaves the panel holding only the latest creator, so setting
                // ObjectCreator twice replaces the first one.
                ObjectCreatorPanel.Controls.Clear();
                ObjectCreatorPanel.Controls.Add(objectCreator);
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new CreateObjectHomeActionControlPresenter(this);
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
