using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;

using Resources;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Represents the base class for the Exchange task user controls.
    /// </summary>
    public abstract class ExchangeTaskBaseUserControl : UserControlBase, IMultipleDirectoryObjectControl    
    {
        private MultipleObjectControlPresenter presenter;

        /// <summary>
        /// When overridden in a derived class, return the Form View control.
        /// </summary>
        /// <value>
        /// The Form Views control that displays attributes of underlying objects.
        /// </value>
        protected abstract Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FormView
        {
            get;
        }

        /// <summary>
        /// When overridden in a derived class, return the control responsible
        /// for displaying the pending operation progress and, when complete,
        /// the result(s) of the operation.
        /// </summary>
        /// <value>
        /// The control that displays pending operation progress.
        /// </value>
        protected abstract Daldalio.Adaxes.Web.UI.Common.Controls.PendingOperationPanel PendingOperationPanel
        {
            get;
        }

        /// <summary>
        /// When overridden a derived class, returns a control responsible for displaying
        /// operation results.
        /// </summary>
        protected abstract Daldalio.Adaxes.Web.UI.Common.Controls.OperationInfoViewer OperationResultsViewer
        {
            get;
        }

        /// <summary>
        /// Gets/sets the id of the pending operation.
        /// </summary>
        /// <value>
        /// The id of the pending operation.
        /// </value>
        public int PendingOperationId
        {
            get
            {
                return PendingOperationPanel.PendingOperationId;
            }
            set
            {
                PendingOperationPanel.PendingOperationId = value;
            }
        }

        /// <summary>
        /// Gets the list of objects for which the user inputs information.
        /// </summary>
        /// <value>
        /// The list of objects of type <see cref="DirectoryObject"/>.
        /// </value>
        public IList TargetObjects
        {
            get
            {
                return FormView.TargetObjects;
            }
        }

        // When overridden in a derived class, creates the presenter object
        // which is then returned in the Presenter property.
        protected abstract MultipleObjectControlPresenter CreatePresenter();

        /// <summary>
        /// When overridden in a derived class, does all initialization and data binding 
        /// appropriate in case of processing multiple objects with the current control.
        /// </summary>
        protected abstract void LoadControlForMultipleObjects();

        /// <summary>
        /// When overridden in a derived class, does all initialization and data binding 
        /// appropriate in case of processing a single object with the current control.
        /// </summary>
        protected abstract void LoadControlForSingleObject();


        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            FormView.AddRequiredProperties(requiredProperties);
        }


        /// <summary>
        /// Only the progress panel stays visible; the form and the results viewer are hidden.
        /// </summary>
        public void DisplayPendingOperationPanel(string operationStatusText)
        {
            FormView.Visible = false;
            PendingOperationPanel.Visible = true;
            PendingOperationPanel.PendingOperationStatusText = operationStatusText;
            OperationResultsViewer.Visible = false;
        }


        // Subscribes to events of the child controls.
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Handlers are attached during Init so that postback events raised later in the page
            // cycle reach the presenter.
            FormView.Save += FormViewer_Save;

            // The return address comes from the query string, so it is used only when IsLocalUrl
            // accepts it; otherwise the preferred page, falling back to the default page, becomes
            // the cancel target.
            string returnUrl = Request.QueryString["ReturnUrl"];
            if (string.IsNullOrEmpty(returnUrl) || !IsLocalUrl(returnUrl))
            {
                returnUrl = PageUrl.GetPreferredPageForRedirection("~/Default.aspx", null);
            }

            FormView.CancelUrl = returnUrl;

            PendingOperationPanel.OperationCompleted += POPanel_OperationCompleted;
            PendingOperationPanel.OperationCancelled += POPanel_OperationCancelled;

            OperationResultsViewer.OkClick += ResultViewer_OkClick;
        }

        
        // Performs initialization and data binding depending on the number of objects.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The host page must supply the target objects; any other page type is rejected with
            // InvalidOperationException.
            IMultipleDirectoryObjectPage page = Page as IMultipleDirectoryObjectPage;
            if (page == null)
            {
                string message = ExceptionHelper.FormatMessage(
                    ManageDirectoryStrings.ErrorControlPageInterfaceTemplate,
                    typeof(IMultipleDirectoryObjectPage).FullName);

                throw new InvalidOperationException(message);
            }

            // Target objects are set before choosing single or multiple loading, so the derived
            // load methods can read TargetObjects.
            FormView.SetTargetObjects(page.DirectoryObjects);

            // Exactly one object takes the single-object path; any other count, including zero,
            // takes the multiple-object path.
            if (page.DirectoryObjects.Count == 1)
            {
                LoadControlForSingleObject();
            }
            else
            {
                LoadControlForMultipleObjects();
            }
        }


        /// <summary>
        /// Gets the <see cref="MultipleObjectControlPresenter"/> that performs 
        /// operations on form's target objects.
        /// </summary>
        /// <value>
        /// The <see cref="MultipleObjectControlPresenter"/> object.
        /// </value>
        protected MultipleObjectControlPresenter Presenter
        {
            get
            {
                // The presenter is created lazily on first use and then reused for the control's
                // lifetime.
                if (presenter == null)
                {
                    presenter = CreatePresenter();
                }

                return presenter;
            }
        }


        public virtual void AddPropertiesToLoad(HashSet<string> propertiesToLoad)
        {
            FormView.AddRequiredProperties(propertiesToLoad);
        }

        public void DisplayOperationResults(IList<OperationInfo> operations)
        {
            if (operations == null)
            {
                throw new ArgumentNullException("operations");
            }

            // Only the results viewer stays visible; the list is bound immediately, and an empty
            // list still shows the viewer.
            FormView.Visible = false;
            PendingOperationPanel.Visible = false;
            OperationResultsViewer.Visible = true;
            OperationResultsViewer.DataSource = operations;
            OperationResultsViewer.DataBind();
        }


        private bool IsLocalUrl(string url)
        {
            // Control characters such as tab or newline are rejected before trimming, since
            // browsers may strip them and turn an apparently relative path into a different
            // target.
            foreach (char c in url)
            {
                if (char.IsControl(c))
                {
                    return false;
                }
            }

            string trimmed = url.Trim();
            Uri uri;
            if (Uri.TryCreate(trimmed, UriKind.Relative, out uri))
            {
                // A leading "//", "/\" or "\" is treated by browsers as a scheme-relative address
                // to another host, even though it parses as a relative URI.
                if (trimmed.StartsWith("//") || trimmed.StartsWith("/\\") || trimmed.StartsWith("\\"))
                {
                    return false;
                }

                // A colon counts only after a '/', '?' or '#'. For "a/b:c" the separator is at 1
                // and the colon at 3, so it is local; for "javascript:x" there is no earlier
                // separator, so it is rejected.
                int colon = trimmed.IndexOf(':');
                int separator = trimmed.IndexOfAny(new[] { '/', '?', '#' });
                return colon < 0 || (separator >= 0 && separator < colon);
            }

            // Absolute URLs pass only with http or https and a host equal to the current request's
            // host, ignoring case; the port is not compared.
            return Uri.TryCreate(trimmed, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }


        private void FormViewer_Save(object sender, DirectoryObjectFormViewSaveEventArgs e)
        {
            Presenter.PerformOperation();
        }


        private void POPanel_OperationCancelled(object sender, EventArgs e)
        {
            Presenter.CancelOperation();
        }


        private void POPanel_OperationCompleted(object sender, EventArgs e)
        {
            Presenter.ShowOperationResults();
        }


        private void ResultViewer_OkClick(object sender, EventArgs e)
        {
            Presenter.CloseOperationResults();
        }
    }
}
