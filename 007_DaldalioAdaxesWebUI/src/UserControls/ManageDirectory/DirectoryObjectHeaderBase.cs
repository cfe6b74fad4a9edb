using System;
using System.Web.UI;
using System.Web;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Base class for all directory object header user controls.
	/// </summary>
	[
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand,
		Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand,
		Level = AspNetHostingPermissionLevel.Minimal)
	]
	public abstract class DirectoryObjectHeaderBase : UserControlBase
	{
		private DirectoryObjectContext targetObjectContext;
        private bool forPrintView;

        /// <summary>
        /// Gets the object actions links control.
        /// </summary>
        protected abstract ObjectActionsLinks ObjectActionsLinks { get; }

        #region Public Properties

        /// <summary>
        /// Gets or sets context of the object for which header is shown.
        /// </summary>
        public DirectoryObjectContext TargetObjectContext
		{
            get { return targetObjectContext; }
			// The links control receives the context right away, so ObjectActionsLinks must
			// already exist when this is set.
			set
			{
				targetObjectContext = value;
                ObjectActionsLinks.TargetObjectContext = TargetObjectContext;
            }
		}

        /// <summary>
        /// Gets or sets whether object header must be in print view.
        /// </summary>
        public bool ForPrintView
        {
            get { return forPrintView; }
            // The print view is applied right away and again in OnPreRender. This covers changes
            // made to the links after the property was set.
            set
            {
                forPrintView = value;
                if (value)
                {
                    MakeForPrintView();
                }
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Adds properties to load.
        /// </summary>
        /// <param name="propertiesToLoad">Collection to add properties to.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="propertiesToLoad"/> is an empty reference.
        /// </exception>
        public virtual void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }

            // Derived classes that override this must call the base method so the action links
            // still get their properties.
            ObjectActionsLinks.AddPropertiesToLoad(propertiesToLoad);
        }

        #endregion


        #region Non-Public Methods

        /// <summary>
        /// Sets the appropriate properties to make object header ready for printing.
        /// </summary>
        protected virtual void MakeForPrintView()
        {
            ObjectActionsLinks.Visible = false;
        }

        /// <summary>
        /// Raises the <see cref="System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (ForPrintView)
            {
                MakeForPrintView();
            }
        }

        #endregion
	}
}
