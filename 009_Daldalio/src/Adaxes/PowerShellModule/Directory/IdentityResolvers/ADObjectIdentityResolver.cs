namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves an object given as an <see cref="ADObject"/>, as it comes from the pipeline, by
	/// reading it again through its path.
	/// </summary>
	internal class ADObjectIdentityResolver : IdentityResolver
	{
		protected override DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context)
		{
			var adObject = context.Identity as ADObject;
			if (adObject == null || adObject.AdsPath == null)
			{
				return null;
			}

			var searcher = context.Connection.CreateSearcher(adObject.AdsPath.Path);
			searcher.Settings.SearchScope = ADSearchScope.Base;
			searcher.Settings.ChaseReferrals = true;
			return searcher;
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context)
		{
			var adObject = context.Identity as ADObject;
			if (adObject == null || !adObject.ObjectGuid.HasValue)
			{
				return null;
			}

			return Daldalio.Adaxes.Directory.Criteria.Criteria.Create(adObject.ObjectGuid.Value);
		}
	}
}
