using System;

using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Base class for all directory object header user controls that operate with a presenter.
	/// </summary>
	/// <typeparam name="T">Type view interface for <see cref="Presenter"/>.</typeparam>
	public abstract class DirectoryObjectHeader<T> : DirectoryObjectHeaderBase, IDirectoryObjectHeader
		where T : IDirectoryObjectHeader
	{
		private DirectoryObjectHeaderPresenter<T> presenter;

		#region IDirectoryObjectHeader Properties

		string IDirectoryObjectHeader.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		DirectoryObjectContext IDirectoryObjectHeader.TargetObjectContext
		{
			get { return TargetObjectContext; }
		}

		#endregion

		#region Properties to Implement

		/// <summary>
		/// To be implemented in derived classes to set and return the name of this object.
		/// </summary>
		protected abstract string Name { get; set; }

		#endregion

		#region IDirectoryObjectHeader Methods

		void IDirectoryObjectHeader.DisplayObject(string objectPath)
		{
			DisplayObject(objectPath);
		}

		#endregion

		#region Non-Public Properties

		/// <summary>
		/// Gets the current presenter instance. If it doesn't already exist, it is created.
		/// </summary>
		protected DirectoryObjectHeaderPresenter<T> Presenter
		{
			// Created lazily on first use, so CreatePresenter in a derived class may run during
			// AddPropertiesToLoad, before OnLoad.
			get
			{
				if (presenter == null)
				{
					presenter = CreatePresenter();
				}
				return presenter;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds any additional properties needed by this type.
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

		#endregion

		#region Non-Public Methods

		/// <summary>
		/// To be implemented in derived classes to create a presenter of the appropriate type.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected abstract DirectoryObjectHeaderPresenter<T> CreatePresenter();

		/// <summary>
		/// Redirects to the current page with the specified path.
		/// </summary>
		/// <param name="objectPath">The path.</param>
		protected void DisplayObject(string objectPath)
		{
			// The second argument ends the response, so no code after a DisplayObject call runs.
			Response.Redirect(UrlBuilder.BuildUrl(Request.Path, "path", objectPath), true);
		}

		/// <summary>
		/// Raises the <see cref="System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">E.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The presenter loads after the base Load, so the target context must already be set
			// by then.
			Presenter.Load();
		}

		#endregion
	}
}
