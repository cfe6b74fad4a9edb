/*
 * Wraps a DirectoryGridView and fills in each row's look and content as the grid builds it. The
 * row handlers are wired in OnInit. A bound data row gets an alternating CSS class, an optional
 * pointer cursor, a tooltip built from the object's path, and then its type icon and name cell. A
 * pager row gets its page controls. The icon and link URL first go through the two events, so a
 * host page can supply its own values, and fall back to configured type icons or a ViewObject.aspx
 * link when no handler sets one.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class GridContainer : UserControlBase
	{
		/// <summary>
		/// Keys into the control's Events list; the custom add/remove accessors store handlers
		/// there instead of in delegate fields.
		/// </summary>
		private static readonly object resolveObjectTypeIconKey = new object();
		private static readonly object resolveObjectNameLinkUrlKey = new object();

		public event EventHandler<ResolveObjectTypeIconEventArgs> ResolveObjectTypeIcon
		{
			add { Events.AddHandler(resolveObjectTypeIconKey, value); }
			remove { Events.RemoveHandler(resolveObjectTypeIconKey, value); }
		}

		public event EventHandler<ResolveObjectNameLinkUrlEventArgs> ResolveObjectNameLinkUrl
		{
			add { Events.AddHandler(resolveObjectNameLinkUrlKey, value); }
			remove { Events.RemoveHandler(resolveObjectNameLinkUrlKey, value); }
		}

		protected DirectoryGridView Gr;

		/// <summary>
		/// Gets the underlying <see cref="DirectoryGridView"/> control.
		/// </summary>
		public DirectoryGridView GridView
		{
			get { return Gr; }
		}

		/// <summary>
		/// Gets or sets whether to show object name as a link in order to open object properties.
		/// </summary>
		public bool ShowObjectNameAsLink
		{
			get { return ViewStateAccessor.GetValue("ShowObjectNameAsLink", false); }
			set { ViewStateAccessor.SetValue("ShowObjectNameAsLink", value); }
		}

		/// <summary>
		/// Gets or sets whether mouse cursor must be shown as a pointer when hovering over a grid row.
		/// </summary>
		public bool ShowCursorAsPointer
		{
			get { return ViewStateAccessor.GetValue("ShowCursorAsPointer", false); }
			set { ViewStateAccessor.SetValue("ShowCursorAsPointer", value); }
		}

		/// <summary>
		/// Gets or sets whether object type icons must be shown.
		/// </summary>
		public bool ShowObjectTypeIcons
		{
			get { return ViewStateAccessor.GetValue("ShowObjectTypeIcons", false); }
			set { ViewStateAccessor.SetValue("ShowObjectTypeIcons", value); }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// The handlers are attached during init so they are in place before the grid creates
			// or binds any row.
			Gr.RowDataBound += Gr_RowDataBound;
			Gr.RowCreated += Gr_RowCreated;
		}

		protected virtual void OnResolveObjectTypeIcon(ResolveObjectTypeIconEventArgs args)
		{
			EventHandler<ResolveObjectTypeIconEventArgs> handler = Events[resolveObjectTypeIconKey] as EventHandler<ResolveObjectTypeIconEventArgs>;
			if (handler != null)
				handler(this, args);
		}

		protected virtual void OnResolveObjectNameLinkUrl(ResolveObjectNameLinkUrlEventArgs args)
		{
			EventHandler<ResolveObjectNameLinkUrlEventArgs> handler = Events[resolveObjectNameLinkUrlKey] as EventHandler<ResolveObjectNameLinkUrlEventArgs>;
			if (handler != null)
				handler(this, args);
		}

		private void InitRowObjectTypeIcon(DirectoryObjectInfo objectInfo, GridViewRow row)
		{
			// Rows whose template has no Icon control are left unchanged; a found control that is
			// not an Image makes this cast throw.
			var icon = (Image)row.FindControl("Icon");
			if (icon == null)
				return;

			if (ShowObjectTypeIcons == false)
			{
				icon.Visible = false;
				return;
			}

			var args = new ResolveObjectTypeIconEventArgs(objectInfo);
			OnResolveObjectTypeIcon(args);

			// When no handler sets an icon, the fallback order is the type's small disabled icon
			// for disabled objects, then its small icon, then unknown.small.png.
			string iconUrl = null;
			if (args.Icon == null)
			{
				var type = WebConfig.Current.GetObjectType(objectInfo.Type);
				if (type != null)
				{
					if (objectInfo.Disabled == true)
						iconUrl = type.GetIcon(DirectoryObjectIconType.SmallDisabled);
					if (iconUrl == null)
						iconUrl = type.GetIcon(DirectoryObjectIconType.Small);
				}
				if (iconUrl == null)
					iconUrl = "unknown.small.png";
			}
			else
			{
				iconUrl = args.Icon;
			}

			// The icon file name is resolved against the image's existing ImageUrl, so the
			// template sets the base folder; for example, ~/Images/x.png combined with
			// user.small.png gives ~/Images/user.small.png.
			icon.ImageUrl = VirtualPathUtility.Combine(icon.ImageUrl, iconUrl);
			// The tooltip and alt text default to the object's type name unless a handler supplies
			// alternate text.
			if (args.AlternateText == null)
				icon.ToolTip = icon.AlternateText = objectInfo.Type;
			else
				icon.ToolTip = icon.AlternateText = args.AlternateText;
		}

		private void InitRowObjectName(DirectoryObjectInfo objectInfo, GridViewRow row)
		{
			// linkUrl stays null when links are off or no URL is found, and then the plain label
			// is shown instead.
			string linkUrl = null;

			if (ShowObjectNameAsLink == true)
			{
				var args = new ResolveObjectNameLinkUrlEventArgs(objectInfo);
				OnResolveObjectNameLinkUrl(args);

				// Without a URL from a handler, the link points to ViewObject.aspx with the
				// object's path as the path query value; an object without a path gets no link.
				if (args.LinkUrl == null)
				{
					if (objectInfo.Path != null)
						linkUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectInfo.Path.ToString());
				}
				else
				{
					linkUrl = args.LinkUrl;
				}
			}

			if (linkUrl != null)
			{
				var nameLink = (HyperLink)row.FindControl("NameLink");
				if (nameLink == null)
					return;

				nameLink.Visible = true;
				// The name is HTML-encoded because HyperLink.Text is rendered as markup.
				nameLink.Text = HttpUtility.HtmlEncode(objectInfo.Name);
				nameLink.Text = HtmlUtils.EnsureStringIsNotOnlySpaces(nameLink.Text);
				nameLink.NavigateUrl = linkUrl;
			}
			else
			{
				var nameLabel = (Label)row.FindControl("NameLabel");
				if (nameLabel == null)
					return;

				nameLabel.Visible = true;
				nameLabel.Text = HttpUtility.HtmlEncode(objectInfo.Name);
			}
		}

		private void Gr_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				if (ShowCursorAsPointer)
				{
					e.Row.Style[HtmlTextWriterStyle.Cursor] = "pointer";
				}

				// The class alternates by DataItemIndex: index 0 gets tr1, index 1 gets tr2, and
				// index 2 gets tr1 again.
				e.Row.CssClass = e.Row.DataItemIndex % 2 == 0 ? "tr1" : "tr2";

				// The cast assumes every data item from the grid's source is a
				// DirectoryObjectInfo.
				var objectInfo = (DirectoryObjectInfo)e.Row.DataItem;

				if (objectInfo.Path != null)
				{
					// LDAP paths show a name built from the DN; other path types show the raw path
					// string.
					if (objectInfo.Path.PathType == Adsi.AdsPathType.LDAP)
						e.Row.ToolTip = CanonicalNameBuilder.BuildObjectName(objectInfo.Path.DN, false);
					else
						e.Row.ToolTip = objectInfo.Path.Path;
				}

				InitRowObjectTypeIcon(objectInfo, e.Row);
				InitRowObjectName(objectInfo, e.Row);
			}
		}

		private void Gr_RowCreated(object sender, GridViewRowEventArgs e)
		{
			// RowCreated also runs when rows are rebuilt on postback without data binding, so the
			// pager's page controls are set up each time.
			if (e.Row.RowType == DataControlRowType.Pager)
				PaginationUtils.InitPages(Gr, (Panel)e.Row.FindControl("ContainerPanel"));
		}
	}
}
