using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements default <see cref="IPropertyAliasResolver"/> functionality of building map of
	/// alias names to arrays w/ names of attributes that are resolved by ADSI and ADO NET.
	/// </summary>
	public abstract class PropertyAliasResolver : IPropertyAliasResolver
	{
		#region Class Members

		/// <summary>
		/// A dictionary that maps alias names to arrays of corresponding attribute names.
		/// </summary>
		private readonly Dictionary<string, string[]> alias2AttributesMap
            = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyAliasResolver"/> class with
		/// the specified set of aliases.
		/// </summary>
		/// <param name="aliases">
		/// An array of objects that implement the <see cref="IAdmAttributeAlias"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// If <see paramref="aliases"/> is <see langword="null"/>.
		/// </exception>
		protected PropertyAliasResolver(IAdmAttributeAlias[] aliases)
		{
			// Each alias is read for its name and attribute names without a null check on the
			// element itself.
			if (aliases == null)
			{
				throw new ArgumentNullException("aliases");
			}

			foreach (IAdmAttributeAlias alias in aliases)
			{
				// Aliases with an empty name or no attribute names are skipped. If a name appears
				// more than once, case-insensitively, the first one wins and later ones are
				// ignored.
				if (!string.IsNullOrEmpty(alias.AliasName) && alias.AttributeNames.Length > 0 &&
					!this.alias2AttributesMap.ContainsKey(alias.AliasName))
				{
					this.alias2AttributesMap.Add(alias.AliasName, alias.AttributeNames);
				}
			}
		}

		#endregion

		#region IPropertyAliasResolver Members

		/// <summary>
		/// The interface is implemented explicitly and forwards to the protected abstract method,
		/// so derived classes supply the logic while outside callers can only reach it through the
		/// interface.
		/// </summary>
		string IPropertyAliasResolver.Resolve(string propertyNameOrAlias)
		{
			return Resolve(propertyNameOrAlias);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the names of the attributes the specified alias name corresponds to.
		/// This method does not check that a directory contains an attribute for an alias. It just searches
		/// for the alias in the dictionary of aliases.
		/// </summary>
		/// <param name="aliasName">An attribute alias name that should be resolved. It cannot be null or empty.</param>
		/// <returns>
		/// Returns the array of attribute names the alias corresponds to, or <see langword="null"/> if the
		/// dictionary of aliases does not contain a record about this alias.
		/// </returns>
		protected string[] GetAliasAttributes(string aliasName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(aliasName, "aliasName");

			string[] attributes;
			// The lookup ignores case because of the comparer the map was built with.
			if (!this.alias2AttributesMap.TryGetValue(aliasName, out attributes))
			{
				// there is no such alias in the dictionary of aliases
				return null;
			}

			return attributes;
		}

		/// <summary>
		/// Resolves the specified property or  attribute alias.
		/// </summary>
		/// <param name="propertyNameOrAlias">A property or attribute alias that should be resolved. It cannot be null or empty.</param>
		/// <returns>
		/// Returns the <paramref name="propertyNameOrAlias"/> parameter itself if it is not an alias or
		/// a corresponding property if it is an alias.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="propertyNameOrAlias"/> is <see langword="null"/> or empty.
		/// </exception>
		protected abstract string Resolve(string propertyNameOrAlias);

		#endregion
	}
}
