/*
 * Describes one group that a column value falls into, made of a display name, a sort weight and an
 * optional value hash. Ordering compares weight first, then the name ignoring case, then the hash,
 * with a null hash before any number. Equals and the operators reuse that ordering, so groups are
 * equal only when all three parts match. GetHashCode mixes the same three parts, hashing the name
 * case-insensitively, so equal groups hash alike.
 */
#region using directives

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Utils;

#endregion


namespace Daldalio.Adaxes.Utils.ColumnValues
{
	/// <summary>
	/// Represents column values grouping settings.
	/// </summary>
	public readonly struct ColumnValueGroup : IComparable<ColumnValueGroup>
	{
		public const int DefaultWeight = 0;

		private readonly string displayName;

		private readonly int weight;

		/// <summary>
		/// Unique value hash.
		/// </summary>
		private readonly int? valueHash;

		public ColumnValueGroup(string displayName)
			: this(displayName, DefaultWeight)
		{
		}

		public ColumnValueGroup(string displayName, int weight)
			: this(displayName, weight, null)
		{
		}

		public ColumnValueGroup(string displayName, int weight, int? valueHash)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));

			this.displayName = displayName;
			this.weight = weight;
			this.valueHash = valueHash;
		}

		#region IComparable<ColumnValueGroup> Members

		/// <summary>
		/// Weight outranks the name: weight 0 "Sales" sorts before weight 1 "Admins". "ADMINS" and
		/// "admins" with equal weight and hash compare as 0.
		/// </summary>
		public int CompareTo(ColumnValueGroup other)
		{
			int comparisonResult = this.weight.CompareTo(other.weight);
			if (comparisonResult != 0)
			{
				return comparisonResult;
			}

			comparisonResult = StringComparer.OrdinalIgnoreCase.Compare(displayName, other.displayName);
			if (comparisonResult != 0)
			{
				return comparisonResult;
			}

			return Comparer<int?>.Default.Compare(valueHash, other.valueHash);
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// The exact type check rejects boxed values of any other type, including other
			// structs.
			if (obj.GetType() != typeof(ColumnValueGroup))
			{
				return false;
			}

			return CompareTo((ColumnValueGroup) obj) == 0;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((StringComparer.OrdinalIgnoreCase.GetHashCode(displayName) * 397) ^ weight) * 397 ^
				       valueHash.GetHashCode();
			}
		}

		public override string ToString()
		{
			return displayName;
		}

		public static bool operator ==(ColumnValueGroup left, ColumnValueGroup right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ColumnValueGroup left, ColumnValueGroup right)
		{
			return !left.Equals(right);
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public int Weight
		{
			get
			{
				return weight;
			}
		}

		public int? ValueHash
		{
			get
			{
				return valueHash;
			}
		}
	}
}
