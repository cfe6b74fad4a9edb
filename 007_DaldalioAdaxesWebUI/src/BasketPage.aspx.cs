using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI
{
	public class BasketPage : PageBase
	{
		protected SimpleNavigationPanel NavPanel;
		protected Basket.UserControls.BasketControl BCtrl;

		/// <summary>
		/// Gets a value indicating whether page component is enabled.
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			get
			{
                WebInterfaceSection config = WebInterfaceSection.ReadOnlyInstance;
				// The page is available only while the basket component is enabled in the web
				// interface configuration.
				return (config.BasketComponent.Enabled);
			}
		}

		/// <summary>
		/// <para>When overridden in a derived class, builds a collection of CSS file names
		/// (without path, case sensitive) associated with the current class and
		/// its base classes.</para>
		/// <para>This method does nothing in this (PageBase) class. The overriden
		/// methods in derived classes should add file names to the collection.</para>
		/// </summary>
		/// <param name="files">The collection of file names to add to.</param>
		protected override void BuildRequiredCssFilesCollection(
			ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);
			// Base files are added first, so BasketPage.css follows them in the collection.
			files.Add("BasketPage.css");
		}


		/// <summary>
		/// Called after page resources have been initialized with the current culture.
		/// Overriden in derived classes.
		/// </summary>
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			// The basket name is inserted into the shared title template, as the other pages do
			// with their own names.
			Title = string.Format(CultureInfo.CurrentCulture,
				global::Resources.Strings.TitleTemplate,
				global::Resources.Strings.Basket
			);

			NavPanel.Name = global::Resources.Strings.Basket;
		}

		/// <summary>
		/// Selects the basket item in the main menu.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Runs after base.OnLoad and goes through the Skeleton-typed Master, so it needs the
			// page's master to be a Skeleton.
			Master.SelectedMainMenuItem = MainMenuItemType.Basket;
		}


		/// <summary>
		/// Gets the master page with control buttons and tabs.
		/// </summary>
		public new Skeleton Master
		{
			get
			{
				// Direct cast: throws InvalidCastException if the page is given a master page that
				// is not a Skeleton.
				return (Skeleton)base.Master;
			}
		}
	}
}
