/*
 * Base data for home-page items: a required title, an optional tooltip and an optional navigation
 * URL, with value equality over those three fields. It also defines a named group that holds a
 * mutable list of such items.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	public abstract class HomePageDataItem
	{
		#region Fields

		private string title;

		private string toolTip;

		private string navigationUrl;
		#endregion

		#region Ctors

		protected HomePageDataItem(string title)
		{
			// The title must be non-empty both here and in the setter, because GetHashCode calls
			// title.GetHashCode with no null check.
			ExceptionHelper.ThrowIfNullOrEmpty(title, "title");

			this.title = title;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Any HomePageDataItem subclass can compare equal at this level; subclasses add their
			// own type check.
			HomePageDataItem other = obj as HomePageDataItem;
			if (other == null)
			{
				return false;
			}

			return Equals(other.title, title)
					&& Equals(other.toolTip, toolTip)
					&& Equals(other.navigationUrl, navigationUrl);
		}

		public override int GetHashCode()
		{
			// Fields are combined by multiplying by 397 and XORing; a null tooltip or URL adds 0.
			int result = title.GetHashCode();
			result = (result * 397) ^ (toolTip != null ? toolTip.GetHashCode() : 0);
			result = (result * 397) ^ (navigationUrl != null ? navigationUrl.GetHashCode() : 0);
			return result;
		}
		#endregion

		#region Public properties

		public string Title
		{
			get { return title; }
			set
			{
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

				title = value;
			}
		}

		public string ToolTip
		{
			get { return toolTip; }
			set { toolTip = value; }
		}

		public string NavigationUrl
		{
			get { return navigationUrl; }
			set { navigationUrl = value; }
		}
		#endregion
	}

	public sealed class HomePageDataItemGroup
	{
		#region Fields

		private string title;

		/// <summary>
		/// Items exposes the live list, so callers add and remove items directly; Title may be
		/// null.
		/// </summary>
		private List<HomePageDataItem> items;
		#endregion

		#region Ctors

		public HomePageDataItemGroup(string title)
		{
			this.title = title;
			this.items = new List<HomePageDataItem>();
		}
		#endregion

		#region Public properties

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public IList<HomePageDataItem> Items
		{
			get { return items; }
		}
		#endregion
	}
}
