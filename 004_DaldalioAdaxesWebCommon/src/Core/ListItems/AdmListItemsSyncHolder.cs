/*
 * Pairs a non-null list-items object with a lock object created per holder, so code that shares
 * the items can synchronize column-value access on ColumnValuesSyncRoot.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
	public class AdmListItemsSyncHolder
	{
		private readonly IAdmListItems items;
		private readonly object columnValuesSyncRoot = new object();

		public AdmListItemsSyncHolder(IAdmListItems items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			this.items = items;
		}

		public IAdmListItems Items
		{
			get
			{
				return items;
			}
		}

		public object ColumnValuesSyncRoot
		{
			get
			{
				return columnValuesSyncRoot;
			}
		}
	}
}
