using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements <see cref="IPropertyAliasResolver"/> interface that is primarily designed
	/// to resolve aliases of attributes using the directory schema.
	/// </summary>
	public class SchemaBasedPropertyAliasResolver : PropertyAliasResolver
	{
		#region Class Members

		/// <summary>
		/// Names of the attributes of the target object class.
		/// </summary>
		private readonly ISet<string> targetObjectClassProperties;

		#endregion

		#region Constructors

		/// <summary>
		///  Initializes a new instance of the <see cref="SchemaBasedPropertyAliasResolver"/> class with
		///  the specified object class, schema and an array of aliases.
		/// </summary>
		/// <param name="targetObjectClassName">The name of the object class
		/// that is used to check if the object has certain attributes (that can correspond to aliases).
		/// Can be <see langword="null"/> or empty, in which case the object class is considered
		/// to have no attributes.</param>
		/// <param name="schema">An implementation of a directory schema. May not be null when
		/// <paramref name="targetObjectClassName"/> is not empty.</param>
		/// <param name="aliases">Aliases to the array of attribute names.</param>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="aliases"/> is <see langword="null"/> or
		/// <paramref name="targetObjectClassName"/> is not empty but <paramref name="schema"/> is
		/// <see langword="null"/>
		/// </exception>
		public SchemaBasedPropertyAliasResolver(string targetObjectClassName, IDirectorySchema schema, IAdmAttributeAlias[] aliases)
			: base(aliases)
		{
			// With no object class, the set is empty. Every name then goes through alias lookup,
			// and names that are not aliases are returned unchanged.
			if (string.IsNullOrEmpty(targetObjectClassName))
			{
				this.targetObjectClassProperties = new HashSet<string>();
				return;
			}

			// The schema is required only when an object class is given.
			ExceptionHelper.ThrowIfNull(schema, "schema");
			
			// get names of all attributes of the target object class
			this.targetObjectClassProperties = GetTargetObjectClassProperties(targetObjectClassName, schema);
		}

		#endregion

		#region PropertyAliasResolver members

		/// <summary>
		/// Resolves the <paramref name="propertyNameOrAlias"/> to the name of a real attribute.
		/// Checks first if the target object class has an attribute with the specified name; if not,
		/// i.e. the name is not a regular attribute name but an attribute alias, tries to find the
		/// appropriate real attribute name in the dictionary of aliases.
		/// </summary>
		/// <param name="propertyNameOrAlias">An attribute name or alias that should be resolved.</param>
		/// <returns>
		/// Returns the <paramref name="propertyNameOrAlias"/> parameter itself if
		/// it is not an alias or a corresponding property if it is an alias.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="propertyNameOrAlias"/> is <see langword="null"/> or empty.
		/// </exception>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ExceptionHelper.ThrowIfNull throws the exception")]
		protected override string Resolve(string propertyNameOrAlias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameOrAlias, "propertyNameOrAlias");

			// check first if there is an attribute with the exact given name in a directory
			if (this.targetObjectClassProperties.Contains(propertyNameOrAlias))
			{
				// return the given name of the attribute, i.e. do not resolve the name as an alias.
				return propertyNameOrAlias;
			}

			// the given name is not an attribute name, check if it can be resolved as an alias.
			// get all the aliases for the given property
			string[] attributes = GetAliasAttributes(propertyNameOrAlias);

			// if there is at least one alias with this name
			if (attributes != null)
			{
                // Picks the first attribute in alias order that the object class actually has. If
                // none of them match, the original name is returned rather than the alias's first
                // attribute.
                foreach (string attribute in attributes)
				{
					// check if a directory contains this attribute
                    if (this.targetObjectClassProperties.Contains(attribute))
					{
                        // if it does, return this attribute name
						return attribute;
					}
				}
			}

			return propertyNameOrAlias;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the set of the property names of the given object class.
		/// </summary>
		/// <param name="targetObjectClassName">Name of the object class to get the properties for.</param>
		/// <param name="schema">Directory schema.</param> 
		/// <returns>The set of the property names, empty if the object class is not found in the <paramref name="schema"/>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This is called after schema is validated")]
		private static ISet<string> GetTargetObjectClassProperties(string targetObjectClassName, IDirectorySchema schema)
		{
			try
			{
				return schema.GetQueries().CollectAttributes(targetObjectClassName, QueryAttributeOptions.GetEverything);
			}
			catch (DirectorySchemaItemNotFoundException)
			{
				// the object class is not found, so the list of target object class' attributes remains empty.
				return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			}
		}
		#endregion
	}
}
