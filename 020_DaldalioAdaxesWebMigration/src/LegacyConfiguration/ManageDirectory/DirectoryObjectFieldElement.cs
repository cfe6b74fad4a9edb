using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
	/// <summary>
	/// Defines the configuration schema for directory object field.
	/// </summary>
	public class DirectoryObjectFieldElement : ConfigurationElement
	{
		#region constructors
		/// <summary>
		/// Creates the default instance of this class.
		/// </summary>
		public DirectoryObjectFieldElement ()
		{
		}

		/// <summary>
		/// Creates the instance of this class with the specified name.
		/// </summary>
		/// <param name="name"></param>
		public DirectoryObjectFieldElement (string name)
		{
			// Name is required and is the collection key, so this constructor builds an element
			// that can be added at once. The parameterless one leaves Name for the reader to fill.
			Name = name;
		}
		#endregion

		#region public properties
		/// <summary>
		/// Provides the name of the directory object field.
		/// </summary>
		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		/// <summary>
		/// Gets the collection of parameters.
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
		public KeyValueConfigurationCollection Parameters
		{
			// The default collection sits under the empty key, so its entries are written directly
			// inside the field element with no wrapper tag.
			get { return (KeyValueConfigurationCollection)this[""]; }
		}
		#endregion
	}


	/// <summary>
	/// Provides the collection of DirectoryObjectField elements.
	/// </summary>
	[ConfigurationCollection(typeof(DirectoryObjectFieldElement), AddItemName = "add", CollectionType = ConfigurationElementCollectionType.BasicMap)]
	public class DirectoryObjectFieldElementCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Creates the <see cref="DirectoryObjectFieldElement"/> instance.
		/// </summary>
		protected override ConfigurationElement CreateNewElement( )
		{
			// The configuration reader calls this for each "add" entry and then sets Name from the
			// attribute.
			return new DirectoryObjectFieldElement();
		}
		/// <summary>
		/// Gets the key of the element.
		/// </summary>
		/// <param name="element">The instance of the <see cref="ConfigurationElement"/>.</param>
		protected override Object GetElementKey(ConfigurationElement element)
		{
			// Keys come from Name, so two fields with the same name map to the same key in this
			// map.
			return ((DirectoryObjectFieldElement)element).Name;
		}


		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public new DirectoryObjectFieldElement this[int index]
		{
			// An index outside 0 to Count minus 1 throws ConfigurationErrorsException.
			get { return (DirectoryObjectFieldElement)BaseGet(index); }
		}


		/// <summary>
		/// Clears the collection.
		/// </summary>
		public new void Clear()
		{
			// Throws if the collection is read-only.
			BaseClear();
		}
		/// <summary>
		/// Adds the specified field element to the collection.
		/// </summary>
		/// <param name="element">The <see cref="DirectoryObjectFieldElement"/>.</param>
		public void Add(DirectoryObjectFieldElement element)
		{
			// Checked here because BaseAdd would need a key from the element, and a null element
			// has none.
			if (element == null)
				throw new ArgumentNullException("element");

			BaseAdd(element);
		}
	}
}
