/*
 * Common base for the site's master pages. It exposes the master page through the IControl
 * abstraction and wires a shared operation-result viewer to its client-side manager. Derived pages
 * supply the manager, the viewer and the UpdatePanel that wraps the viewer. During asynchronous
 * postbacks, PreRender refreshes that panel automatically unless DoNotAutoUpdateInfoPanel is set.
 * DisplayResult then forces the refresh itself and scrolls to the viewer. The ScriptManager
 * property is required for both paths and throws when the page has none.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using UpdatePanel = System.Web.UI.UpdatePanel;

namespace Daldalio.Adaxes.Web.UI.Common.MasterPages
{
    /// <summary>
    /// Base class for all Master Pages.
    /// </summary>
    public abstract class BaseMasterPage : System.Web.UI.MasterPage, IControl
    {
        #region IControl implementation

        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(this.Context); }
        }

        IPage IControl.Page
        {
            // The cast throws InvalidCastException if the hosting page does not implement IPage.
            get { return (IPage)this.Page; }
        }

        bool IControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            return this.ResolveUrl(relativeUrl);
        }

        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion

        /// <summary>
        /// When set, the automatic panel refresh in OnPreRender is skipped. The panel then updates
        /// during an async postback only through DisplayResult or an explicit call.
        /// </summary>
        private bool doNotAutoUpdateInfoPanel = false;

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "Protected override for internal member.")]
        protected abstract BaseMasterManager MasterPageManager { get; }

        protected abstract OperationResultViewer OperationResultViewer { get; }
        protected abstract UpdatePanel OperationResultUpdatePanel { get; }

        /// <summary>
        /// Runs after child controls have been created, so the viewer's ClientID is available to
        /// hand to the manager for its client-side script.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Set the client ID of the server control. This will be serialized to JavaScript.
            this.MasterPageManager.OperationResultViewerID = this.OperationResultViewer.ClientID;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Refreshing the result panel on every async postback keeps the viewer in step with
            // the result shown on the page.
            if (ScriptManager.IsInAsyncPostBack && !this.DoNotAutoUpdateInfoPanel)
            {
                this.OperationResultUpdatePanel.Update();
            }
        }

        public bool DoNotAutoUpdateInfoPanel
        {
            get { return this.doNotAutoUpdateInfoPanel; }
            set { this.doNotAutoUpdateInfoPanel = value; }
        }

        public bool SkipScrollRestore
        {
            get { return this.MasterPageManager.SkipScrollRestore; }
            set { this.MasterPageManager.SkipScrollRestore = value; }
        }

        /// <summary>
        /// Looked up on each access. It throws instead of returning null, so OnPreRender and
        /// DisplayResult fail with a clear message on pages that lack a ScriptManager.
        /// </summary>
        protected ScriptManager ScriptManager
        {
            get
            {
                ScriptManager sm = ScriptManager.GetCurrent(this.Page);

                if (sm == null)
                {
                    string message = ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorScriptManagerRequiredTemplate, typeof(ScriptManager).FullName);
                    throw new InvalidOperationException(message);
                }

                return sm;
            }
        }

        /// <summary>
        /// On a full postback only the viewer's result is set, because the whole page re-renders.
        /// The batch overload below differs only in which viewer property it sets.
        /// </summary>
        public void DisplayResult(OperationResult result)
        {
            if (ScriptManager.IsInAsyncPostBack)
            {
                // We need to update the update panel because if we are here
                // it means it hasn't been updated by the auto update logic
                this.OperationResultUpdatePanel.Update();

                this.MasterPageManager.ScrollToOperationResultViewer();
            }

            // Display the result
            this.OperationResultViewer.OperationResult = result;
        }

        public void DisplayResult(BatchOperationResult result)
        {
            if (ScriptManager.IsInAsyncPostBack)
            {
                // We need to update the update panel because if we are here
                // it means it hasn't been updated by the auto update logic
                this.OperationResultUpdatePanel.Update();

                this.MasterPageManager.ScrollToOperationResultViewer();
            }

            // Display the result
            this.OperationResultViewer.BatchOperationResult = result;
        }
    }
}
