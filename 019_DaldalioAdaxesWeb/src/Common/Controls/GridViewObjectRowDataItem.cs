/*
 * Abstract row item that adds the icon, name and parent display name shown for an object row.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	public abstract class GridViewObjectRowDataItem : GridViewRowDataItem
	{
		protected GridViewObjectRowDataItem()
		{
		}

		public abstract string Icon
		{
			get;
		}

		public abstract string Name
		{
			get;
		}

		public abstract string ParentDisplayName
		{
			get;
		}
	}
}
