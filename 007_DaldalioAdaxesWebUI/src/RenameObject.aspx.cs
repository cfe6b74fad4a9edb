using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// The page showing a control to rename an object.
	/// </summary>
	public class RenameObject : DirectoryObjectControlPage
	{
		/// <summary>
		/// The page presenter.
		/// </summary>
		private RenameObjectPagePresenter presenter;

		/// <summary>
		/// Navigation panel.
		/// </summary>
		protected BrowseDirectoryNavigationPanel NavPanel;

		/// <summary>
		/// Container of the rename control.
		/// </summary>
		protected Panel ObjectRenameControlContainer;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenameObject"/> class.
		/// </summary>
		public RenameObject()
		{
			// The presenter is created in the constructor, so Presenter is never null for the
			// whole life of the page.
			presenter = new RenameObjectPagePresenter(this);
		}

		/// <summary>
		/// <see cref="Common.Pages.PageBase.BuildRequiredCssFilesCollection"/>
		/// </summary>
		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if ( files == null )
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("ManageDirectoryPages.css");
		}

		/// <summary/>
		protected override void SetMainControl(System.Web.UI.Control objectControl)
		{
			if ( objectControl == null )
			{
				throw new ArgumentNullException("objectControl");
			}

			// Cleared first so that repeated calls leave exactly one rename control in the
			// container, not a stack of them.
			ObjectRenameControlContainer.Controls.Clear();
			ObjectRenameControlContainer.Controls.Add(objectControl);
		}

		/// <summary>
		/// <see cref="Common.Pages.PageBase.IsPageComponentEnabled"/>
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			get
			{
				// The page is available unless the "rename" operation is disabled in the web
				// interface configuration.
				return !ConfigurationHelper.IsOperationDisabled("rename", WebInterfaceSection.ReadOnlyInstance);
			}
		}

		/// <summary>
		/// Gets the <see cref="RenameObjectPagePresenter"/> instance.
		/// </summary>
		protected RenameObjectPagePresenter Presenter
		{
			get
			{
				return presenter;
			}
		}

		/// <summary>
		/// Gets master page object.
		/// </summary>
		public new Skeleton Master
		{
			get
			{
				// The cast throws InvalidCastException if the page is given a master page that is
				// not a Skeleton.
				return (Skeleton) base.Master;
			}
		}
	}
}
