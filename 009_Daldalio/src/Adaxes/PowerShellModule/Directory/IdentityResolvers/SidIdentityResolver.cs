/*
 * Turns an identity that is a SecurityIdentifier, or a string Sid.TryParse accepts, into either a
 * base-scope searcher on the object path derived from the SID or a criteria on that SID. Both
 * overrides share GetSid and return null when it gives no SID.
 */
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a directory object by security identifier (SID).
	/// </summary>
	internal class SidIdentityResolver : IdentityResolver
	{
		protected override DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context)
		{
			SecurityIdentifier sid = GetSid(context);
			if (sid == null)
			{
				return null;
			}

			// The path comes from the SID itself, so base scope reads just that object, and
			// referrals are chased when the server points elsewhere.
			string path = AdsiUtils.ConvertSidToObjectPath(sid);
			var searcher = context.Connection.CreateSearcher(path);
			searcher.Settings.SearchScope = ADSearchScope.Base;
			searcher.Settings.ChaseReferrals = true;
			return searcher;
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context)
		{
			SecurityIdentifier sid = GetSid(context);
			if (sid == null)
			{
				return null;
			}

			return Daldalio.Adaxes.Directory.Criteria.Criteria.Create(new Sid(sid), "*");
		}

		private static SecurityIdentifier GetSid(IdentityResolvingContext context)
		{
			// A SecurityIdentifier is used directly; a string must pass Sid.TryParse or null is
			// returned at once; any other identity type leaves sid null.
			SecurityIdentifier sid = context.Identity as SecurityIdentifier;
			if (sid == null)
			{
				string sidString = context.Identity as string;
				if (sidString != null)
				{
					Sid localSid;
					if (Sid.TryParse(sidString, out localSid))
					{
						sid = localSid.SecurityIdentifier;
					}
					else
					{
						return null;
					}
				}
			}

			return sid;
		}
	}
}
