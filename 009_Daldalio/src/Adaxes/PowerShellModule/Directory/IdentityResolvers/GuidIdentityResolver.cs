/*
 * Turns an identity that is a Guid, or a string the Guid constructor accepts, into either a
 * base-scope searcher bound to the object's GUID path or a criteria on that GUID. Both overrides
 * call the shared GetGuid helper and return null when it yields no GUID.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a directory object by UUID.
	/// </summary>
	internal class GuidIdentityResolver : IdentityResolver
	{
		protected override DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context)
		{
			Guid? guid = GetGuid(context);
			if (!guid.HasValue)
			{
				return null;
			}

			// Base scope makes the search read only the object the GUID path points to, and
			// chasing referrals lets it be followed when the server refers the request elsewhere.
			AdsPath path = new AdsPath("Adaxes", null, guid.Value);
			var searcher = context.Connection.CreateSearcher(path.Path);
			searcher.Settings.SearchScope = ADSearchScope.Base;
			searcher.Settings.ChaseReferrals = true;
			return searcher;
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context)
		{
			Guid? guid = GetGuid(context);
			if (!guid.HasValue)
			{
				return null;
			}

			return Daldalio.Adaxes.Directory.Criteria.Criteria.Create(guid.Value);
		}

		private static Guid? GetGuid(IdentityResolvingContext context)
		{
			Guid? guid = default(Guid?);
			// An exact type check is used here, so only a boxed Guid is taken as is.
			if (context.Identity.GetType() == typeof(Guid))
			{
				guid = (Guid)context.Identity;
			}

			// Malformed strings make the Guid constructor throw, and the catch leaves guid null;
			// for example "abc" gives null, so both callers return null.
			if (context.Identity is string)
			{
				try
				{
					guid = new Guid((string)context.Identity);
				}
				catch (Exception)
				{
					// Skip, not a valid guid string.
				}
			}

			return guid;
		}
	}
}
