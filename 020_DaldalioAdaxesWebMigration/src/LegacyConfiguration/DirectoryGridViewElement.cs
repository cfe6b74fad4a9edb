using System.Configuration;
using DirectoryGridViewColumnElementCollection = Daldalio.Adaxes.Web.Configuration.DirectoryGridViewColumnElementCollection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	/// <summary>
	/// Legacy settings of the directory object lists: the list limits of <see cref="GridViewElement"/>
	/// with the columns, the operations on selected rows and the user photos.
	/// </summary>
	public class DirectoryGridViewElement : GridViewElement
	{
		[ConfigurationProperty("columns")]
		public DirectoryGridViewColumnElementCollection Columns
		{
			get { return (DirectoryGridViewColumnElementCollection)this["columns"]; }
		}

		[ConfigurationProperty("operations")]
		public DirectoryGridViewOperationElementCollection Operations
		{
			get { return (DirectoryGridViewOperationElementCollection)this["operations"]; }
		}

		[ConfigurationProperty("userPhotos")]
		public UserPhotosElement UserPhotos
		{
			get { return (UserPhotosElement)this["userPhotos"]; }
		}
	}
}
