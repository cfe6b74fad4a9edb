using Daldalio.Adaxes.Web.Directory;

using ComponentArt.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Represents extra information about folder items.
	/// </summary>
	public class DirectoryObjectExtraInfo
	{
		/// <summary>
		/// Carries the folder item together with the sort settings that the tree applies when it
		/// lists that folder's children.
		/// </summary>
		DirectoryObjectInfo objectInfo;
		bool sortByObjectType;
		System.Web.UI.WebControls.SortDirection sortDirection;

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectExtraInfo"/>.
		/// </summary>
		public DirectoryObjectExtraInfo()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectExtraInfo"/>.
		/// </summary>
		/// <param name="objectInfo">Folder item.</param>
		/// <param name="sortByObjectType">true to sort folders by object type, false otherwise.</param>
		/// <param name="sortDirection">Sort direction.</param>
		public DirectoryObjectExtraInfo(DirectoryObjectInfo objectInfo, bool sortByObjectType, System.Web.UI.WebControls.SortDirection sortDirection)
		{
			this.objectInfo = objectInfo;
			this.sortByObjectType = sortByObjectType;
			this.sortDirection = sortDirection;
		}

		/// <summary>
		/// Gets or sets the folder item.
		/// </summary>
		public DirectoryObjectInfo ObjectInfo
		{
			get
			{
				return this.objectInfo;
			}
			set
			{
				this.objectInfo = value;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether to sort directory objects by object type.
		/// </summary>
		public bool SortByObjectType
		{
			get
			{
				return this.sortByObjectType;
			}
			set
			{
				this.sortByObjectType = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="System.Web.UI.WebControls.SortDirection"/> that is applied
		/// to object types when sorting by object type.
		/// </summary>
		public System.Web.UI.WebControls.SortDirection SortDirection
		{
			get
			{
				return this.sortDirection;
			}
			set
			{
				this.sortDirection = value;
			}
		}
	}
}
