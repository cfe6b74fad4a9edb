using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Base class for Exchange task form view controls.
    /// </summary>
    public abstract partial class ExchangeTaskFormViewBaseControl 
        : ViewUserControlBase, ExchangeTaskFormViewBaseControlPresenter._IExchangeTaskFormViewBaseControl
    {
        /// <summary>
        /// Gets the form view.
        /// </summary>
        /// <value>The form view.</value>
        protected abstract DirectoryObjectFormView FormView { get; }

        /// <summary>
        /// Gets pending operation panel.
        /// </summary>
        /// <value>The pending operation panel.</value>
        protected abstract PendingOperationPanel PendingOperationPanel { get; }

        /// <summary>
        /// Gets operation results viewer.
        /// </summary>
        /// <value>The operation results viewer.</value>
        protected abstract OperationInfoViewer OperationResultsViewer { get; }

        /// <summary>
        /// Gets or sets id of pending operation.
        /// </summary>
        /// <value>The id of pending  operation.</value>
        public int PendingOperationId
        {
            // The value is delegated to the pending panel, so the subclass's panel must already
            // exist whenever this is read or set.
            get { return PendingOperationPanel.PendingOperationId; }
            set { PendingOperationPanel.PendingOperationId = value; }
        }

        #region IMultipleDirectoryObjectControl Members

        /// <summary>
        /// Gets the target objects info.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<DirectoryObjectInfo> TargetObjects
        {
            get { return FormView.TargetObjects; }
        }




        /// <summary>
        /// Adds the required properties.
        /// </summary>
        /// <param name="requiredProperties">The required properties.</param>
        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            FormView.AddRequiredProperties(requiredProperties);
        }


        #endregion


        #region IExchangeTaskFormViewBaseControl Members

        /// <summary>
        /// Displays operation results.
        /// </summary>
        /// <param name="operations">The list of the results of different operations.</param>
        public void DisplayOperationResults(IList<OperationInfo> operations)
        {
            if (operations == null)
            {
                throw new ArgumentNullException("operations");
            }

            FormView.Visible = false;
            PendingOperationPanel.Visible = false;
            OperationResultsViewer.Visible = true;

            // Data is bound right away so the results render during this request.
            OperationResultsViewer.DataSource = operations;
            OperationResultsViewer.DataBind();

        }

        /// <summary>
        /// Displays a panel with status text.
        /// </summary>
        /// <param name="operationStatusText">The status text.</param>
        public void DisplayPendingOperationPanel(string operationStatusText)
        {
            FormView.Visible = false;
            PendingOperationPanel.Visible = true;
            PendingOperationPanel.PendingOperationStatusText = operationStatusText;
            OperationResultsViewer.Visible = false;
        }

        /// <summary>
        /// Sets target objects.
        /// </summary>
        /// <param name="value">The target objects.</param>
        public void SetTargetObject(IList<DirectoryObjectInfo> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            FormView.SetTargetObjects(value);
        }

        IDirectoryObjectFormView ExchangeTaskFormViewBaseControlPresenter._IExchangeTaskFormViewBaseControl.FormView
        {
            get { return FormView; }
        }
        #endregion


        #region Overrides
        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data that is not needed to handle this event.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // If no return URL is given in the request, cancelling goes back to the default page.
            string returnURL = PageUrl.GetReturnUrl("~/Default.aspx", HttpContextImpl.GetCurrent(Context));
            FormView.CancelUrl = returnURL;

            // Handlers are attached in OnInit on every request, which lets postback events from
            // the panels and viewer reach this control.
            PendingOperationPanel.OperationCompleted += POPanel_OperationCompleted;
            PendingOperationPanel.OperationCancelled += POPanel_OperationCancelled;

            OperationResultsViewer.OkClick += ResultViewer_OkClick;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Exactly one target object takes the single-object path; zero or several take the
            // multi-object path.
            if (TargetObjects.Count == 1)
            {
                LoadControlForSingleObject();
            }
            else
            {
                LoadControlForMultipleObjects();
            }
        }
        #endregion

        /// <summary>
        /// Called to load a control to process several objects.
        /// </summary>
        protected abstract void LoadControlForMultipleObjects();

        /// <summary>
        /// Called to load a control to process single object.
        /// </summary>
        protected abstract void LoadControlForSingleObject();

        /// <summary>
        /// Adds the properties to load.
        /// </summary>
        /// <param name="propertiesToLoad">The properties to load.</param>
        public virtual void AddPropertiesToLoad(HashSet<String> propertiesToLoad)
        {
            // This does the same as AddRequiredProperties but without its null check, and
            // subclasses may override it to add more properties.
            FormView.AddRequiredProperties(propertiesToLoad);
        }

        private void POPanel_OperationCancelled(object sender, EventArgs e)
        {
            ((MultipleObjectControlPresenter)Presenter).CancelOperation();
        }

        private void POPanel_OperationCompleted(object sender, EventArgs e)
        {
            ((MultipleObjectControlPresenter)Presenter).ShowOperationResults();
        }

        private void ResultViewer_OkClick(object sender, EventArgs e)
        {
            ((MultipleObjectControlPresenter)Presenter).CloseOperationResults();
        }
    }
}
