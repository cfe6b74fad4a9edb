using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Represents a directory objects search descriptor to search for
	/// groups to which the specified directory object can be added.
	/// </summary>
	public class PossibleParentGroupsSearchScopeDescriptor : GroupTypesSearchScopeDescriptor
	{
		/// <summary>
		/// Held as a key, not a loaded object, so the descriptor only names the target.
		/// </summary>
		private DirectoryObjectKey directoryObject;

		/// <summary>
		/// Gets a descriptor type.
		/// </summary>
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get
			{
				// This type value is constant for the class, so callers can tell descriptors apart
				// without type checks.
				return DirectoryObjectSearchScopeDescriptorType.PossibleParentGroups;
			}
		}

		/// <summary>
		/// Gets or sets a directory object to search
		/// for possible parent groups.
		/// </summary>
		public DirectoryObjectKey DirectoryObject
		{
			get
			{
				return directoryObject;
			}
			set
			{
				directoryObject = value;
			}
		}
	}
}
