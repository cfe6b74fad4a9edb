/*
 * Configures the Exchange base presenter for moving mailboxes: it names the task and the message
 * for a selection with no movable mailbox, and adapts the selector when the action's configuration
 * hides all UI elements.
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
    public class MoveExchangeMailboxHomeActionControlPresenter
        : ExchangeHomeActionControlPresenter<ITargetObjectHomeActionControl>
    {
        public MoveExchangeMailboxHomeActionControlPresenter(ITargetObjectHomeActionControl view)
            : base(view)
        {
        }

        protected override string UnablePerformOperationSelectedObjectsMessage
        {
            get { return Strings.ErrorNoUsersHaveMailboxToMove; }
        }

        protected override ExchangeTask ExchangeTask
        {
            get { return ExchangeTask.MoveMailbox; }
        }


        protected override void InitView()
        {
            base.InitView();

            var action = (MoveExchangeMailboxHomeAction)View.Action;
            // With every UI element hidden, the selector button becomes the one that confirms the
            // action: it reads Ok and shows the action's confirmation when one is set. A null
            // ConfigurationParameters leaves the selector as the base set it.
            if (action.ConfigurationParameters != null && action.ConfigurationParameters.IsAllUIElementsAreHidden)
            {
                View.SelectTargetObjectControl.SelectObjectButtonText = Strings.Ok;
                if (!string.IsNullOrEmpty(action.Confirmation))
                {
                    View.SelectTargetObjectControl.SelectObjectConfirmation = action.Confirmation;
                }
            }
        }
    }
}
