/*
 * A column name plus sort direction that round-trips through a "column:number" string. ToString
 * writes the direction as its integer value. Parse splits at the last colon, so column names that
 * contain colons survive. Equality compares the column name ordinally and the direction by value.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	[Serializable]
	public sealed class GridSortOptions
	{
		private const char separator = ':';

		private string columnName;
		private SortDirection direction;

		public GridSortOptions(string columnName, SortDirection direction)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

			this.columnName = columnName;
			this.direction = direction;
		}

		public override string ToString()
		{
			// For ("name", SortDirection.Descending) this gives "name:1"; Ascending gives
			// "name:0".
			return columnName + separator.ToString(CultureInfo.InvariantCulture) + ((int)direction).ToString(CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof(GridSortOptions)) return false;
			return Equals((GridSortOptions)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((columnName != null ? columnName.GetHashCode() : 0) * 397) ^ direction.GetHashCode();
			}
		}

		public string ColumnName
		{
			get { return columnName; }
		}

		public SortDirection Direction
		{
			get { return direction; }
		}

		public bool Equals(GridSortOptions obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return Equals(obj.columnName, columnName) && Equals(obj.direction, direction);
		}

		public static GridSortOptions Parse(string str)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

			// find last separator
			int separatorPos = str.LastIndexOf(separator);
			if (separatorPos < 0)
			{
				throw new FormatException(Strings.InvalidStringFormat);
			}
			if (separatorPos == str.Length - 1)
			{
				// separator is last symbol in string
				throw new FormatException(Strings.InvalidStringFormat);
			}

			// read column name
			string columnName = str.Substring(0, separatorPos);

			// read sort direction
			string directionStr = str.Substring(separatorPos + 1);
			// Non-numeric text throws a FormatException; any integer is cast without checking that
			// it is a defined SortDirection.
			var direction = (SortDirection)int.Parse(directionStr, CultureInfo.InvariantCulture);
			// An empty column name, as in ":0", is rejected by the constructor's check.
			return new GridSortOptions(columnName, direction);
		}
	}
}
