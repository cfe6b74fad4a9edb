/*
 * Holds a column name and filter value pair whose equality and hash ignore case. A column adapter
 * can be attached after construction, and it is left out of both JSON and equality.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public sealed class ListViewColumnFilter
	{
		private readonly string column;
		private IListViewColumnAdapter columnAdapter;
		private readonly string value;

		public ListViewColumnFilter(string column, string value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(column, "column");
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

			this.column = column;
			this.value = value;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			var other = obj as ListViewColumnFilter;
			if (other == null)
			{
				return false;
			}
			return this.Equals(other);
		}

		public override int GetHashCode()
		{
			// Both parts are hashed with the same case-insensitive comparer that Equals uses, so
			// Name/abc and NAME/ABC hash alike. Multiplying by 397 stops a swapped column and
			// value from always hashing alike, as a plain XOR would.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(this.column) * 397
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.value);
		}


		public string Column => this.column;

		public string Value => this.value;

		[JsonIgnore]
		public IListViewColumnAdapter ColumnAdapter
		{
			get => this.columnAdapter;
			set => this.columnAdapter = value;
		}

		private bool Equals(ListViewColumnFilter other)
		{
			return String.Equals(this.column, other.column, StringComparison.OrdinalIgnoreCase)
				&& String.Equals(this.value, other.value, StringComparison.OrdinalIgnoreCase);
		}
	}
}
