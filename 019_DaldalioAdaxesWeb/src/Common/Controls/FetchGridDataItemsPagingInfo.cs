/*
 * Describes the range of rows a grid fetch needs: first index, row count and highest required
 * index, all fixed at construction. It also carries a settable total row count. Equality and
 * hashing compare all four values.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	public sealed class FetchGridDataItemsPagingInfo
	{
		public FetchGridDataItemsPagingInfo(int firstRowIndex, int rowCount, int maxRequiredRowIndex)
		{
			this.firstRowIndex = firstRowIndex;
			this.rowCount = rowCount;
			this.maxRequiredRowIndex = maxRequiredRowIndex;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as FetchGridDataItemsPagingInfo;
			if (other == null)
			{
				return false;
			}

			return FirstRowIndex == other.FirstRowIndex
				&& RowCount == other.RowCount
				&& MaxRequiredRowIndex == other.MaxRequiredRowIndex
				&& TotalRowCount == other.TotalRowCount;
		}

		public override int GetHashCode()
		{
			// XOR of the four values; equal instances always hash alike, and differing ones that
			// collide are told apart by Equals.
			return FirstRowIndex ^ RowCount ^ MaxRequiredRowIndex ^ TotalRowCount;
		}

		public int FirstRowIndex
		{
			get { return firstRowIndex; }
		}

		public int RowCount
		{
			get { return rowCount; }
		}

		public int MaxRequiredRowIndex
		{
			get { return maxRequiredRowIndex; }
		}

		public int TotalRowCount
		{
			get { return totalRowCount; }
			set { totalRowCount = value; }
		}

		private readonly int firstRowIndex;
		private readonly int rowCount;
		private readonly int maxRequiredRowIndex;
		/// <summary>
		/// Unlike the other three fields, this one can change after construction; it still takes
		/// part in Equals and GetHashCode.
		/// </summary>
		private int totalRowCount;
	}
}
