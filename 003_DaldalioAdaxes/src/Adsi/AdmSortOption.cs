/*
 * Holds one sort key, a property name and a direction, and converts it to and from the text form
 * "name,direction". ToString writes that form and Parse reads it back. Equals and GetHashCode both
 * compare names case-insensitively, so options that are equal also hash alike.
 */
using System;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class AdmSortOption
	{
		public AdmSortOption()
		{
		}

		public AdmSortOption(string propertyName, AdmSortDirection sortDirection)
		{
			this.propertyName = propertyName;
			this.direction = sortDirection;
		}

		/// <summary>
		/// Makes a separate option with the same name and direction, so later setter calls on
		/// either one leave the other unchanged.
		/// </summary>
		internal AdmSortOption(AdmSortOption sortOption)
		{
			this.propertyName = sortOption.PropertyName;
			this.direction = sortOption.Direction;
		}

		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		public AdmSortDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public override string ToString()
		{
			// A null name is written as empty text; for example ("cn", Ascending) gives
			// "cn,Ascending".
			return (PropertyName ?? string.Empty) + separator + Direction;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj == this)
				return true;

			AdmSortOption option = obj as AdmSortOption;
			if (option == null)
				return false;

			return StringComparer.OrdinalIgnoreCase.Equals(propertyName, option.propertyName) &&
				   this.direction == option.direction;
		}

		public override int GetHashCode()
		{
			return -2098490455 ^
				   direction.GetHashCode() ^
				   (propertyName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(propertyName));
		}

		/// <summary>
		/// Null or empty text gives a default option with a null name. Text with no comma, or whose
		/// second part is not a valid direction name, falls back to Ascending, and parts after the
		/// second are ignored; for example "cn" gives ("cn", Ascending).
		/// </summary>
		public static AdmSortOption Parse(string source)
		{
			if (string.IsNullOrEmpty(source))
				return new AdmSortOption();

			string[] parts = source.Split(separator);
			if (parts.Length == 1)
				return new AdmSortOption(parts[0], AdmSortDirection.Ascending);

			try
			{
				return new AdmSortOption(parts[0], (AdmSortDirection)Enum.Parse(typeof(AdmSortDirection), parts[1]));
			}
			catch (ArgumentException)
			{
				return new AdmSortOption(parts[0], AdmSortDirection.Ascending);
			}
		}

		private string propertyName;
		private AdmSortDirection direction;
		private const char separator = ',';
	}
}
