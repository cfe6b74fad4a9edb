using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a directory object by distinguished name.
	/// </summary>
	internal class DNIdentityResolver : IdentityResolver
	{
		protected override DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context)
		{
			string dn = GetDN(context);
			if (dn == null)
			{
				return null;
			}

			// The DN is the search base, so the search needs no filter.
			var searcher = context.Connection.CreateSearcher(dn);
			searcher.Settings.SearchScope = ADSearchScope.Base;
			searcher.Settings.ChaseReferrals = true;
			return searcher;
		}

		/// <summary>
		/// A DN names one place in one domain, so there is nothing to search for across domains.
		/// </summary>
		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context)
		{
			return null;
		}

		private static string GetDN(IdentityResolvingContext context)
		{
			string identifier = context.Identity as string;
			if (string.IsNullOrEmpty(identifier))
			{
				return null;
			}

			try
			{
				return new DN(identifier).ToString();
			}
			catch (InvalidDNException)
			{
				return null;
			}
		}
	}
}
