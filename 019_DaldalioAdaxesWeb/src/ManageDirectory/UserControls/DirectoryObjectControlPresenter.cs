using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Specifies interaction with the underlying user control.
	/// </summary>
	public abstract class DirectoryObjectControlPresenter : AuthenticatedUserPresenter<IDirectoryObjectControl>
	{
		/// <summary>Initializes a new instance of the <see cref="DirectoryObjectControlPresenter"/> class.</summary>
		/// <param name="view">Associated user control.</param>
		protected DirectoryObjectControlPresenter(IDirectoryObjectControl view)
			: base(view)
		{
			// The load handler is attached in the constructor, so LoadView runs on every page
			// load, including postbacks.
			View.Load += View_Load;
		}

		/// <summary>
		/// Assists in building a collection of names of properties
		/// that must be fetched from the target directory object.
		/// </summary>
		/// <param name="requiredProperties">A collection of names of properties
		/// to which required property names should be added.</param>
		/// <remarks>Should be called for all controls added to the current page
		/// before the page requires the target object info.</remarks>
		public virtual void AddRequiredProperties(HashSet<string> requiredProperties)
		{
		}

		/// <summary>
		/// Performs the operations required to set the view up.
		/// </summary>
		/// <remarks>This method is called after all controls added to the
		/// current page are initialized and before the page associated
		/// with the control is fully loaded.</remarks>
		protected virtual void LoadView()
		{
		}

		/// <summary>
		/// This only forwards to the virtual LoadView, so subclasses override LoadView and never
		/// handle the event themselves.
		/// </summary>
		private void View_Load(object sender, EventArgs e)
		{
			this.LoadView();
		}
	}
}
