/*
 * Base presenter for a single additional-operation panel. The constructor subscribes to the view's
 * Init and Load events and forwards them to the virtual InitView and LoadView methods, which do
 * nothing by default. AddRequiredProperties is also empty, for subclasses that need extra object
 * properties fetched.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public abstract class AdditionalOperationPanelPresenter
        : AuthenticatedUserPresenter<IAdditionalOperationPanel>
    {
        protected AdditionalOperationPanelPresenter(IAdditionalOperationPanel view) : base(view)
        {
            View.Init += View_Init;
            View.Load += View_Load;
        }

        public virtual void AddRequiredProperties(HashSet<string> requiredProperties)
        {
        }

        protected virtual void InitView()
        {
        }

        protected virtual void LoadView()
        {
        }

        private void View_Init(object sender, EventArgs e)
        {
            InitView();
        }

        private void View_Load(object sender, EventArgs e)
        {
            LoadView();
        }
    }
}
