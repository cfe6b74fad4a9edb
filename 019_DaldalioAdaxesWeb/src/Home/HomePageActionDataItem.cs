/*
 * Home-page item for an action link. It adds confirmation text, an icon and a link target to the
 * base title, tooltip and URL, and extends equality and hashing to cover those three fields.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Home
{
    public class HomePageActionDataItem : HomePageDataItem
	{
		#region Fields

		private string confirmation;

		private OperationIconInfo iconInfo;

		private string linkTarget;

		#endregion

		#region Ctors

		public HomePageActionDataItem(string title, OperationIconInfo iconInfo)
			: base (title)
		{
			this.iconInfo = iconInfo;
		}
		#endregion

		#region Public properties

		public string Confirmation
		{
			get { return confirmation; }
			set { confirmation = value; }
		}

		public OperationIconInfo IconInfo
		{
			get { return iconInfo; }
			set { iconInfo = value; }
		}

		public string LinkTarget
		{
			get { return linkTarget; }
			set { linkTarget = value; }
		}
		#endregion

		#region Base class overrides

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
			// The base check compares title, tooltip and URL, but it accepts any HomePageDataItem,
			// so the exact type is checked next.
			if (!base.Equals(obj))
			{
				return false;
			}

			HomePageActionDataItem other = obj as HomePageActionDataItem;
			if (other == null)
			{
				return false;
			}

			return Equals(other.confirmation, confirmation)
					&& other.iconInfo.Equals(iconInfo)
					&& Equals(other.linkTarget, linkTarget);
		}

		public override int GetHashCode()
		{
			// Each field is mixed in by multiplying by 397 and XORing, with overflow wrapping; a
			// null string adds 0.
			unchecked
			{
				int result = base.GetHashCode();
				result = (result * 397) ^ (confirmation != null ? confirmation.GetHashCode() : 0);
				result = (result * 397) ^ iconInfo.GetHashCode();
				result = (result * 397) ^ (linkTarget != null ? linkTarget.GetHashCode() : 0);
				return result;
			}
		}
		#endregion
	}
}
