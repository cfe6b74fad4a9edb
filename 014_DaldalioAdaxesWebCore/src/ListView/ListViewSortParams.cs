using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView
{
	/// <summary>
	/// Holds parameters of column sorting in the list view.
	/// </summary>
	[Serializable]
	public class ListViewSortParams
	{
		private string column;
		private ListViewSortDirection direction;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewSortParams"/> class with the specified parameters.
		/// </summary>
		/// <param name="column">Column name by which to sort.</param>
		/// <param name="direction">Sorting direction.</param>
		public ListViewSortParams(string column, ListViewSortDirection direction)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));

			this.column = column;
			this.direction = direction;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns><see langword="true"/> if the specified object is equal to the current <see cref="ListViewSortParams"/>; otherwise, <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// Reference check; this class does not overload the == operator.
			if (this == obj)
			{
				return true;
			}

			if (!(obj is ListViewSortParams paramsObj))
			{
				return false;
			}
			
			// The column is compared ignoring case, and GetHashCode below hashes it
			// ignoring case as well.
			return System.StringComparer.OrdinalIgnoreCase.Equals(this.column, paramsObj.column) 
				&& this.direction == paramsObj.direction;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="ListViewSortParams"/>.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Column is never null because the constructor rejects null and empty values.
				return (System.StringComparer.OrdinalIgnoreCase.GetHashCode(this.column) * 397) ^ (int) this.direction;
			}
		}

		/// <summary>
		/// Gets column name by which to sort.
		/// </summary>
		public string Column
		{
			get { return this.column; }
		}

		/// <summary>
		/// Gets sorting direction.
		/// </summary>
		public ListViewSortDirection Direction
		{
			get { return this.direction; }
		}
	}
}
