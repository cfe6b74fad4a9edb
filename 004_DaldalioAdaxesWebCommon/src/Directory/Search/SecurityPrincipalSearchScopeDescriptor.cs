
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// The directory object search scope descriptor that represents SecurityPrincipals search scope.
	/// </summary>
	public class SecurityPrincipalSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		/// <summary>
		/// Gets the search scope descriptor type.
		/// </summary>
		/// <value>The search scope descriptor type.</value>
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			// Always reports SecurityPrincipals. This descriptor adds no other state beyond its
			// base class.
			get { return DirectoryObjectSearchScopeDescriptorType.SecurityPrincipals; }
		}
	}
}
