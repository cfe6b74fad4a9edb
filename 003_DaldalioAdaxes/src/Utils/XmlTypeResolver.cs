using System;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Base class for classes provides encapsulating the logic for resolving CLR type by name.
	/// </summary>
	public abstract class XmlTypeResolver
	{
		/// <summary>
		/// Returns CLR type for a specified type name.
		/// </summary>
		/// <param name="typeName">The full name of type to get.</param>
		/// <returns>CLR type or <b>null</b>.</returns>
		public abstract Type ResolveType(string typeName);

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlTypeResolver"/> class.
		/// </summary>
		protected XmlTypeResolver()
		{
		}
	}
}
