/*
 * Holds a named default location paired with an optional directory DN and parses it from text of
 * the form name:dn. It also supplies two case-insensitive equality comparers, one over both parts
 * and one over the name alone. The class's own Equals and GetHashCode delegate to the full
 * comparer.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class DefaultLocationValue
	{
		public const char Separator = ':';
		/// <summary>
		/// Parse maps this DN text, in any letter case, to a null DN.
		/// </summary>
		public const string RootString = "<root>";

		public string Name { get; }
		public string DN { get; }

		public DefaultLocationValue(string name, string dn)
		{
			Name = name;
			DN = dn;
		}

		public override string ToString()
		{
			return Name + ": " + DN;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (object.ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != this.GetType())
				return false;
			return Comparer.Equals(this, (DefaultLocationValue)obj);
		}

		public override int GetHashCode()
		{
			return Comparer.GetHashCode(this);
		}

		/// <summary>
		/// Splits at the first colon and trims both parts, so "Users : &lt;ROOT&gt;" gives Name
		/// "Users" and DN null. Text with no colon becomes the name as is, untrimmed, with a null
		/// DN.
		/// </summary>
		public static DefaultLocationValue Parse(string str)
		{
			var index = str.IndexOf(Separator);
			if (index < 0)
				return new DefaultLocationValue(str, null);

			var name = str.Substring(0, index).Trim();
			var dn = str.Substring(index+1).Trim();
			if (StringComparer.OrdinalIgnoreCase.Equals(dn, RootString))
				dn = null;

			return new DefaultLocationValue(name, dn);
		}

		
		/// <summary>
		/// NameOnlyComparer counts two values with the same name but different DNs as equal, while
		/// Comparer requires both parts to match.
		/// </summary>
		public static readonly EqualityComparer<DefaultLocationValue> NameOnlyComparer = new DefaultLocationValueComparer(true);
		public static readonly EqualityComparer<DefaultLocationValue> Comparer = new DefaultLocationValueComparer(false);

		private class DefaultLocationValueComparer : EqualityComparer<DefaultLocationValue>
		{
			private readonly bool nameOnly;

			public DefaultLocationValueComparer(bool nameOnly)
			{
				this.nameOnly = nameOnly;
			}

			public override bool Equals(DefaultLocationValue x, DefaultLocationValue y)
			{
				if (x == null || y == null)
					return x == null && y == null;

				if (!StringComparer.OrdinalIgnoreCase.Equals(x.Name, y.Name))
					return false;

				return nameOnly || StringComparer.OrdinalIgnoreCase.Equals(x.DN, y.DN);
			}

			public override int GetHashCode(DefaultLocationValue obj)
			{
				var hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
				// Mixes the DN hash in only for the full comparer, which keeps the name-only hash
				// equal for values that differ just in DN.
				if (!nameOnly)
					hashCode = (hashCode*397) ^ (obj.DN == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DN));
				return hashCode;
			}
		}
	}
}
