/*
 * Declares a directory-object field as a configuration element keyed by its name, with free-form
 * key/value parameters, and a collection that holds such fields, keyed by each element's Name.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	public class DirectoryObjectFieldElement: ConfigurationElement
	{
		public DirectoryObjectFieldElement() {}

		/// <summary>
		/// Lets code build a field in memory; the name is stored through the Name setter into the
		/// configuration property store.
		/// </summary>
		public DirectoryObjectFieldElement(string name)
		{
			Name = name;
		}

		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get
			{
				return (string)base["name"];
			}
			set
			{
				base["name"] = value;
			}
		}
		
		/// <summary>
		/// Gets the field parameters collection (e.g. maxLength of TextBox).
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
		public KeyValueConfigurationCollection Parameters
		{
			// The property is registered under an empty name as the default collection, so
			// key/value entries written directly inside the field element land here without a
			// wrapping element.
			get
			{
				return (KeyValueConfigurationCollection)base[""];
			}
		}
	}

	public class DirectoryObjectFieldElementCollection: ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new DirectoryObjectFieldElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((DirectoryObjectFieldElement)element).Name;
		}

		public DirectoryObjectFieldElement this[int index]
		{
			get
			{
				return (DirectoryObjectFieldElement)BaseGet(index);
			}
		}

		public void Clear()
		{
			BaseClear();
		}

		public void Add(DirectoryObjectFieldElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			BaseAdd(element);
		}
	}
}
