using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Utils;
using System.IO;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents a collection of object types description element.
	/// </summary>
	public class DirectoryObjectTypeElementCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Gets <see cref="DirectoryObjectTypeElement"/> by object type name. 
		/// </summary>
		/// <param name="typeName">Object type name.</param>
		/// <value>Object type description element or <c>null</c>.</value>
		/// <remarks>
		/// <para>This indexer retrieves elements by <paramref name="typeName"/>. If the requested element 
		/// is missing <c>null</c> is returned. </para> 
		/// <para>To check if an element is available use the <see cref="GetExactObjectTypeElement"/> method.</para> 
		/// </remarks>
		public DirectoryObjectTypeElement this[string typeName]
		{
			get
			{
				// A null or empty name throws instead of returning null.
				ExceptionHelper.ThrowIfNullOrEmpty(typeName, "typeName");
				return GetObjectTypeElement(typeName, false);
			}
		}

		/// <summary>
		/// Gets or sets the default element to be used if not found 
		/// </summary>
		[ConfigurationProperty("unknownObjectType", IsRequired = true)]
		public DirectoryObjectTypeElement UnknownObjectType
		{
			// Required: loading fails when the configuration has no unknownObjectType element.
			get { return (DirectoryObjectTypeElement)base["unknownObjectType"]; }
			set { base["unknownObjectType"] = value; }
		}

		/// <summary>
		/// Adds <paramref name="element"/> to the collection. 
		/// </summary>
		/// <param name="element">Element to add.</param>
		public void Add(DirectoryObjectTypeElement element)
		{
			BaseAdd(element);
		}

		/// <summary>
		/// Clears the current collection.
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Gets an object type description for specified <paramref name="objectTypeName"/>.
		/// </summary>
		/// <param name="objectTypeName">object type name</param>
		/// <param name="returnUnknownIfNotExist">if set to <c>true</c> returns <see cref="UnknownObjectType"/> 
		/// even if there is no configured element for the specified <paramref name="objectTypeName"/>.</param>
		/// <returns>The element description for specified <paramref name="objectTypeName"/> 
		/// or <c>null</c>.</returns>
		public DirectoryObjectTypeElement GetObjectTypeElement(string objectTypeName, bool returnUnknownIfNotExist)
		{
			// Lookup order: the name itself, then the builtinDomain alias, then UnknownObjectType
			// only when requested.
			ExceptionHelper.ThrowIfNullOrEmpty(objectTypeName, "objectTypeName");

			// Directory object types keys are not case-sensitive.
			var element = (DirectoryObjectTypeElement)BaseGet(objectTypeName.ToUpperInvariant());

			if (element == null && StringComparer.OrdinalIgnoreCase.Equals(objectTypeName, "inetOrgPerson"))
			{
				objectTypeName = "user";
				element = (DirectoryObjectTypeElement)BaseGet(objectTypeName.ToUpperInvariant());
			}

			// builtinDomain should be displayed the same as container.
			if (element == null && StringComparer.OrdinalIgnoreCase.Equals(objectTypeName, "builtinDomain"))
			{
				// The alias lookup returns the container element, whose Name differs from the
				// requested name; GetExactObjectTypeElement relies on that to reject alias
				// matches.
				objectTypeName = "container";
				element = (DirectoryObjectTypeElement)BaseGet(objectTypeName.ToUpperInvariant());
			}

			if (element != null)
			{
				return element;
			}

			// With false, callers get null and must handle a missing type themselves.
			if (returnUnknownIfNotExist)
			{
				return UnknownObjectType;
			}

			return null;
		}

		/// <summary>
		/// Gets the object type element for specified <paramref name="objectTypeName"/>. Retrieves 
		/// object type element by exactly the same object type name.
		/// </summary>
		/// <param name="objectTypeName">object type name</param>
		/// <returns>The element description for <paramref name="objectTypeName"/> or 
		/// <c>null</c>.</returns>
		/// <seealso cref="GetObjectTypeElement"/>
		public DirectoryObjectTypeElement GetExactObjectTypeElement(string objectTypeName)
		{
			// See GetObjectTypeElement() comments for details.
			DirectoryObjectTypeElement element = GetObjectTypeElement(objectTypeName, false);
			if (element == null)
			{
				return null;
			}

			// Directory object types keys are not case-sensitive.
			if (StringComparer.OrdinalIgnoreCase.Equals(objectTypeName, element.Name))
			{
				return element;
			}

			return null;
		}		

		/// <summary>
		/// Removes the specified element from the collection.
		/// </summary>
		/// <param name="element">The element to remove.</param>
		public void Remove(DirectoryObjectTypeElement element)
		{
			// Remove only if the element is found in the collection.
			if (BaseIndexOf(element) >= 0)
			{
				// BaseRemove takes a key, not an element, so the key is derived from the element.
				BaseRemove(GetElementKey(element));
			}
		}

		/// <summary>
		/// When overridden in a derived class, creates a new 
		/// <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </summary>
		/// <returns>
		/// A new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new DirectoryObjectTypeElement();
		}

		/// <summary>
		/// Gets the element key for a specified configuration element when overridden in a 
		/// derived class.
		/// </summary>
		/// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to return the 
		/// key for.</param>
		/// <returns>
		/// An <see cref="T:System.Object"/> that acts as the key for the specified 
		/// <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Keys are stored upper-cased, so names that differ only in case map to one entry and
			// lookups must upper-case too.
			DirectoryObjectTypeElement objectType = (DirectoryObjectTypeElement)element;
			
			// Directory object types keys are not case-sensitive.
			return objectType.Name.ToUpperInvariant();
		}
	}
}
