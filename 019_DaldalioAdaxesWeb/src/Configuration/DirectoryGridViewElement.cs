using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Settings of the directory object lists ("directoryGridView" of the web.ui section): the
	/// list limits and page sizes of <see cref="GridViewElement"/> and the user photos shown in
	/// the lists, and the operations offered for the objects selected in them.
	/// </summary>
	public class DirectoryGridViewElement : GridViewElement
	{
		[ConfigurationProperty("userPhotos", IsRequired = false)]
		public UserPhotosElement UserPhotos
		{
			get { return (UserPhotosElement)this["userPhotos"]; }
			set { this["userPhotos"] = value; }
		}

		[ConfigurationProperty("columns")]
		public DirectoryGridViewColumnElementCollection Columns
		{
			get { return (DirectoryGridViewColumnElementCollection)this["columns"]; }
		}

		[ConfigurationProperty("operations")]
		[ConfigurationCollection(typeof(DirectoryGridViewOperationElementCollection))]
		public DirectoryGridViewOperationElementCollection Operations
		{
			get { return (DirectoryGridViewOperationElementCollection)this["operations"]; }
		}
	}
}
