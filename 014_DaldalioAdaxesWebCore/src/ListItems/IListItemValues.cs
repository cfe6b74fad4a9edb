/*
 * Column store for one item: reads a single value or an array of values by column name, and writes
 * a single value.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItemValues
	{
		object GetColumnValue(string columnName);
		void SetColumnValue(string columnName, object value);
		object[] GetColumnValues (string columnName);
	}
}
