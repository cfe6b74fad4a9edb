/*
 * Specializes the Exchange presenter to create mailboxes by supplying the CreateMailbox task and
 * the message shown when none of the selected objects qualify. When the configuration hides all UI
 * elements, picking the target is the user's last step, so the picker's button reads OK and
 * carries the confirmation.
 */
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents <see cref="CreateExchangeMailboxHomeAction"/> presentational logic.
    /// </summary>
    public class CreateExchangeMailboxHomeActionControlPresenter
        : ExchangeHomeActionControlPresenter<ITargetObjectHomeActionControl>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateExchangeMailboxHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        public CreateExchangeMailboxHomeActionControlPresenter(
            ITargetObjectHomeActionControl view)
            : base(view)
        {
        }

        #region Overrides
        protected override void InitView()
        {
            base.InitView();

            CreateExchangeMailboxHomeAction action =
                (CreateExchangeMailboxHomeAction)View.Action;

            // ConfigurationParameters may be null, and in that case the picker keeps its default
            // button text.
            if (action.ConfigurationParameters != null &&
                action.ConfigurationParameters.IsAllUIElementsAreHidden)
            {
                View.SelectTargetObjectControl.SelectObjectButtonText =
                    Strings.Ok;

                if (!string.IsNullOrEmpty(action.Confirmation))
                {
                    View.SelectTargetObjectControl.SelectObjectConfirmation
                        = action.Confirmation;
                }
            }
        }

        /// <summary>
        /// The base class displays this message when filtering leaves no selected object for the
        /// task.
        /// </summary>
        protected override string UnablePerformOperationSelectedObjectsMessage
        {
            get
            {
                return Strings.ErrorCanNotCreateMailboxSelectObjects;
            }
        }

        protected override ExchangeTask ExchangeTask
        {
            get
            {
                return ExchangeTask.CreateMailbox;
            }
        }
        #endregion
    }
}
