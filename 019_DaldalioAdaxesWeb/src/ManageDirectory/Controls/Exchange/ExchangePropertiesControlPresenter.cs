/*
 * Drives the Exchange properties control for one directory object: it decides whether the object
 * is a usable Exchange recipient, loads its mail parameters and switches the view between
 * read-only tab pages and one page's editor. Init wires the buttons, links and viewer edit events,
 * and Load runs the main path: build the recipient, choose a message for non-recipients or
 * corrupted ones, hand the configuration to editors and viewers, and then load the parameters.
 * Loading is deferred on the first request and happens later on an asynchronous postback. Between
 * postbacks the selected page, editor mode, load state and mailbox flag travel in control state.
 * Submit, cancel and the task links either return to the tabs, keep the editor open or redirect.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    public class ExchangePropertiesControlPresenter : AuthenticatedUserPresenter<ExchangePropertiesControlPresenter._IExchangePropertiesControl>
    {
        /// <summary>
        /// Tracks the deferred parameter load: None before the first Load, RequireLoading once
        /// loading is pending, and Loaded after one attempt, whether it succeeded or failed.
        /// </summary>
        private enum LoadParametersState
        {
            None, RequireLoading, Loaded
        }

        public interface _IExchangePropertiesControl : IView2
        {
            BoundDirectoryObjectInfo TargetObject { get; set; }
            DirectoryObjectExchangeSectionElement ConfigurationElement { get; set; }

            string ObjectName { get; set; }
            IUpdatePanel ContentUpdatePanel { get; }

            ITabControl TabControl { get; }
            IDictionary<ExchangePropertyPage, ITabPage> TabPages { get; }
            IDictionary<ExchangePropertyPage, IExchangeParametersEditor> ExchangeParametersEditors { get; }
            IDictionary<ExchangePropertyPage, IExchangeParametersViewer> ExchangeParametersViewers { get; }

            IPanel ButtonPanel { get; }
            IButton SubmitButton { get; }
            IButton CancelButton { get; }

            IPanel ExchangeMessagePanel { get; }
            ILabel ExchangeMessageLabel { get; }
            IExchangeTaskLink RemoveExchangeAttributesLink { get; }
            IExchangeTaskLink EstablishEmailAddressLink { get; }
            IExchangeTaskLink EstablishEmailAddressOnGroupLink { get; }
            IExchangeTaskLink CreateMailBoxLink { get; }

            void SetWarnings(string[] warnings);
            bool MailboxCreated { get; set; }
            bool RequireLoadParameters { get; set; }
        }


        /// <summary>
        /// These three fields survive postbacks through control state, while parameters is fetched
        /// again in each request's Load.
        /// </summary>
        private ExchangePropertyPage selectedPageKey;
        private bool editorMode;
        private LoadParametersState loadParametersState = LoadParametersState.None;

        private ExchangeRecipient exchangeRecipient;
        private IAdmExchangeMailParameters parameters;
        private ExchangeTaskOperationParametersElement operationParametersElement;

        /// <summary>
        /// Init subscribes the click and edit handlers, and Load does the rendering work.
        /// </summary>
        public ExchangePropertiesControlPresenter(_IExchangePropertiesControl view) : base(view)
        {
            View.Load += View_Load;
            View.Init += View_Init;
        }

        protected override bool RequiredControlState
        {
            get { return true; }
        }

        /// <summary>
        /// Unpacks the five-element array built by SaveControlState, in the same order; null or
        /// differently sized state is ignored and the fields keep their defaults.
        /// </summary>
        protected override void LoadControlState(object state)
        {
            if (state == null)
            {
                return;
            }

            object[] arrayState = state as object[];
            if (arrayState == null || arrayState.Length != 5)
            {
                return;
            }

            base.LoadControlState(arrayState[0]);

            selectedPageKey = (ExchangePropertyPage)arrayState[1];
            editorMode = (bool)arrayState[2];
            loadParametersState = (LoadParametersState)arrayState[3];
            View.MailboxCreated = (bool)arrayState[4];
        }

        protected override object SaveControlState()
        {
            return new object[] { base.SaveControlState(), selectedPageKey, editorMode, loadParametersState, View.MailboxCreated };
        }

        void View_Init(object sender, EventArgs eventArgs)
        {
            View.SubmitButton.Click += SubmitButton_Click;
            View.CancelButton.Click += CancelButton_Click;

            foreach (KeyValuePair<ExchangePropertyPage, IExchangeParametersViewer> item in View.ExchangeParametersViewers)
            {
                item.Value.EditLinkClicked += Viewer_EditLinkClicked;
            }

            View.CreateMailBoxLink.Click += CreateMailBoxLink_Click;
            View.EstablishEmailAddressLink.Click += EstablishEmailAddrLink_Click;
            View.EstablishEmailAddressOnGroupLink.Click += EstablishEmailAddrOnGroupLink_Click;
            View.RemoveExchangeAttributesLink.Click += RemoveExchangeAttributesLink_Click;
        }

        void View_Load(object sender, EventArgs eventArgs)
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            try
            {
                // Any failure while building the recipient hides the whole control instead of
                // showing an error.
                exchangeRecipient = new ExchangeRecipient(View.TargetObject, View.Context);
                View.ObjectName = exchangeRecipient.DirectoryObject.Name;
            }
            catch (Exception)
            {
                View.Visible = false;
                return;
            }

            // Task options come from the configured "exchangeTasks" operation for this object
            // type; without one, a default element is used and its flags decide which task links
            // may appear.
            DirectoryObjectAdditionalOperationInfo info = DirectoryObjectOperationManager.GetInstance(View.Context).GetAdditionalOperation(
                "exchangeTasks", View.TargetObject.ObjectType);

            if (info != null && info.ConfigurationParameters != null)
            {
                operationParametersElement = (ExchangeTaskOperationParametersElement) info.ConfigurationParameters;
            }
            else
            {
                operationParametersElement = new ExchangeTaskOperationParametersElement();
            }

            if (exchangeRecipient.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE)
            {
                ShowNoExchangeParametersMessage();
                View.RequireLoadParameters = false;
            }
            else if (exchangeRecipient.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_CORRUPTED)
            {
                ShowRecipientIsCurruptedMessage();
                View.RequireLoadParameters = false;
            }
            else
            {

                foreach (KeyValuePair<ExchangePropertyPage, IExchangeParametersEditor> item in View.ExchangeParametersEditors)
                {
                    item.Value.ConfigurationElement = View.ConfigurationElement.ExchangeProperties;
                    item.Value.Recipient = exchangeRecipient;
                }
                foreach (KeyValuePair<ExchangePropertyPage, IExchangeParametersViewer> item in View.ExchangeParametersViewers)
                {
                    item.Value.ConfigurationElement = View.ConfigurationElement.ExchangeProperties;
                    item.Value.TargetObject = exchangeRecipient.DirectoryObject;
                }

                // On the first request the load is only marked as pending and the method returns
                // before touching parameters, so no tabs or editors are shown yet.
                if (loadParametersState == LoadParametersState.None)
                {
                    loadParametersState = LoadParametersState.RequireLoading;
                    return;
                }

                // A full postback never loads parameters here; loading happens only during an
                // asynchronous postback.
                if (!View.Page.IsInAsyncPostBack)
                {
                    return;
                }

                // A postback raised by an element outside this control loads parameters only while
                // the load is still pending, and then forces the update panel to refresh so the
                // loaded content reaches the page.
                if (!View.Page.AsyncPostBackSourceElementID.StartsWith(View.UniqueID, StringComparison.OrdinalIgnoreCase))
                {
                    if (loadParametersState != LoadParametersState.RequireLoading)
                    {
                        return;
                    }
                    View.ContentUpdatePanel.Update();
                }

                try
                {
                    try
                    {
                        parameters = GetExchangeMailParameters();

                        View.SetWarnings(parameters.GetWarnings());
                        View.MailboxCreated = true;
                    }
                    catch (DirectoryComException exc)
                    {
                        // A COM error with Win32 code 21 is taken to mean no mailbox:
                        // MailboxCreated becomes false and no message is shown. Any other error is
                        // shown in the message panel, and the tabs stay hidden.
                        if (exc.ErrorCode == ComHresult.FromWin32(21))
                        {
                            View.MailboxCreated = false;
                        }
                        else
                        {
                            View.ExchangeMessagePanel.Visible = true;
                            View.ExchangeMessageLabel.Text = exc.Message;
                        }
                        return;
                    }
                    catch (Exception exc)
                    {
                        View.ExchangeMessagePanel.Visible = true;
                        View.ExchangeMessageLabel.Text = exc.Message;
                        return;
                    }
                }
                finally
                {
                    // The state becomes Loaded even when loading fails, so a postback from outside
                    // the control does not retry the load.
                    loadParametersState = LoadParametersState.Loaded;
                }

                foreach (KeyValuePair<ExchangePropertyPage, IExchangeParametersViewer> item in View.ExchangeParametersViewers)
                {
                    item.Value.EditLinkVisible = IsEditLinkVisible(item.Key);
                }

                if (editorMode)
                {
                    ShowEditor(selectedPageKey, false);
                }
                else
                {
                    ShowTabControl(selectedPageKey);
                }
            }
        }

        /// <summary>
        /// Caches the parameters in the request's Context.Items, so calls within one request share
        /// one object and query the recipient only once. Throws if Load has not built the
        /// recipient.
        /// </summary>
        private IAdmExchangeMailParameters GetExchangeMailParameters()
        {
            if (exchangeRecipient == null)
            {
                throw new InvalidOperationException();
            }

            const string CacheKey = "ExchangePropertiesControlPresenterMailParams";

            IAdmExchangeMailParameters parameters;

            if (!View.Context.Items.Contains(CacheKey))
            {
                parameters = exchangeRecipient.GetMailParameters();
                View.Context.Items.Add(CacheKey, parameters);
            }
            else
            {
                parameters = (IAdmExchangeMailParameters)View.Context.Items[CacheKey];
            }
            return parameters;
        }

        /// <summary>
        /// Each of user, contact and group gets its own message, and each task link appears only
        /// when both the configuration flag and the object's allowed operations permit it. A user
        /// can be offered both mail-enabling and mailbox creation, while any other object type gets
        /// only the generic not-a-recipient message.
        /// </summary>
        private void ShowNoExchangeParametersMessage()
        {
            ExchangeAllowedOperationsInfo info = View.TargetObject.AllowedOperationsInfo.ExchangeOperationsInfo;

            View.ExchangeMessagePanel.Visible = true;

            string message;
            if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "user"))
            {
                if (operationParametersElement.EstablishEmailAddress && info.AllowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
                {
                    View.EstablishEmailAddressLink.Visible = true;
                }
                if (operationParametersElement.CreateMailbox && info.AllowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX))
                {
                    View.CreateMailBoxLink.Visible = true;
                }
                message = Strings.UserDoesntHaveExchangeMailBoxAndEmailAddress;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "contact"))
            {
                if (operationParametersElement.EstablishEmailAddress && info.AllowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
                {
                    View.EstablishEmailAddressLink.Visible = true;
                }
                message = Strings.ContactDoesntHaveExchangeEmailAddress;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "group"))
            {
                if (operationParametersElement.EstablishEmailAddressOnGroup && info.AllowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
                {
                    View.EstablishEmailAddressOnGroupLink.Visible = true;
                }
                message = Strings.GroupDoesntHaveExchangeEmailAddress;
            }
            else
            {
                message = Strings.ErrorObjectNotExchangeRecipient;
            }

            View.ExchangeMessageLabel.Text = message;
        }

        private void ShowRecipientIsCurruptedMessage()
        {
            View.ExchangeMessagePanel.Visible = true;
            View.ExchangeMessageLabel.Text = Strings.ExchangePropertiesAreInvalid;
            if (operationParametersElement.RemoveExchangeAttributes &&
                View.TargetObject.AllowedOperationsInfo.ExchangeOperationsInfo.AllowedOperations.Contains(
                    ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_REMOVEALLPROPS))
            {
                View.RemoveExchangeAttributesLink.Visible = true;
            }
        }

        /// <summary>
        /// A page is shown only when its visibility manager finds visible parameters in it, and the
        /// tab strip is hidden when exactly one page is visible. Pages must be made visible before
        /// GetPageIndex runs, because the index counts visible pages.
        /// </summary>
        private void ShowTabControl(ExchangePropertyPage selectedPage)
        {
            editorMode = false;

            View.TabControl.Visible = true;
            View.ButtonPanel.Visible = false;

            int visibleTabCount = 0;

            foreach (ExchangePropertyPage tabPage in View.TabPages.Keys)
            {
                if (IsTabPageVisible(tabPage))
                {
                    visibleTabCount++;
                    ShowTabPage(tabPage);
                }
            }

            if (visibleTabCount == 1)
            {
                View.TabControl.ShowTabsPanel = false;
            }

            View.TabControl.SelectedPageIndex = GetPageIndex(selectedPage);
        }

        private bool IsTabPageVisible(ExchangePropertyPage tabPage)
        {
            ExchangePropertyPageVisibilityManager mng = ExchangePropertyPageVisibilityManager.GetManager(parameters, tabPage);

            return mng.ContainsVisibleParameters(View.ConfigurationElement.ExchangeProperties, false);
        }

        private void ShowTabPage(ExchangePropertyPage tabPage)
        {
            View.TabPages[tabPage].Visible = true;
            IExchangeParametersViewer viewer = View.ExchangeParametersViewers[tabPage];
            viewer.DisplayParameters(parameters);
        }

        private bool IsEditLinkVisible(ExchangePropertyPage propertyPage)
        {
            if (!View.ConfigurationElement.ShowEditButton)
            {
                return false;
            }

            ExchangePropertyPageVisibilityManager mng = ExchangePropertyPageVisibilityManager.GetManager(parameters, propertyPage);

            return mng.ContainsEditableParameters(View.ConfigurationElement.ExchangeProperties,
                        View.TargetObject.AllowedOperationsInfo.ExchangeOperationsInfo.AllowedOperations);
        }

        /// <summary>
        /// The selected index counts the visible pages listed before the wanted key. For pages A
        /// (visible), B (hidden) and C (visible), selecting C gives 1. A key that is not listed
        /// gives the number of all visible pages.
        /// </summary>
        private int GetPageIndex(ExchangePropertyPage page)
        {
            int ind = 0;
            foreach (KeyValuePair<ExchangePropertyPage, ITabPage> item in View.TabPages)
            {
                if (item.Key == page)
                {
                    break;
                }
                if (item.Value.Visible)
                {
                    ind++;
                }
            }
            return ind;
        }

        /// <summary>
        /// firstLoad is false when returning after a postback or a failed submit; the editor is
        /// then not refilled from parameters, so its current contents stay as they are.
        /// </summary>
        private void ShowEditor(ExchangePropertyPage selectedEditor, bool firstLoad)
        {
            editorMode = true;

            IExchangeParametersEditor editor = View.ExchangeParametersEditors[selectedEditor];
            editor.Visible = true;

            if (firstLoad)
            {
                editor.LoadFromParameters(parameters);
            }
            View.ButtonPanel.Visible = true;
        }

        /// <summary>
        /// Builds a link to ExchangeTasks.aspx that carries the object path, the task name and the
        /// current raw URL as ReturnUrl.
        /// </summary>
        private string BuildLinkUrl(ExchangeTask task)
        {
            NameValueCollection col = new NameValueCollection();
            col.Add("path", View.TargetObject.Path.ToString());
            col.Add("exchangeTask", UrlBuilder.ConvertEnumToString(task));
            col.Add("ReturnUrl", View.Context.Request.RawUrl);
            string link = UrlBuilder.BuildUrl("~/ExchangeTasks.aspx", col);
            return link;
        }

        void CreateMailBoxLink_Click(object sender, EventArgs eventArgs)
        {
            string link = BuildLinkUrl(ExchangeTask.CreateMailbox);
            View.Context.Response.Redirect(link);
        }

        private void EstablishEmailAddrLink_Click(object sender, EventArgs eventArgs)
        {
            string link = BuildLinkUrl(ExchangeTask.MailEnable);
            View.Context.Response.Redirect(link);
        }

        private void EstablishEmailAddrOnGroupLink_Click(object sender, EventArgs eventArgs)
        {
            string link = BuildLinkUrl(ExchangeTask.GroupMailEnable);
            View.Context.Response.Redirect(link);
        }

        /// <summary>
        /// A case-insensitive change in the object's path after removal makes the page reload with
        /// the new path.
        /// </summary>
        void RemoveExchangeAttributesLink_Click(object sender, EventArgs eventArgs)
        {
            string oldPath = View.TargetObject.Path.ToString();

            string newPath;
            OperationResult result = exchangeRecipient.RemoveAllExchangeAttributes(out newPath);

            View.Page.DisplayResult(result);

            if (!StringComparer.OrdinalIgnoreCase.Equals(oldPath, newPath))
            {
                RedirectToSamePageWithUpdatedPath(newPath);
            }
        }

        /// <summary>
        /// The page is found by matching the sender's runtime type name against each viewer's type
        /// name, and the first match wins. If no viewer matches, the previously selected page is
        /// edited.
        /// </summary>
        void Viewer_EditLinkClicked(object sender, EventArgs eventArgs)
        {
            View.TabControl.Visible = false;

            foreach (KeyValuePair<ExchangePropertyPage, IExchangeParametersViewer> item in View.ExchangeParametersViewers)
            {
                Type senderType = sender.GetType();
                Type itemType = item.Value.GetType();
                if (StringComparer.InvariantCulture.Equals(senderType.ToString(), itemType.ToString()))
                {
                    selectedPageKey = item.Key;
                    break;
                }
            }

            ShowEditor(selectedPageKey, true);
        }

        /// <summary>
        /// The editor writes into the parameters loaded during this request's Load, and these are
        /// submitted. On error the editor stays open with what was entered; on success fresh
        /// parameters are read straight from the recipient, not from the request cache, before the
        /// tabs are shown again.
        /// </summary>
        void SubmitButton_Click(object sender, EventArgs eventArgs)
        {
            IExchangeParametersEditor editor = View.ExchangeParametersEditors[selectedPageKey];
            editor.SaveToParameters(parameters);

            string oldPath = View.TargetObject.Path.ToString();

            string newPath;
            OperationResult result = exchangeRecipient.SetMailParameters(parameters, out newPath);

            if (result.ResultType == OperationResultType.Error)
            {
                ShowEditor(selectedPageKey, false);
            }
            else
            {
                parameters = exchangeRecipient.GetMailParameters();

                editor.Visible = false;

                ShowTabControl(selectedPageKey);
            }

            View.Page.DisplayResult(result);

            // A renamed or moved object gets a new path, and the page reloads with it so later
            // requests address the right object.
            if (!StringComparer.InvariantCultureIgnoreCase.Equals(oldPath, newPath))
            {
                RedirectToSamePageWithUpdatedPath(newPath);
            }
        }

        /// <summary>
        /// Nothing is saved: the editor is hidden and the tabs are shown again with the parameters
        /// loaded in this request.
        /// </summary>
        void CancelButton_Click(object sender, EventArgs eventArgs)
        {
            IExchangeParametersEditor editor = View.ExchangeParametersEditors[selectedPageKey];

            editor.Visible = false;

            ShowTabControl(selectedPageKey);
        }

    }

}
