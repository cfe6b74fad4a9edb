using System;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    /// <summary>
    /// The configuration of the object type.
    /// </summary>
    [Serializable]
    public class ObjectTypeConfiguration
    {
        #region Fields

        private readonly string objectType;
        /// <summary>
        /// These view fields are not readonly, yet nothing in this class reassigns them after
        /// construction.
        /// </summary>
        private DirectoryObjectView detailsView;
        private DirectoryObjectView createView;
        private DirectoryObjectView modifyView;
        private DirectoryObjectView renameView;

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the configuration of the object type.
        /// </summary>
        /// <param name="objectType">Object type.</param>
        /// <param name="detailsView">Details view.</param>
        /// <param name="createView">Create view.</param>
        /// <param name="modifyView">Modify view.</param>
        /// <param name="renameView">Rename view.</param>
        public ObjectTypeConfiguration(string objectType, DirectoryObjectView detailsView, DirectoryObjectView createView,
            DirectoryObjectView modifyView, DirectoryObjectView renameView)
        {
            // All four views are required because MakeReadOnly calls each one without a null
            // check.
            if (detailsView == null)
            {
                throw new ArgumentNullException("detailsView");
            }
            if (createView == null)
            {
                throw new ArgumentNullException("createView");
            }
            if (modifyView == null)
            {
                throw new ArgumentNullException("modifyView");
            }
            if (renameView == null)
            {
                throw new ArgumentNullException("renameView");
            }

            // The object type is not checked and may be null.
            this.objectType = objectType;
            this.detailsView = detailsView;
            this.createView = createView;
            this.modifyView = modifyView;
            this.renameView = renameView;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Returns object type.
        /// </summary>
        public string ObjectType
        {
            get { return objectType; }
        }

        /// <summary>
        /// Returns details view.
        /// </summary>
        public DirectoryObjectView DetailsView
        {
            get { return detailsView; }
        }

        /// <summary>
        /// Returns create view.
        /// </summary>
        public DirectoryObjectView CreateView
        {
            get { return createView; }
        }

        /// <summary>
        /// Returns modify view.
        /// </summary>
        public DirectoryObjectView ModifyView
        {
            get { return modifyView; }
        }

        /// <summary>
        /// Returns rename view.
        /// </summary>
        public DirectoryObjectView RenameView
        {
            get { return renameView; }
        }

        #endregion //Properties

        #region Methods
        /// <summary>
        /// Applies read-only mode for this instance and all its components.
        /// </summary>
        public void MakeReadOnly()
        {
            // The views are frozen in place rather than copied, so anyone else holding these view
            // instances sees them become read-only too.
            detailsView.MakeReadOnly();
            createView.MakeReadOnly();
            modifyView.MakeReadOnly();
            renameView.MakeReadOnly();
        }

        #endregion //Methods
    }
}
