/*
 * Adds a lazily created presenter to directory object headers. The presenter shares the header's
 * property-loading and load cycle. Subclasses supply the presenter and the name text, and the
 * explicit interface members expose Name and TargetObjectInfo.
 */
using System;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public abstract class DirectoryObjectHeader<T> : DirectoryObjectHeaderBase, IDirectoryObjectHeader
						where T : IDirectoryObjectHeader
    {
		string IDirectoryObjectHeader.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		BoundDirectoryObjectInfo IDirectoryObjectHeader.TargetObjectInfo
		{
			get { return TargetObjectInfo; }
		}

        /// <summary>
        /// The base adds the properties for the action links first, then the presenter adds its own
        /// into the same unique collection.
        /// </summary>
        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }
            base.AddPropertiesToLoad(propertiesToLoad);
            Presenter.AddPropertiesToLoad(propertiesToLoad);
        }

        protected abstract string Name { get; set; }

		protected DirectoryObjectHeader()
		{
		}

        /// <summary>
        /// The presenter is created once per control instance, on first access, through the
        /// subclass's CreatePresenter.
        /// </summary>
        protected DirectoryObjectHeaderPresenter<T> Presenter
        {
            get
            {
                if (presenter == null)
                {
                    presenter = CreatePresenter();
                }
                return presenter;
            }
        }

        /// <summary>
        /// The base load runs before the presenter loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Presenter.Load();
        }

        protected abstract DirectoryObjectHeaderPresenter<T> CreatePresenter();

        private DirectoryObjectHeaderPresenter<T> presenter;
    }
}
