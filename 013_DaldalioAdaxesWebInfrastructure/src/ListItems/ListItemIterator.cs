/*
 * Adapts an interop list-item iterator to the web iterator interface, forwarding paging and reset
 * calls directly.
 */
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
	public class ListItemIterator : BaseAdsiAdapter<IAdmListItemIterator>, IListItemIterator
	{
		public ListItemIterator(IAdmListItemIterator adaptee, AdsiAdapterContext context)
			: base(adaptee, context)
		{ }

		/// <summary>
		/// Exceptions from the wrapped iterator propagate unchanged.
		/// </summary>
		public int[] GetNextIDs(int pageSizeArg)
		{
			return Adaptee.GetNextIDs(pageSizeArg);
		}

		public void Reset()
		{
			Adaptee.Reset();
		}
	}
}
