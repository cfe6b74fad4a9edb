/*
 * Grouping settings for a list view: a required column and an optional mode. Equality ignores case
 * on both. The hash uses the mode only when it is non-empty, so a null mode and an empty mode hash
 * alike, and that stays consistent with Equals.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp
{
	public sealed class ListViewGroupParamsDto
	{
		private readonly string column;
		private readonly string mode;

		public ListViewGroupParamsDto(string column, string mode)
		{
			// An empty or null column is refused, which keeps GetHashCode from hashing null.
			ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));

			this.column = column;
			this.mode = mode;
		}

		public string Column
		{
			get { return this.column; }
		}

		public string Mode
		{
			get { return this.mode; }
		}

		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}
			if(ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as ListViewGroupParamsDto;
			if(other == null)
			{
				return false;
			}

			// For example, ("Name", "Alpha") equals ("NAME", "alpha").
			return StringComparer.OrdinalIgnoreCase.Equals(this.column, other.column) &&
			       StringComparer.OrdinalIgnoreCase.Equals(this.mode, other.mode);
		}

		public override int GetHashCode()
		{
			int hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(this.column);
			if(!String.IsNullOrEmpty(this.mode))
			{
				// Hashing the mode only when it is present keeps a mode-less instance's hash equal
				// to its column hash.
				hashCode = (hashCode * 307) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.mode);
			}

			return hashCode;
		}
	}
}
