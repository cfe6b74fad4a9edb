namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Represents a search scope which contains occurences of objects of
	/// specified types which are children of specified directory object.
	/// </summary>
	public class ChildObjectsSearchScope : IncludeOnlyDirectorySearchScope
	{
		/// <summary>
		/// Key of the object whose children form the scope.
		/// </summary>
		private DirectoryObjectKey baseObject;

		private ChildObjectsSearchScopeDepth depth;

		/// <summary>
		/// Gets a scope type.
		/// </summary>
		public override DirectorySearchScopeType ScopeType
		{
			get
			{
				// Fixed for this class, so the scope kind can be read without a type check.
				return DirectorySearchScopeType.ChildObjects;
			}
		}

		/// <summary>
		/// Gets or sets a object to search for its child objects.
		/// </summary>
		public DirectoryObjectKey BaseObject
		{
			get
			{
				return baseObject;
			}
			set
			{
				baseObject = value;
			}
		}

		/// <summary>
		/// Gets or sets a search depth of child objects occurrences.
		/// </summary>
		public ChildObjectsSearchScopeDepth Depth
		{
			get
			{
				return depth;
			}
			set
			{
				depth = value;
			}
		}
	}
}
