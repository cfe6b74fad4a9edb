/*
 * Base for filter nodes that test one attribute named in the "name" XML attribute, such as present
 * and substrings. The name is validated in the setter, so both code and XmlSerializer go through
 * the same check; equality and hashing use only the ordinal name.
 */
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	public abstract class NamedFilterItem : FilterItem
	{
		private string name;

		#region Construction
		protected NamedFilterItem()
		{
		}

		protected NamedFilterItem(string name)
		{
			// Goes through the setter so the name is validated at construction.
			this.Name = name;
		}
		#endregion Construction

		#region Overriden Object Members
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			NamedFilterItem other = obj as NamedFilterItem;
			if (other == null)
				return false;

			// Ordinal, case-sensitive comparison; two items whose names are still null compare
			// equal.
			return StringComparer.Ordinal.Equals(this.Name, other.Name);
		}

		public override int GetHashCode()
		{
			// A null name hashes as 0 before the fixed constant is XORed in.
			return (this.Name == null ? 0 : StringComparer.Ordinal.GetHashCode(this.Name))
				^ -1501292722;
		}
		#endregion
		#region Properties

		#region Name
		[XmlAttribute("name")]
		public string Name
		{
			get { return this.name; }
			set
			{
				// Null or empty names are passed to ExceptionHelper.ThrowIfNullOrEmpty, and then
				// to AttributeDescriptionValueValidator, before anything is stored.
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
				AttributeDescriptionValueValidator.EnsureIsValid(value);

				this.name = value;
			}
		}
		#endregion
		#endregion Properties
	}
}
