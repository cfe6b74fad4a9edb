using System;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Specifies properties for sorting.
	/// </summary>
	[Serializable]
	public class AdmSortOption
	{
		private string propertyName;
		private AdmSortDirection direction;

		private const char separator = ',';

		/// <summary>
		/// Initializes a new instance of <see cref="AdmSortOption"/>
		/// </summary>
		public AdmSortOption()
		{ }

		/// <summary>
		/// Initializes a new instance of <see cref="AdmSortOption"/>
		/// </summary>
		/// <param name="propertyName">The property name</param>
		/// <param name="sortDirection">The sort direction</param>
		public AdmSortOption(string propertyName, AdmSortDirection sortDirection)
		{
			this.propertyName = propertyName;
			this.direction = sortDirection;
		}

		internal AdmSortOption(AdmSortOption sortOption)
		{
			this.propertyName = sortOption.PropertyName;
			this.direction = sortOption.Direction;
		}

		/// <summary>
		/// Gets or sets the name of the property by which the sorting should be performed
		/// </summary>
		public string PropertyName
		{
			get { return this.propertyName; }
			set { this.propertyName = value; }
		}

		/// <summary>
		/// Gets or sets the sort direction
		/// </summary>
		public AdmSortDirection Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		/// <summary>
		/// Returns a string representation of this AdmSortOption
		/// </summary>
		public override string ToString()
		{
			// Produces "name,Direction", for example "cn,Descending", which Parse reads back. A
			// name that contains a comma will not round-trip.
			return (this.PropertyName ?? string.Empty) + separator + this.Direction;
		}

		/// <summary>
		/// Returns a value whether AdmSortOption is equal to the other one
		/// </summary>
		/// <param name="obj">An AdmSortOption to compare</param>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj == this)
				return true;

			var sortOption = obj as AdmSortOption;
			if (sortOption == null)
				return false;

			// Property names compare case-insensitively to match GetHashCode; direction must match
			// exactly.
			return StringComparer.OrdinalIgnoreCase.Equals(this.propertyName, sortOption.propertyName)
				&& (this.direction == sortOption.direction);
		}

		/// <summary>
		/// Returns a hash code for this AdmSortOption
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the name with the same ordinal case-insensitive comparer as Equals, so
			// options that are equal share a hash.
			return
				-2098490455 ^
				direction.GetHashCode() ^
				(propertyName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(propertyName));
		}

		/// <summary>
		/// Converts string source to AdmSortOption
		/// </summary>
		public static AdmSortOption Parse(string source)
		{
			// Null or empty input yields an option with no property name and the default
			// direction.
			if (string.IsNullOrEmpty(source))
				return new AdmSortOption();

			string[] parts = source.Split(separator);

			// A bare name such as "cn" sorts ascending.
			if (parts.Length == 1)
				return new AdmSortOption(parts[0], AdmSortDirection.Ascending);

			try
			{
				// Only the first two comma parts are used; anything after them is ignored.
				// Enum.Parse is case-sensitive here and also accepts numeric text.
				return new AdmSortOption(parts[0], (AdmSortDirection)Enum.Parse(typeof(AdmSortDirection), parts[1]));
			}
			catch (ArgumentException)
			{
				// An unknown direction falls back to ascending instead of failing the parse.
				return new AdmSortOption(parts[0], AdmSortDirection.Ascending);
			}
		}
	}
}
