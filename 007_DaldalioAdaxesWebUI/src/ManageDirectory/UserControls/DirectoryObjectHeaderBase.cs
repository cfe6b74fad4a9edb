/*
 * Serves as the base for the header controls shown above a directory object. It keeps the target
 * object shared with the header's action links control. It also applies a print mode that hides
 * those links. Subclasses supply the links control and can widen what print mode hides.
 */
using System;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class DirectoryObjectHeaderBase : UserControlBase
    {
        /// <summary>
        /// The setter pushes the same object into the action links, so the header and the links
        /// always refer to one target.
        /// </summary>
        public BoundDirectoryObjectInfo TargetObjectInfo
        {
            get { return targetObjectInfo; }
            set
            {
                targetObjectInfo = value;
                this.ObjectActionsLinks.TargetObjectInfo = value;
            }
        }

        /// <summary>
        /// Setting true hides the links at once. Setting false does not make them visible again.
        /// </summary>
        public bool ForPrintView
        {
            get { return forPrintView; }
            set
            {
                forPrintView = value;
                if (value)
                {
                    MakeForPrintView();
                }
            }
        }

        /// <summary>
        /// The action links decide which directory properties they need. Overrides must call this
        /// base method so those properties are still loaded.
        /// </summary>
        public virtual void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }
            ObjectActionsLinks.AddPropertiesToLoad(propertiesToLoad);
        }

        protected abstract ObjectActionsLinks ObjectActionsLinks { get; }

        protected virtual void MakeForPrintView()
        {
            this.ObjectActionsLinks.Visible = false;
        }

        /// <summary>
        /// Print mode is applied again here, so the links stay hidden even if they were made
        /// visible after ForPrintView was set.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (ForPrintView)
            {
                MakeForPrintView();
            }
        }

        private BoundDirectoryObjectInfo targetObjectInfo;
        private bool forPrintView;
    }
}
