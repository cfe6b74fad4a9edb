using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a path submenu control for browse directory page.
	/// </summary>
	public class BrowseDirectorySubmenu : UserControlBase, IBrowseDirectorySubmenu
	{
		DirectoryObjectContext currentObjectContext;
		BrowseDirectorySubmenuPresenter presenter;
		DirectoryObjectInfo[] pathObjects;
		bool isHomePage;

		protected global::System.Web.UI.WebControls.Repeater PathRepeater;

		/// <see cref="IBrowseDirectorySubmenu.CurrentObjectContext"/>
		public DirectoryObjectContext CurrentObjectContext
		{
			get { return this.currentObjectContext; }
			set { this.currentObjectContext = value; }
		}

		/// <see cref="IBrowseDirectorySubmenu.BindObjectPathObjects"/>
		public void BindObjectPathObjects(DirectoryObjectInfo[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			this.pathObjects = value;
		}

		/// <see cref="IBrowseDirectorySubmenu.IsHomePage"/>
		public bool IsHomePage
		{
			get { return this.isHomePage; }
			set { this.isHomePage = value; }
		}

		BrowseDirectorySubmenuPresenter Presenter
		{
			get
			{
				if (this.presenter == null)
					this.presenter = new BrowseDirectorySubmenuPresenter(this);
				return this.presenter;
			}
		}

		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.Presenter.Load();
			IList<PathItem> items = this.BuildPathItems();
			this.DataBindPath(items);
		}

		/// <summary>
		/// Creates path items bases on directory object path.
		/// </summary>
		/// <returns>List of <see cref="PathItem"/>.</returns>
		IList<PathItem> BuildPathItems()
		{
			List<PathItem> items = new List<PathItem>();
			// An empty path means the object could not be resolved, so only Home is shown,
			// followed by an unlinked "unavailable" item unless this is the home page itself.
			if (this.pathObjects.Length == 0)
			{
				items.Add(new PathItem("~/Default.aspx", Strings.Home));
				if (!this.IsHomePage)
					items.Add(new PathItem(null, Strings.UnavailableObject));
				return items;
			}

			// Home always comes first, so the list never has fewer than one item and the last item
			// is always the current object.
			items.Add(new PathItem("~/Default.aspx", Strings.Home));
			for (int i = 0; i < this.pathObjects.Length; ++i)
			{
				// Each ancestor links to its own view page, with its path passed as the query
				// value.
				string objectPath = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", this.pathObjects[i].Path.ToString());
				items.Add(new PathItem(objectPath, this.pathObjects[i].Name));
			}
			return items;
		}

		/// <summary>
		/// Adds elements ti path repeater.
		/// </summary>
		/// <param name="items">Items to add.</param>
		void DataBindPath(ICollection<PathItem> items)
		{
			// The handler is attached on every load, just before binding, so it is in place for
			// this DataBind call.
			this.PathRepeater.ItemDataBound += this.PathRepeater_ItemDataBound;
			this.PathRepeater.DataSource = items;
			this.PathRepeater.DataBind();
		}

		/// <summary>
		/// Handles an event that occurs when an item is data-bound to a Repeater control.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">An RepeaterItemEventArgs that contains the event data.</param>
		void PathRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			PathItem data = e.Item.DataItem as PathItem;
			if (data == null)
				return;

			// The repeater item template must contain controls with the IDs "Link" and
			// "SeparatorLabel".
			HyperLink link = (HyperLink)e.Item.FindControl("Link");
			// The name is encoded first, and only then are whitespace-only names replaced, so the
			// substituted markup is not encoded again.
			link.Text = HttpUtility.HtmlEncode(data.Text);
			link.Text = HtmlUtils.EnsureStringIsNotOnlySpaces(link.Text);
			// The last crumb is the current object: it is shown in bold and has no trailing
			// separator.
			if (e.Item.ItemIndex == ((ICollection<PathItem>)PathRepeater.DataSource).Count - 1)
			{
				link.CssClass = "bold";
				e.Item.FindControl("SeparatorLabel").Visible = false;
			}
		}
	}
}
