using System;
using System.Globalization;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary> Class allows to find the type by xml node's name and namespace uri.</summary>
	public abstract class ObjectTypeResolver : IObjectTypeResolver
	{
        /// <summary>Gets the type by its element name and namespace uri taken from StartElement).</summary>
        /// <param name="name">Element name.</param>
        /// <param name="namespaceUri">Namespace's Uri.</param>
        /// <returns>Message's instance.</returns>
		public abstract Type Resolve(string name, string namespaceUri);

		/// <summary>Returns a copy of this string, converting the first character to the uppercase equivalent. If he first character doesn't have an uppercase equivalent, then the result will be the same as <paramref name="name"/>.</summary>
        /// <param name="name">A message type.</param>
        /// <returns>A copy of <paramref name="name"/> with first character converted to uppercase or a copy of source string is in.</returns>
        protected static string UppercaseFirstChar(string name)
        {
            if (string.IsNullOrEmpty(name)) {
                return name;
            }

            // A single character is upper-cased with the invariant culture, so "i" becomes "I" in
            // any locale.
            if (name.Length <= 1) {
                return name.ToUpper(CultureInfo.InvariantCulture);
            }
            
            var chars = name.ToCharArray();
            // Only the first character changes: "statusRequest" becomes "StatusRequest".
            chars[0] = Char.ToUpper(chars[0], CultureInfo.InvariantCulture);
            return new string(chars);
        }
	}
}
