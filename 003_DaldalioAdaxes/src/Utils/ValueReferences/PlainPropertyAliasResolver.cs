using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements <see cref="IPropertyAliasResolver"/> primarily designed to resolve AD specific
	/// aliases. To resolve AD-specific alias name to an array of actual AD attribute names, it uses
	/// the <see cref="IAdmAttributeAlias"/> interface.
	/// </summary>
	public class PlainPropertyAliasResolver : PropertyAliasResolver
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PlainPropertyAliasResolver"/> class with
		/// the specified set of aliases.
		/// </summary>
		/// <param name="aliases">
		/// An array of objects that implement the <see cref="IAdmAttributeAlias"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="aliases"/> is <see langword="null"/>.
		/// </exception>
		public PlainPropertyAliasResolver(IAdmAttributeAlias[] aliases)
			: base(aliases)
		{
		}

		#endregion

		#region IPropertyAliasResolver members

		/// <summary>
		/// Resolves the specified property or alias, relying to aliases and collapsing an alias
		/// with several underlying properties (attributes) to the first property an alias
		/// corresponds to.
		/// </summary>
		/// <param name="propertyNameOrAlias">A property name or alias that should be resolved.
		/// It cannot be null or empty.</param>
		/// <returns>
		/// Returns the <paramref name="propertyNameOrAlias"/> parameter itself if it is not an
		/// alias or a corresponding property if it is an alias.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="propertyNameOrAlias"/>A is <see langword="null"/> or empty.
		/// </exception>
		protected override string Resolve(string propertyNameOrAlias)
		{
			// The argument is checked here before the lookup, because GetAliasAttributes would
			// otherwise report the error under a different parameter name.
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameOrAlias, "propertyNameOrAlias");

			// The base class stores only aliases that have at least one attribute name, so taking
			// element 0 below cannot go out of range.
			string[] attributes = this.GetAliasAttributes(propertyNameOrAlias);
			if (attributes != null)
			{
				// return the first attribute
				return attributes[0];
			}
			return propertyNameOrAlias;
		}

		#endregion
		
	}
}
