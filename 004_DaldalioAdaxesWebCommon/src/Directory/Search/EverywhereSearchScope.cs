/*
 * Search scope of type Everywhere with a settable default domain and allowed-domain list; values
 * are stored as given, with no validation, and the array is kept by reference.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public class EverywhereSearchScope : IncludeOnlyDirectorySearchScope
	{
		private string defaultDomain;

		private string[] allowedDomains;

		public override DirectorySearchScopeType ScopeType
		{
			get
			{
				return DirectorySearchScopeType.Everywhere;
			}
		}

		public string DefaultDomain
		{
			get
			{
				return defaultDomain;
			}
			set
			{
				defaultDomain = value;
			}
		}

		public string[] AllowedDomains
		{
			get
			{
				return allowedDomains;
			}
			set
			{
				allowedDomains = value;
			}
		}
	}
}
