/*
 * Search scope over deleted objects, optionally narrowed to a base container; it declares that
 * results may include tombstoned objects.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	public class DeletedObjectsDirectorySearchScope : FilterAwareDirectorySearchScope
	{
		public const string TypeName = "DeletedObjects";

		private string baseContainer;

		public override bool MayIncludeObjectsInTombstone 
		{ 
			get { return true; } 
		}

		public string BaseContainer
		{
			get { return baseContainer; }
			set { baseContainer = value; }
		}
	}
}
