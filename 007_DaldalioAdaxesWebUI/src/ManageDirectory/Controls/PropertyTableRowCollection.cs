using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// The rows of type <typeparamref name="T"/> of a properties table: adding or removing an item
	/// adds or removes its row, so the table shows the items in collection order.
	/// </summary>
	public class PropertyTableRowCollection<T> : IEnumerable<T> where T : TableRow
	{
		private readonly Table table;

		public PropertyTableRowCollection(Table table)
		{
			if (table == null)
				throw new ArgumentNullException("table");
			this.table = table;
		}

		public int Count
		{
			get
			{
				int count = 0;
				foreach (TableRow row in table.Rows)
					if (row is T)
						count++;
				return count;
			}
		}

		public void Add(T item)
		{
			table.Rows.Add(item);
		}

		public void Remove(T item)
		{
			table.Rows.Remove(item);
		}

		public void Clear()
		{
			foreach (T item in new List<T>(this))
				table.Rows.Remove(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (TableRow row in table.Rows)
			{
				T item = row as T;
				if (item != null)
					yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
