using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Defines the configuration schema additional operation element.
	/// </summary>
	public class DirectoryObjectAdditionalOperationElement : DirectoryObjectOperationElement
	{
		/// <summary>
		/// Gets or sets whether the operation should be displayed in "Other" operations on Actions tab.
		/// </summary>
		[ConfigurationProperty("displayInOther")]
		public bool? DisplayInOther
		{
			// The nullable cast accepts both a stored null and a boxed bool, so "not set" stays
			// apart from false.
			get { return (bool?)this["displayInOther"]; }
			set { this["displayInOther"] = value; }
		}
	}

	/// <summary>
	/// Represents the collection of additional operation elements.
	/// </summary>
	public class DirectoryObjectAdditionalOperationElementCollection : DirectoryObjectOperationElementCollection
	{
		/// <summary>
		/// Creates a new instance of the <see cref="DirectoryObjectAdditionalOperationElement"/> configuration element.
		/// </summary>
		protected override ConfigurationElement CreateNewElement()
		{
			// Overridden so that loaded items are of the derived type and DisplayInOther can be
			// read from them.
			return new DirectoryObjectAdditionalOperationElement();
		}
	}
}
