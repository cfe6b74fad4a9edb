/*
 * Implements a two-step page control for copying a directory object: the user first picks a target
 * container, then fills in a form for the new object. The control builds its child controls and
 * hands itself to a CopyObjectControlPresenter, which reaches the children only through the
 * explicit _ICopyObjectControl members. The presenter reports a finished copy or a cancel back
 * through the same interface, and the control re-raises them as its public OperationPerformed and
 * Cancelled events. Which step is showing depends only on whether the object creator panel is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.ComponentModel.Design;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Search;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// The control to copy an Adaxes object to another container.
    /// </summary>
    public class CopyObjectControl : ViewPanel, CopyObjectControlPresenter._ICopyObjectControl
    {
        #region CSS class constants
        /// <summary>
        /// Appended to the CSS class built by the base class in BuildCssClass.
        /// </summary>
        private const string defaultCssClass = "copyObjCtrl";
        private const string objectCreatorPanelCssClass = "copyObjCtrl-objCreatorPnl";
        private const string copyCheckBoxesPanelCssClass = "copyObjCtrl-cBoxPnl";
        #endregion


        #region Controls
        /// <summary>
        /// These fields are filled in by CreateChildControls. Use the wrapping properties, which
        /// call EnsureChildControls, rather than reading the fields directly.
        /// </summary>
        private SelectDirectoryContainerControl selectContainerControl;
        private Panel objectCreatorPanel;
        private DirectoryObjectCreator objectCreator;
        private CheckBox copyGroupMembershipCheckBox;
        private CheckBox copyGroupMembersCheckBox;
        #endregion


        #region Events
        /// <summary>
        /// Handlers are kept in the shared Events list under this key. A static object gives one
        /// key per type, so it cannot collide with keys used by other controls.
        /// </summary>
        private static readonly object operationPerformedEventKey = new object();

        /// <summary>
        /// The event occurs when the operation to copy object is performed.
        /// </summary>
        public event EventHandler<DirectoryObjectOperationPerformedEventArgs> OperationPerformed
        {
            add
            {
                Events.AddHandler(operationPerformedEventKey, value);
            }
            remove
            {
                Events.RemoveHandler(operationPerformedEventKey, value);
            }
        }

        /// <summary>
        /// The event occurs when the copying is cancelled.
        /// </summary>
        public event EventHandler Cancelled
        {
            add
            {
                Events.AddHandler(cancelledEventKey, value);
            }
            remove
            {
                Events.RemoveHandler(cancelledEventKey, value);
            }
        }
        #endregion


        #region Properties
        /// <summary>
        /// The confirmation message to be displayed before copying operation.
        /// </summary>
        public string Confirmation
        {
            get
            {
                // Persisted in view state, so the text survives postbacks. It reads as an empty
                // string when it was never set.
                return ViewState.GetValue<string>("Confirmation", string.Empty);
            }
            set
            {
                ViewState.SetValue("Confirmation", value);
            }
        }

        /// <summary>
        /// Initial values for copied object.
        /// </summary>
        public IDictionary<string, object> DefaultValues
        {
            get
            {
                // Created on first access. Keys are compared ordinal and case-insensitive, so "cn"
                // and "CN" refer to one entry. The dictionary lives only on this instance and is
                // not kept in view state.
                if(defaultValues == null)
                {
                    defaultValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                }
                return defaultValues;
            }
        }
        private Dictionary<string, object> defaultValues;

        /// <summary>
        /// Gets the current state of the control.
        /// </summary>
        public CopyObjectControlState CurrentState
        {
            get
            {
                // The panel starts hidden in CreateChildControls, so a new control reports the
                // container-selection step until something shows the panel.
                if(objectCreatorPanel.Visible)
                {
                    return CopyObjectControlState.FormViewState;
                }
                return CopyObjectControlState.SelectTargetContainerState;
            }
        }

        /// <summary>
        /// Gets or sets the element defining the presentation of new directory object.
        /// </summary>
        public DirectoryObjectFormViewElement CustomFormViewElement
        {
            get
            {
                // Plain field, not view state: it must be set again on every request.
                return customformViewElement;
            }
            set
            {
                customformViewElement = value;
            }
        }
        private DirectoryObjectFormViewElement customformViewElement;

        /// <summary>
        /// Gets or sets the default initial container to browse.
        /// </summary>
        public ContainerSelectionInfo TargetContainerSelectionInfo
        {
            get
            {
                // Plain field, not view state: it must be set again on every request.
                return targetContainerSelectionInfo;
            }
            set
            {
                targetContainerSelectionInfo = value;
            }
        }
        private ContainerSelectionInfo targetContainerSelectionInfo;

        /// <summary>
        /// Gets or sets the source object to be copied.
        /// </summary>
        public BoundDirectoryObjectInfo SourceObjectInfo
        {
            get
            {
                // Plain field, not view state: it must be set again on every request.
                return sourceObjectInfo;
            }
            set
            {
                sourceObjectInfo = value;
            }
        }
        private BoundDirectoryObjectInfo sourceObjectInfo;

        /// <summary>
        /// The explicit interface members below are the presenter's only view of the child
        /// controls. Each one goes through a property or call that runs EnsureChildControls first.
        /// </summary>
        ISelectDirectoryContainerControl CopyObjectControlPresenter._ICopyObjectControl.SelectContainerControl
        {
            get
            {
                return SelectContainerControl;
            }
        }

        IPanel CopyObjectControlPresenter._ICopyObjectControl.ObjectCreatorPanel
        {
            get
            {
                return ObjectCreatorPanel;
            }
        }

        IDirectoryObjectCreator CopyObjectControlPresenter._ICopyObjectControl.ObjectCreator
        {
            get
            {
                return ObjectCreator;
            }
            set
            {
                // The cast throws if the presenter passes an IDirectoryObjectCreator that is not a
                // DirectoryObjectCreator.
                ObjectCreator = (DirectoryObjectCreator)value;
            }
        }

        ICheckBox CopyObjectControlPresenter._ICopyObjectControl.CopyGroupMembershipCheckBox
        {
            get
            {
                this.EnsureChildControls();
                return copyGroupMembershipCheckBox;
            }
        }

        ICheckBox CopyObjectControlPresenter._ICopyObjectControl.CopyGroupMembersCheckBox
        {
            get
            {
                this.EnsureChildControls();
                return copyGroupMembersCheckBox;
            }
        }
        #endregion


        #region CopyObjectControl class private properties
        private SelectDirectoryContainerControl SelectContainerControl
        {
            get
            {
                this.EnsureChildControls();
                return selectContainerControl;
            }
        }

        private Panel ObjectCreatorPanel
        {
            get
            {
                this.EnsureChildControls();
                return objectCreatorPanel;
            }
        }

        private DirectoryObjectCreator ObjectCreator
        {
            get
            {
                // Unlike the other accessors, the getter does not call EnsureChildControls. It
                // returns null until a creator has been assigned.
                return objectCreator;
            }
            set
            {
                // Assigning the same instance again is a no-op, so the panel is not rebuilt.
                if((objectCreator != value))
                {
                    // Removes only the first DirectoryObjectCreator found in the panel; the loop
                    // breaks after one removal.
                    for(int i = 0; i < ObjectCreatorPanel.Controls.Count; i++)
                    {
                        Control control = ObjectCreatorPanel.Controls[i];
                        if((control is DirectoryObjectCreator))
                        {
                            ObjectCreatorPanel.Controls.RemoveAt(i);
                            break;
                        }
                    }
                    objectCreator = value;
                    // Assigning null just removes the old creator.
                    if(objectCreator != null)
                    {
                        // Index 0 places the creator before the group-option checkbox panel, which
                        // was added first in CreateChildControls.
                        ObjectCreatorPanel.Controls.AddAt(0, objectCreator);
                    }
                }
            }
        }
        #endregion


        #region CopyObjectControl class private methods
        /// <summary>
        /// Raises the OperationPerformed event.
        /// </summary>
        /// <param name="args">An EventArgs object that contains the event data.</param>
        protected virtual void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
        {
            // The cast is needed because Events stores handlers untyped. Null means no handler is
            // attached.
            EventHandler<DirectoryObjectOperationPerformedEventArgs> eventHandler = (EventHandler<DirectoryObjectOperationPerformedEventArgs>)Events[operationPerformedEventKey];
            if(eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Declared here but used by the Cancelled accessors above. That is fine, because it is a
        /// static field read only when handlers are added, removed or raised.
        /// </summary>
        private static readonly object cancelledEventKey = new object();

        /// <summary>
        /// Raises the Cancelled event.
        /// </summary>
        /// <param name="args">An EventArgs object that contains the event data.</param>
        protected virtual void OnCancelled(EventArgs args)
        {
            EventHandler eventHandler = (EventHandler)Events[cancelledEventKey];
            if(eventHandler != null)
            {
                eventHandler(this, args);
            }
        }
        #endregion


        #region CopyObjectControl constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyObjectControl"/>.
        /// </summary>
        public CopyObjectControl()
        {
        }
        #endregion


        #region CopyObjectControlPresenter._ICopyObjectControl methods
        /// <summary>
        /// The presenter raises the events through these members, which route into the protected
        /// virtual raisers so subclasses can intercept them.
        /// </summary>
        void CopyObjectControlPresenter._ICopyObjectControl.OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
        {
            OnOperationPerformed(args);
        }

        void CopyObjectControlPresenter._ICopyObjectControl.OnCancelled(EventArgs args)
        {
            OnCancelled(args);
        }
        #endregion


        #region CopyObjectControl events
        /// <summary>
        /// Forwards the IControl lifecycle events to the control's own Init, Load and PreRender, so
        /// the presenter can subscribe through the interface.
        /// </summary>
        event EventHandler IControl.Init
        {
            add
            {
                Init += value;
            }
            remove
            {
                Init -= value;
            }
        }

        event EventHandler IControl.Load
        {
            add
            {
                Load += value;
            }
            remove
            {
                Load -= value;
            }
        }

        event EventHandler IControl.PreRender
        {
            add
            {
                PreRender += value;
            }
            remove
            {
                PreRender -= value;
            }
        }
        #endregion


        #region CompositeControl methods
        /// <summary>
        /// OnInit override.
        /// </summary>
        /// <param name="e">Base class OnInit parameter.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Builds the child controls during Init instead of waiting for a later phase, so they
            // already exist when anything after Init reads or writes them.
            this.EnsureChildControls();
        }
        #endregion


        #region Control methods
        /// <summary>
        /// CreateChildControls override.
        /// </summary>
        protected override void CreateChildControls()
        {
            selectContainerControl = new SelectDirectoryContainerControl();
            // The ID is set before the control is added so the child's client ID and posted data
            // stay stable across postbacks.
            selectContainerControl.ID = "SCCtrl";
            Controls.Add(selectContainerControl);

            // Both choosing a container and cancelling post back at once, so the server side can
            // react in the same round trip.
            selectContainerControl.AutoPostBackOnContainerSelected = true;
            selectContainerControl.AutoPostBackOnCancelled = true;
            // The key under which the container selector remembers its mode, separate from other
            // selectors.
            selectContainerControl.PersistModeKey = "CopyObject";
            selectContainerControl.Title = global::Resources.Strings.SelectCopyTargetContainerDescription;
            selectContainerControl.AutoStartSearch = false;

            objectCreatorPanel = new Panel();
            Controls.Add(objectCreatorPanel);

            // The first class comes from the constants; the others are added as given.
            objectCreatorPanel.CssClass = objectCreatorPanelCssClass + " prepend-2 append-2";
            // Starts hidden, so the first request shows the container-selection step (see
            // CurrentState).
            objectCreatorPanel.Visible = false;

            // copy group membership options
            Panel copyCheckBoxesPanel = new Panel();
            // Added before any creator, so the ObjectCreator setter's insert at index 0 puts the
            // form above these checkboxes.
            objectCreatorPanel.Controls.Add(copyCheckBoxesPanel);
            copyCheckBoxesPanel.CssClass = copyCheckBoxesPanelCssClass;

            copyGroupMembershipCheckBox = new CheckBox();
            copyGroupMembershipCheckBox.ID = "CopyGroupsCBox";
            copyCheckBoxesPanel.Controls.Add(copyGroupMembershipCheckBox);
            copyGroupMembershipCheckBox.Text = global::Resources.Strings.CopyGroupMempership;
            copyGroupMembershipCheckBox.CssClass = "checkbox";
            // Group membership copying is on by default. The members checkbox below is left
            // unchecked.
            copyGroupMembershipCheckBox.Checked = true;

            copyGroupMembersCheckBox = new CheckBox();
            copyGroupMembersCheckBox.ID = "CopyMembersCBox";
            copyCheckBoxesPanel.Controls.Add(copyGroupMembersCheckBox);
            copyGroupMembersCheckBox.Text = global::Resources.Strings.CopyGroupMembers;
            copyGroupMembersCheckBox.CssClass = "checkbox";
        }

        /// <summary>
        /// Create and configure child controls presenter.
        /// </summary>
        /// <returns>A value of the IPresenter type.</returns>
        protected override IPresenter CreatePresenter()
        {
            // Called by the base ViewPanel. The presenter receives this control and works with it
            // only through _ICopyObjectControl.
            return new CopyObjectControlPresenter(this);
        }


        /// <summary>
        /// Build up DirectoryObjectFormView CSS class.
        /// </summary>
        /// <param name="cssClassBuilder">Initial (parent) CSS class StringBuilder.</param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            // A null builder throws at once, before the base class can touch it.
            if(cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            
            // The base classes come first, then "copyObjCtrl", so the control's own class follows
            // the inherited ones.
            Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }
        #endregion
    }
}
