/*
 * Abstract header for a directory object that keeps an object-actions link panel and an
 * additional-operations panel in step with itself. Setting a different target object pushes it to
 * both panels through OnTargetObjectSet. The edit, rename and print-view settings pass straight
 * through to the actions links. Print view hides both panels, once when ForPrintView is set to
 * true and again at pre-render. AddRequiredProperties gathers the properties that the presenter
 * and both panels need into one caller-supplied set.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Security.Permissions;
    using System.Web;

    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations;

    /// <summary>
    /// UI provides obj header user control.
    /// </summary>
    /// <devdoc>
    /// Class is UI provides obj header user control.
    /// </devdoc>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class DirectoryObjectHeader : Common.UserControls.ViewUserControlBase, IDirectoryObjectHeader
    {
        private bool forPrintView;
        private BoundDirectoryObjectInfo targetObject;

        public BoundDirectoryObjectInfo TargetObject
        {
            get
            {
                return this.targetObject;
            }

            set
            {
                // Assigning the same reference again does nothing, so the panels are not
                // re-targeted. A change to null still counts as a change and is passed on.
                if (this.targetObject != value)
                {
                    this.targetObject = value;

                    this.OnTargetObjectSet();
                }
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the abstract Name supplied by each subclass.
        /// </summary>
        string IDirectoryObjectHeader.Name
        {
            get
            {
                return this.Name;
            }

            set
            {
                this.Name = value;
            }
        }

        protected abstract string Name { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Print adjustments are applied again at pre-render, after load-stage code has had its
            // chance to change panel visibility.
            if (this.ForPrintView)
            {
                this.MakeForPrintView();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether EditLink visible is true or value is false.
        /// </summary>    
        public bool EditLinkVisible
        {
            get
            {
                // Both link properties read and write the subclass's ObjectActionsLinks panel, so
                // that panel must exist before they are used.
                return this.ObjectActionsLinks.EditPanelVisible;
            }

            set
            {
                this.ObjectActionsLinks.EditPanelVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RenameLink visible is true or value is false.
        /// </summary> 
        public bool RenameLinkVisible
        {
            get
            {
                return this.ObjectActionsLinks.RenamePanelVisible;
            }

            set
            {
                this.ObjectActionsLinks.RenamePanelVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value for PrintVieew ConfigurationElementProvider.
        /// </summary>
        public ConfigurationElementProvider PrintViewConfigurationElementProvider
        {
            get
            {
                return this.ObjectActionsLinks.PrintViewConfigurationElementProvider;
            }

            set
            {
                this.ObjectActionsLinks.PrintViewConfigurationElementProvider = value;
            }
        }

        public bool ForPrintView
        {
            get
            {
                return this.forPrintView;
            }

            set
            {
                // Only a true value hides the panels at once; setting it back to false does not
                // make them visible again.
                this.forPrintView = value;

                if (value)
                {
                    this.MakeForPrintView();
                }
            }
        }

        protected abstract ObjectActionsLinks ObjectActionsLinks { get; }

        protected abstract AdditionalOperationsPanel AdditionalOperationsPanel { get; }

        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            // A null set is rejected before any contributor runs, because all of them add into
            // this one set.
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            ((DirectoryObjectHeaderPresenter)this.Presenter).AddRequiredProperties(requiredProperties);
            // The presenter, then the actions links, then the operations panel add to the same
            // HashSet, so a name requested by more than one of them is kept once. The cast just
            // above requires the presenter to be a DirectoryObjectHeaderPresenter.
            this.ObjectActionsLinks.AddRequiredProperties(requiredProperties);
            this.AdditionalOperationsPanel.AddRequiredProperties(requiredProperties);
        }

        /// <summary>
        /// Makes the control suitable for the print view.</summary>
        protected virtual void MakeForPrintView()
        {
            // hide actions links in case some are enabled by default in a control
            this.ObjectActionsLinks.Visible = false;
            // Subclasses that override this should call the base so that both panels stay hidden
            // in print view.
            this.AdditionalOperationsPanel.Visible = false;
        }

        protected virtual void OnTargetObjectSet()
        {
            // Both panels receive the new target, even when it is null.
            this.ObjectActionsLinks.TargetObject = this.TargetObject;
            this.AdditionalOperationsPanel.TargetObject = this.TargetObject;
        }
    }
}
