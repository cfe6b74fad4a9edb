using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Daldalio.Remoting.Utils
{
	/// <summary>
	/// Compares assembly names by simple name (ignoring case), culture and public key token.
	/// </summary>
	public sealed class AssemblyNameEqualityComparer : IEqualityComparer<AssemblyName>
	{
		/// <summary>
		/// Leaves the version out of the comparison. A token that one of the names does not state
		/// matches any token.
		/// </summary>
		public static readonly AssemblyNameEqualityComparer IgnoreVersion = new AssemblyNameEqualityComparer();

		private AssemblyNameEqualityComparer()
		{
		}

		public bool Equals(AssemblyName x, AssemblyName y)
		{
			if (ReferenceEquals(x, y))
				return true;
			if (x == null || y == null)
				return false;

			if (!StringComparer.OrdinalIgnoreCase.Equals(x.Name, y.Name))
				return false;
			if (!StringComparer.OrdinalIgnoreCase.Equals(GetCultureName(x), GetCultureName(y)))
				return false;

			var xToken = x.GetPublicKeyToken();
			var yToken = y.GetPublicKeyToken();
			if (xToken == null || yToken == null)
				return true;
			return Enumerable.SequenceEqual(xToken, yToken);
		}

		public int GetHashCode(AssemblyName obj)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));
			return obj.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
		}

		/// <summary>
		/// "neutral", an empty culture and no culture at all are the same.
		/// </summary>
		private static string GetCultureName(AssemblyName name)
		{
			var culture = name.CultureName;
			return string.IsNullOrEmpty(culture) || StringComparer.OrdinalIgnoreCase.Equals(culture, "neutral")
				? CultureInfo.InvariantCulture.Name
				: culture;
		}
	}
}
