/*
 * Tracks which positions of a pipelined search result are hidden, as a sorted list of indexes
 * counted from FirstElementIndex, and converts between positions counted with and without those
 * hidden items. AddInvisibleElements replaces the hidden set over a range, while the count methods
 * and the two index converters read it. Each public method locks the instance so that concurrent
 * callers see a consistent list. FindFloorOf is the shared lookup behind them all.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Utils;

internal class PipelinedSearchInfo
{
	public const int FirstElementIndex = 1;
	protected const int UnknownIndex = -1; 
	/// <summary>
	/// Kept sorted ascending, which BinarySearch and FindFloorOf rely on.
	/// </summary>
	private readonly List<int> invisibleItems;

	public PipelinedSearchInfo()
	{
		this.invisibleItems = new List<int>();
	}

	protected List<int> InvisibleItems => this.invisibleItems;

	/// <summary>
	/// Clears the old hidden indexes in [startIndex, endIndex), then adds the new ones; for
	/// example, [2,5,9] with start 4, end 9 and indexes {6} becomes [2,6,9].
	/// </summary>
	public void AddInvisibleElements(ICollection<int> indexes, int startIndex, int endIndex)
	{
		if (indexes == null)
		{
			throw new ArgumentNullException("indexes");
		}

		lock (this)
		{
			// remove all items that lay in the gap between start and end index
			var endFloor = FindFloorOf(endIndex);
			if (endFloor != -1)
			{
				int numToRemove = 0;

				for (int i = endFloor; i >= 0; i--)
				{
					if (invisibleItems[i] < startIndex)
						break;

					numToRemove++;
				}

				if (numToRemove > 0)
				{
					invisibleItems.RemoveRange(endFloor - numToRemove + 1, numToRemove);
				}
			}

			List<int> toAdd = new List<int>();
			foreach (var elementIndex in indexes)
			{
				if (this.invisibleItems.BinarySearch(elementIndex) < 0)
				{
					// element don't exist yet...
					toAdd.Add(elementIndex);
				}
			}

			if (toAdd.Count > 0)
			{
				this.invisibleItems.AddRange(toAdd);
				this.invisibleItems.Sort();
			}
		}
	}

	public int GetCountInvisibleElements()
	{
		lock (this)
		{
			return this.invisibleItems.Count;
		}
	}

	public int GetCountInvisibleElement(int start, int end)
	{
		lock (this)
		{
			var endFloor = FindFloorOf(end);
			if (endFloor == -1)
				return 0;

			var startFloor = FindFloorOf(start);
			// Counts hidden indexes in [start, end). When none lies below start, every one below
			// end counts; for [2,5,9], start 3 and end 10 give 2.
			if (startFloor == -1)
				return endFloor + 1;

			return endFloor - startFloor;
		}
	}

	/// <summary>
	/// Subtracts the number of hidden indexes below a raw position; for hidden [2,5], raw 7 becomes
	/// 5.
	/// </summary>
	public int UncorrectIndex(int index)
	{
		lock (this)
		{
			var floorIndex = FindFloorOf(index);
			// no invisible element lies below the index
			if (floorIndex == -1)
			{
				return index;
			}

			var start = index - floorIndex - 1;
			//uncorrent index can't be less that 1
			if (start < 1)
			{
				start = 1;
			}

			return start;
		}
	}

	/// <summary>
	/// Inverse of UncorrectIndex, finding the raw position of a visible one; for hidden [2,5],
	/// visible 4 becomes raw 6.
	/// </summary>
	public int CorrectIndex(int index)
	{
		lock (this)
		{
			var floorIndex = FindFloorOf(index);
			// no invisible element lies below the index
			if (floorIndex == -1)
			{
				return this.SkipInvisibleAt(index, 0);
			}

			var invisibleFloorElemNums = floorIndex + 1;
			var invisibleFloorElemIndex = floorIndex + 1;

			var newIndex = index;

			// Advances one step for each hidden index below the start, and steps over any further
			// hidden indexes met on the way without counting them.
			while (invisibleFloorElemNums > 0)
			{
				if (invisibleFloorElemIndex < this.InvisibleItems.Count && this.InvisibleItems[invisibleFloorElemIndex] == newIndex)
				{
					invisibleFloorElemIndex++;
				}
				else
				{
					invisibleFloorElemNums--;
				}

				newIndex++;
			}

			return this.SkipInvisibleAt(newIndex, invisibleFloorElemIndex);
		}
	}

	/// <summary>
	/// Moves a candidate past hidden indexes that sit exactly at it, starting at the given list position.
	/// </summary>
	private int SkipInvisibleAt(int candidate, int position)
	{
		while (position < this.invisibleItems.Count && this.invisibleItems[position] == candidate)
		{
			position++;
			candidate++;
		}

		return candidate;
	}

	/// <summary>
	/// Returns the list position of the largest hidden index strictly below value, or -1 when none
	/// lies below it.
	/// </summary>
	protected int FindFloorOf(int value)
	{
		if (this.invisibleItems.Count == 0)
			return -1;

		if (this.invisibleItems[0] >= value)
			return -1;

		var index = this.invisibleItems.Count - 1;
		var gapLowerBound = 0;

		//O(log2(n))
		while (true)
		{
			if (this.IsFloorOf(index, value))
				return index;

			int mid;

			if (index < gapLowerBound)
			{
				mid = index + (gapLowerBound - index) / 2;
			}
			else
			{
				mid = gapLowerBound + (index - gapLowerBound) / 2;
			}

			if (mid == index)
				return -1;

			if (this.invisibleItems[mid] >= value)
			{
				gapLowerBound = Math.Min(gapLowerBound, index);
			}
			else
			{
				gapLowerBound = Math.Max(gapLowerBound, index);
			}

				index = mid;
		}
	}

	protected bool IsFloorOf(int index, int value)
	{
		if (index < 0 || index >= this.invisibleItems.Count)
		{
			return false;
		}

		if (this.invisibleItems[index] >= value)
			return false;

		if (index == this.invisibleItems.Count - 1)
			return true;
			
		return this.invisibleItems[index + 1] >= value;
	}
}
