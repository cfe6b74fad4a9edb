/*
 * Renders a div containing two panels: a trigger panel filled from the Trigger template and a
 * content panel filled from the Content template. The CSS class names and horizontal position live
 * in view state, and ClientProperty attributes mark them for the client-side component. Child
 * controls are built in OnInit, so both templates must already be set by then, normally from inner
 * markup since ParseChildren(true) parses inner elements as properties. A missing template throws
 * at runtime but is tolerated in the designer.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    [ClientScriptComponentType("Daldalio.Adaxes.RollupButtonControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/RollupButtonControl.js")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [RequiredScript(typeof(PopupExtender))]
    [RequiredScript(typeof(CommonScripts))] 
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class RollupButton : ScriptControlBase, INamingContainer
    {
        #region Constants

        /// <summary>
        /// Fixed class names for the two inner panels; unlike the state classes below, they have no
        /// property to override them.
        /// </summary>
        private const string triggerPanelCssClass = "triggerPanel";
        private const string contentPanelCssClass = "contentPanel";

        /// <summary>
        /// Fallbacks returned by the getters whenever view state holds no value; the matching
        /// DefaultValue attributes reuse them.
        /// </summary>
        private const string defaultCloseCssClass = "rollupButtonClose";
        private const string defaultOverCssClass = "rollupButtonOver";
        private const string defaultOpenCssClass = "rollupButtonOpen";
        #endregion

        #region Control definition

        private Panel triggerPanel;
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate Trigger
        {
            get { return trigger; }
            set { trigger = value; }
        }
        private ITemplate trigger;

        private Panel contentPanel;
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate Content
        {
            get { return content; }
            set { content = value; }
        }

        private ITemplate content;

        [ClientProperty]
        [ClientPropertyName("closeCssClass")]
        [DefaultValue(defaultCloseCssClass)]
        public String CloseCssClass
        {
            // Falls back to the constant until a value is set; a set value is kept in view state
            // and survives postbacks.
            get { return ViewStateAccessor.GetValue("CloseCssClass", defaultCloseCssClass); }
            set { ViewStateAccessor.SetValue("CloseCssClass", value); }
        }

        [ClientProperty]
        [ClientPropertyName("overCssClass")]
        [DefaultValue(defaultOverCssClass)]
        public String OverCssClass
        {
            get { return ViewStateAccessor.GetValue("OverCssClass", defaultOverCssClass); }
            set { ViewStateAccessor.SetValue("OverCssClass", value); }
        }

        [ClientProperty]
        [ClientPropertyName("openCssClass")]
        [DefaultValue(defaultOpenCssClass)]
        public String OpenCssClass
        {
            get { return ViewStateAccessor.GetValue("OpenCssClass", defaultOpenCssClass); }
            set { ViewStateAccessor.SetValue("OpenCssClass", value); }
        }

        [ClientProperty]
        [ClientPropertyName("horizontalPosition")]
        [DefaultValue(HorizontalPosition.Right)]
        public virtual HorizontalPosition HorizontalPosition
        {
            // Defaults to Right when nothing has been stored.
            get { return ViewStateAccessor.GetValue<HorizontalPosition>("HorizontalPosition", HorizontalPosition.Right); }
            set
            {
                // Only Left and Right are accepted; any other member or a cast integer such as
                // (HorizontalPosition)5 throws before view state is touched.
                if (value != HorizontalPosition.Left && value != HorizontalPosition.Right)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                ViewStateAccessor.SetValue("HorizontalPosition", value);
            }
        }

        /// <summary>
        /// Null until CreateChildControls has run.
        /// </summary>
        protected Panel ContentPanel
        {
            get { return contentPanel; }
        }

        protected Panel TriggerPanel
        {
            get { return triggerPanel; }
        }

        #endregion

        #region Methods, overrides and events

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        [DefaultValue(typeof(Unit), "")]
        public Unit TriggerPanelWidth
        {
            get
            {
                // Forces the panels to exist, so the width can be read or set before OnInit
                // without a null reference; the value is stored on the panel itself rather than in
                // this control's view state.
                EnsureChildControls();
                return TriggerPanel.Width;
            }
            set
            {
                EnsureChildControls();
                TriggerPanel.Width = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Building children here, rather than lazily, makes the template controls exist early
            // in the lifecycle, so they can take part in view state loading and postback handling.
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            triggerPanel = new Panel();
            triggerPanel.CssClass = triggerPanelCssClass;
            // The trigger panel is added first, so it renders before the content panel.
            Controls.Add(triggerPanel);

            PopulateTriggerPanel();
            
            contentPanel = new Panel();
            // Fixed ID gives the content panel a predictable ID inside this naming container.
            contentPanel.ID = "CP";
            contentPanel.CssClass = contentPanelCssClass;
            Controls.Add(contentPanel);
            
            PopulateContentPanel();
        }

        protected virtual void PopulateTriggerPanel()
        {
            // With no template in design mode the panel is left empty instead of throwing, so the
            // designer can still render the control.
            if (trigger != null)
            {
                trigger.InstantiateIn(triggerPanel);
            }
            else if (!DesignMode)
            {
                throw new InvalidOperationException(global::Resources.Strings.ErrorRollupButtonTriggerNotSpecified);
            }
        }

        protected virtual void PopulateContentPanel()
        {
            if (content != null)
            {
                content.InstantiateIn(contentPanel);
            }
            else if (!DesignMode)
            {
                throw new InvalidOperationException(global::Resources.Strings.ErrorRollupButtonContentNotSpecified);
            }
        }

        #endregion
    }
}
