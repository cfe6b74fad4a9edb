/*
 * Holds the shared plumbing for operations that act on a grid view's selected rows. Subclasses
 * supply three things: a client script type name, an executor, and a control. The expected order
 * is fixed. OnOperationAddToGridView attaches the operation to a single grid view. Configure
 * applies the title, id and visibility. CreateControl(Panel) records the host panel and then adds
 * the subclass control to it. The grid view reads these members through the explicit interface
 * members, which forward to the protected ones: MustBeExecuted, CreateExecutor,
 * AcceptExecutionResult and Configure.
 */
using System;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Utils;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// An instance belongs to at most one grid view at a time. The parentGridView field is null
    /// whenever the instance is detached.
    /// </summary>
    public abstract class GridViewSelectedRowOperation : IGridViewSelectedRowOperation
    {

        #region overrideable

        protected abstract string ScriptTypeName { get; }

        protected abstract IGridViewSelectedRowOperationExecutor CreateExecutor();

        protected abstract Control CreateControl();

        #endregion overrideable

        public string AdditionalCssClass
        {
            get { return additionalCssClass; }
            set
            {
                additionalCssClass = value;
            }
        }
        private string additionalCssClass;

        public string ControlId
        {
            get { return controlId; }
            set { controlId = value; }
        }
        private string controlId;

        public Panel ControlParentPanel
        {
            get { return controlParentPanel; }
        }

        /// <summary>
        /// This returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool IsEmbedded
        {
            get { return true; }
        }

        /// <summary>
        /// Only subclasses can set this flag. The explicit interface property exposes it read-only.
        /// </summary>
        public bool MustBeExecuted
        {
            get { return mustBeExecuted; }
            protected set
            {
                mustBeExecuted = value;
            }
        }
        private bool mustBeExecuted;

        [System.ComponentModel.Localizable(true)]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
            }
        }
        private string title;

        /// <summary>
        /// This is false until Configure or a caller sets it.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        private bool visible;

        protected GridView ParentGridView
        {
            get { return parentGridView; }
        }

        bool IGridViewSelectedRowOperation.MustBeExecuted
        {
            get { return MustBeExecuted; }
        }

        protected object ExecutionResult
        {
            get { return executionResult; }
        }

        /// <summary>
        /// The result is kept in executionResult, where subclasses read it through ExecutionResult.
        /// </summary>
        void IGridViewSelectedRowOperation.AcceptExecutionResult(object result)
        {
            AcceptExecutionResult(result);
        }

        public event EventHandler SelectedForExecution;

        /// <summary>
        /// A subclass that returns a null ScriptTypeName gets no descriptor. Otherwise the
        /// descriptor carries whatever AddScriptDescriptorParameters adds.
        /// </summary>
        public ScriptClassDescriptor BuildScriptDescriptor()
        {
            if (ScriptTypeName == null)
            {
                return null;
            }
            ScriptClassDescriptor descriptor = new ScriptClassDescriptor(ScriptTypeName);
            AddScriptDescriptorParameters(descriptor);
            return descriptor;
        }

        /// <summary>
        /// The panel is stored before the abstract CreateControl runs, so overrides can read or
        /// restyle ControlParentPanel.
        /// </summary>
        public virtual void CreateControl(Panel parentPanel)
        {
            if (parentPanel == null)
            {
                throw new ArgumentNullException("parentPanel");
            }
            controlParentPanel = parentPanel;
            Control control = CreateControl();
            controlParentPanel.Controls.Add(control);
        }

        /// <summary>
        /// Attaching an operation that is already attached throws, even when it is the same grid
        /// view. OnOperationRemoveFromGridView must be called first.
        /// </summary>
        public virtual void OnOperationAddToGridView(GridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }
            if (parentGridView != null)
            {
                throw new InvalidOperationException(CommonStrings.ErrorOperationAlreadyUsed);
            }
            parentGridView = gridView;
        }

        /// <summary>
        /// Detaching an operation that was never attached throws InvalidOperationException.
        /// </summary>
        public virtual void OnOperationRemoveFromGridView()
        {
            EnsureOperationIsUsedByGridView();
            parentGridView = null;
        }

        public virtual void UpdateVisibility()
        {
        }

        IGridViewSelectedRowOperationExecutor IGridViewSelectedRowOperation.CreateExecutor()
        {
            return CreateExecutor();
        }

        protected void AcceptExecutionResult(object result)
        {
            executionResult = result;
        }

        protected virtual void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
        {
        }

        /// <summary>
        /// The title and control id are replaced only when the config value is non-empty, so
        /// earlier values survive blank entries. Visible is always overwritten.
        /// </summary>
        protected virtual void Configure(GridViewSelectedRowOperationElement configElement)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }
            if (!String.IsNullOrEmpty(configElement.TitleResourceKey))
            {
                Title = GlobalResourceRetriever.GetResource(configElement.TitleResourceKey);
            }
            if (!String.IsNullOrEmpty(configElement.ControlId))
            {
                ControlId = configElement.ControlId;
            }
            Visible = configElement.Visible;
        }

        void IGridViewSelectedRowOperation.Configure(GridViewSelectedRowOperationElement configElement)
        {
            Configure(configElement);
        }

        /// <summary>
        /// The null check is needed because an event with no subscribers is null.
        /// </summary>
        protected virtual void OnSelectedForExecution(EventArgs args)
        {
            if (SelectedForExecution != null)
            {
                SelectedForExecution(this, args);
            }
        }

        protected void EnsureOperationIsUsedByGridView()
        {
            if (parentGridView == null)
            {
                throw new InvalidOperationException(CommonStrings.ErrorOperationNotUsed);
            }
        }

        private GridView parentGridView;

        private object executionResult;

        private Panel controlParentPanel;
    }
}
