using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Represents a directory objects search descriptor to search for
	/// objects being containers.
	/// </summary>
	public class ContainersSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		/// <summary>
		/// When true, only organizational units match, not other container classes.
		/// </summary>
		private bool includeOUOnly;

		/// <summary>
		/// Stored as given; its effect depends on the context domain.
		/// </summary>
		private IncludeContainersMode includeContainersMode;

		/// <summary>
		/// Gets a descriptor type.
		/// </summary>
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get
			{
				// Fixed for this class, marking the descriptor as a container search.
				return DirectoryObjectSearchScopeDescriptorType.Containers;
			}
		}

		/// <summary>
		/// Gets or sets a flag that specifies whether to search only
		/// for objects of class organizational unit.
		/// </summary>
		public bool IncludeOUOnly
		{
			get
			{
				return includeOUOnly;
			}
			set
			{
				includeOUOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a mode of search
		/// relative to a context domain.
		/// </summary>
		public IncludeContainersMode IncludeContainersMode
		{
			get
			{
				return includeContainersMode;
			}
			set
			{
				includeContainersMode = value;
			}
		}
	}
}
