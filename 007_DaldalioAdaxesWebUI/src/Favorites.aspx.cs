/*
 * Serves the favorites page by building a breadcrumb trail and binding it to the repeater. The
 * trail starts at the root favorites entry and follows the containers named in the favorites
 * control's current path. The walk goes through the current user's favorite containers name by
 * name and stops at the first name it cannot find, so only the valid leading part of the path is
 * shown. Each crumb's URL is built from the names accepted so far. The item-bound handler renders
 * the last crumb bold and without a trailing separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Controls;

namespace Daldalio.Adaxes.Web.UI
{
	public partial class Favorites : Core.SkeletonPage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Favorites"/> class.
		/// </summary>
		public Favorites()
		{
		}

		/// <summary>
		/// Gets the skeleton master page.
		/// </summary>
		/// <value>The skeleton master page.</value>
		public new Skeleton Master
		{
			get { return (Skeleton)base.Master; }
		}

		private SkeletonPresenter<ISkeletonView> presenter = null;
		/// <summary>
		/// Creates the presenter on first access and reuses it for the rest of the request.
		/// </summary>
		private SkeletonPresenter<ISkeletonView> Presenter
		{
			get
			{
				if (presenter == null)
					presenter = new SkeletonPresenter<ISkeletonView>(this);

				return presenter;
			}
		}

		#region Secondary path

		private class SubMenuPathItem
		{
			private string name;
			public string Name
			{
				get { return name; }
			}

			private string url;
			public string Url
			{
				get { return url; }
			}

			public SubMenuPathItem(string name, string url)
			{
				this.name = name;
				this.url = url;
			}
		}

		#endregion

		#region Overrides

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
				throw new ArgumentNullException("files");

			base.BuildRequiredCssFilesCollection(files);
			files.Add("FavoritesPage.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			this.Title = String.Format(
				CultureInfo.CurrentCulture,
				Resources.Strings.TitleTemplate,
				Resources.Strings.MyFavorites);
		}


		#endregion

		#region Event handlers

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.SubMenuPathRepeater.ItemDataBound +=
				new RepeaterItemEventHandler(this.SubMenuPathRepeater_ItemDataBound);
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.Presenter.Load();

			this.Master.SelectedMainMenuItem = MainMenuItemType.MyFavorites;

			UserControls.Profile.FavoritesControl userFavorites =
				this.Ctrl;

			List<string> containerNames = new List<string>();
			List<SubMenuPathItem> subMenuPathItems = new List<SubMenuPathItem>();
			// The root crumb links to the empty container path, so it appears even when no user
			// object is available.
			subMenuPathItems.Add(
				new SubMenuPathItem(
					Resources.Strings.MyFavorites,
					UserControls.Profile.FavoritesControl.CreateUrlForContainerPath(containerNames)));
			// If the current user has no user object, only the root crumb is bound.
			IAdmUser user = (IAdmUser)this.ExecutionContext.CurrentUser.AdmObject;
			if (user != null)
			{
				IAdmFavoriteObjectContainer container = user.Favorites.RootContainer;
				// Example: a path of "A", "B" where "B" is not a child of "A" yields crumbs for
				// the root and "A" only.
				for (int i = 0; i < userFavorites.CurrentContainerPath.Count; i++)
				{
					string containerName = userFavorites.CurrentContainerPath[i];
					try
					{
						container = container.ChildContainers.GetItem(containerName);
					}
					catch (KeyNotFoundException)
					{
						// An unknown name ends the walk, and names after it are ignored even if
						// they would resolve.
						break;
					}
					// The name is added before the URL is built, so each crumb's URL covers the
					// path up to and including its own container.
					containerNames.Add(containerName);
					subMenuPathItems.Add(
						new SubMenuPathItem(
							container.Name,
							UserControls.Profile.FavoritesControl.CreateUrlForContainerPath(containerNames)));
				}
			}

			this.SubMenuPathRepeater.DataSource = subMenuPathItems;
			this.SubMenuPathRepeater.DataBind();
		}


		private void SubMenuPathRepeater_ItemDataBound(Object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator templates carry no data item, so they are skipped.
			if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
				return;

			SubMenuPathItem item = (SubMenuPathItem)e.Item.DataItem;
			HyperLink itemControl = (HyperLink)e.Item.FindControl("Link");
			itemControl.NavigateUrl = item.Url;
			itemControl.Text = System.Web.HttpUtility.HtmlEncode(item.Name);
			// Relies on DataSource still being the list assigned in OnLoad; the final crumb is the
			// current location.
			if (e.Item.ItemIndex == ((List<SubMenuPathItem>)this.SubMenuPathRepeater.DataSource).Count - 1)
			{
				e.Item.FindControl("Separator").Visible = false;
				itemControl.CssClass = "bold";
			}
		}

		#endregion
	}
}
