/*
 * Base for master pages that show operation results in an OperationResultViewer inside an
 * UpdatePanel, both supplied by derived pages. DisplayResult and OnPreRender refresh that panel
 * during asynchronous postbacks. OnPreRender also adds the BaseMaster.js script and a global
 * variable holding the viewer's client ID. Every member that reads the ScriptManager property
 * throws if the page has no ScriptManager.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using AdaxesHelpers = Daldalio.Adaxes.Utils.ExceptionHelper;
using Daldalio.Adaxes.Web.UI.UserControls;

namespace Daldalio.Adaxes.Web.UI.Core
{
    /// <summary>
    /// Provides some common infrastructure for master pages like access to script manager.
    /// </summary>
    public abstract class BaseMasterPage : MasterPage
    {
        #region Private fields

        /// <summary>
        /// False by default, so the result panel refreshes on every asynchronous postback unless a
        /// page sets this flag.
        /// </summary>
        private bool doNotAutoUpdateInfoPanel;

        #endregion Private fields

        #region Public properties

        /// <summary>
        /// Gets or sets whether to automatically update the information panel in case of an asynchronous postback.
        /// </summary>
        public bool DoNotAutoUpdateInfoPanel
        {
            get { return doNotAutoUpdateInfoPanel; }
            set { doNotAutoUpdateInfoPanel = value; }
        }

        #endregion Public properties

        #region Protected properties

        /// <summary>
        /// Gets the current <see cref="ScriptManager"/> instance.
        /// </summary>
        /// <exception cref="InvalidOperationException">A <see cref="ScriptManager"/> could not be found. 
        /// <see cref="ScriptManager"/> must be instantiated before this property is accessed.</exception>
        protected ScriptManager ScriptManager
        {
            get
            {
                // Looked up on every access rather than cached.
                ScriptManager manager = ScriptManager.GetCurrent(Page);
                if (manager == null)
                {
                    string message = AdaxesHelpers.FormatMessage(Resources.Strings.ErrorScriptManagerRequiredTemplate,
                        typeof(ScriptManager).FullName);
                    throw new InvalidOperationException(message);
                }
                return manager;
            }
        }

        /// <summary>
        /// Derived master pages return their own controls here; the members below use them without
        /// null checks.
        /// </summary>
        protected abstract OperationResultViewer OperationResultViewer
        {
            get;
        }

        protected abstract UpdatePanel OperationResultUpdatePanel
        {
            get;
        }

        #endregion Protected properties

        #region Public methods

        public void DisplayResult(OperationResult result)
        {
            // In a full postback the whole page renders anyway, so the explicit Update is only
            // needed for partial rendering.
            if (ScriptManager.IsInAsyncPostBack)
            {
                OperationResultUpdatePanel.Update();
            }
            OperationResultViewer.OperationResult = result;
        }

        /// <summary>
        /// Same as the overload above, but the result goes to BatchOperationResult.
        /// </summary>
        public void DisplayResult(BatchOperationResult result)
        {
            if (ScriptManager.IsInAsyncPostBack)
            {
                OperationResultUpdatePanel.Update();
            }
            OperationResultViewer.BatchOperationResult = result;
        }

        #endregion Public methods

        #region Protected methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // When DoNotAutoUpdateInfoPanel is set, the panel is refreshed only if DisplayResult
            // asked for it earlier in the request.
            if (ScriptManager.IsInAsyncPostBack && !DoNotAutoUpdateInfoPanel)
            {
                OperationResultUpdatePanel.Update();
            }

            // Added in PreRender, so the reference is registered on every request, whether full or
            // partial.
            ScriptManager.Scripts.Add(new ScriptReference("~/ClientSide/BaseMaster.js"));

            // Emits a global JavaScript variable holding the viewer's ClientID; registration is
            // keyed by this page type and "BaseMasterPage", so a second registration with the same
            // pair is not emitted again.
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(Page, GetType(), "BaseMasterPage",
                string.Format(CultureInfo.InvariantCulture, 
                "var BaseMaster_operationResultControlID='{0}';",
                OperationResultViewer.ClientID),
                true);
        }

        #endregion Protected methods
    }
}
