/*
 * A sort setting for a list view: a required column and a direction. Two instances are equal when
 * the columns match ignoring case and the directions are the same. The hash mixes both parts in
 * the same way.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp
{
	[Serializable]
	public class ListViewSortParamsDto
	{
		private string column;
		private ListViewSortDirection direction;

		public ListViewSortParamsDto(string column, ListViewSortDirection direction)
		{
			// A null or empty column throws here, so Column is never null for Equals or
			// GetHashCode.
			ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));

			this.column = column;
			this.direction = direction;
		}

		public string Column
		{
			get { return this.column; }
		}

		public ListViewSortDirection Direction
		{
			get { return this.direction; }
		}

		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}
			if(ReferenceEquals(obj, this))
			{
				return true;
			}

			var other = obj as ListViewSortParamsDto;
			if(other == null)
			{
				return false;
			}

			// ("Name", Asc) equals ("NAME", Asc) but not ("Name", Desc).
			return StringComparer.OrdinalIgnoreCase.Equals(this.Column, other.Column) &&
			       this.Direction == other.Direction;
		}

		public override int GetHashCode()
		{
			// The column hash is multiplied by 397, and then Asc XORs in 0 while Desc XORs in 1.
			return (StringComparer.OrdinalIgnoreCase.GetHashCode(this.Column) * 397) ^ (int)this.Direction;
		}
	}
}
