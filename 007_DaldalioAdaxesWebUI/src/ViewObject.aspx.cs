using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;

namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// Represents ASP.NET web page that shows a directory object control
	/// and uses <see cref="ViewObjectPagePresenter"/> as a presenter.
	/// </summary>
	public class ViewObject : DirectoryObjectControlPage
	{
		private ViewObjectPagePresenter presenter;
		protected BrowseDirectoryNavigationPanel browseNavigationPanel;
		protected Panel ControlPanel;

		/// <summary>
		/// Creates presenter for the page.
		/// </summary>
		public ViewObject()
		{
			// The presenter is bound to this page at construction, so it exists before any page
			// lifecycle event runs.
			presenter = new ViewObjectPagePresenter(this);
		}

		/// <summary>
		/// Specifies the list of required CSS files for the page and its controls.
		/// </summary>
		/// <param name="files"></param>
		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (null == files)
			{
				throw new ArgumentNullException("files");
			}
			// Base files are added first, so page-specific styles come after the shared ones in
			// the collection.
			base.BuildRequiredCssFilesCollection(files);
			files.Add(Utils.CssFileNames.ManageDirectoryPages);
		}


		/// <summary>
		/// Puts <paramref name="objectControl"/> on the <see cref="ControlPanel"/>.
		/// </summary>
		protected override void SetMainControl(System.Web.UI.Control objectControl)
		{
			if (null == objectControl)
			{
				throw new ArgumentNullException("objectControl");
			}
			// Clearing first keeps exactly one object control on the panel, even if this method is
			// called more than once.
			this.ControlPanel.Controls.Clear();
			this.ControlPanel.Controls.Add(objectControl);
		}

		/// <summary>
		/// Gets strongly-typed presenter for view object page.
		/// </summary>
		protected ViewObjectPagePresenter Presenter
		{
			get
			{
				return this.presenter;
			}
		}

		/// <summary>
		/// Gets strongly-typed master page.
		/// </summary>
		public new Web.UI.Common.MasterPages.Skeleton Master
		{
			get
			{
				// This cast throws if the page is ever given a master page other than Skeleton.
				return (Web.UI.Common.MasterPages.Skeleton)base.Master;
			}
		}
	}
}
