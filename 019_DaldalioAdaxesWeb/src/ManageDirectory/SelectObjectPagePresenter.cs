/*
 * Drives a general object picker. On the first, non-postback load it lists the operating managed
 * domains, either of the current forest only or of all forests, and sets whether the picker may
 * search the whole directory. BuildSearchFilter then combines an object-type term and a name term
 * into one LDAP filter.
 */
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents the presenter for the <see cref="ISelectObjectPage"/>.
	/// </summary>
	public class SelectObjectPagePresenter : PresenterBase<ISelectObjectPage>
	{
		#region Constructors

		public SelectObjectPagePresenter(ISelectObjectPage view)
			: base(view)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Load()
		{
			base.Load();

			// On postbacks Load stops after base.Load, so the domain list and search scope are set
			// only on the first request.
			if (View.IsPostBack)
			{
				return;
			}

			ManagedDomainCache domains = new ManagedDomainCache(View.ExecutionContext.NearestService);
			// The forest restriction needs a current domain name. Without one, every forest is
			// offered even when SearchOnlyInCurrentForest is set.
			if (View.SearchOnlyInCurrentForest && !string.IsNullOrEmpty(View.CurrentDomainName))
			{
				View.CanSearchInAllDirectoryScope = false;
				List<ManagedDomain> forestManagedDomains = new List<ManagedDomain>();
				foreach (ManagedDomain d in domains.GetDomainsFromTheSameForest(View.CurrentDomainName))
				{
					// Domains in any status other than operating are left out of both lists.
					if (d.Status == Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
					{
						forestManagedDomains.Add(d);
					}
				}
				View.SetRootDomains(forestManagedDomains, View.CurrentDomainName);
			}
			else
			{
				View.CanSearchInAllDirectoryScope = true;
				List<ManagedDomain> managedDomains = new List<ManagedDomain>();
				foreach (ManagedForest f in domains.GetForests())
				{
					foreach (ManagedDomain d in f.Domains)
					{
						if (d.Status == Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
						{
							managedDomains.Add(d);
						}
					}
				}
				View.SetRootDomains(managedDomains, View.CurrentDomainName);
			}
		}

		#endregion Overrides

		#region Public methods

		/// <summary>
		/// Builds the search filter.
		/// </summary>
		/// <returns>The search filter.</returns>
		public string BuildSearchFilter()
		{
			string typeFilter = null;
			// SelectPrincipals overrides SearchObjectTypes. Its filter ORs one samAccountType term
			// with groups whose groupType has the security-enabled bit.
			if (View.SelectPrincipals)
			{
				StringBuilder typesFilterBuilder = new StringBuilder();
				typesFilterBuilder.Append("(|");
				typesFilterBuilder.Append(FilterBuilder.Create("sAMAccountType", "805306368"));
				typesFilterBuilder.Append("(&");
				typesFilterBuilder.Append(FilterBuilder.Create("objectCategory", "group"));
				typesFilterBuilder.Append(FilterBuilder.CreateBitAndMatch("groupType", (int)Interop.Adsi.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED));
				typesFilterBuilder.Append(")");
				typesFilterBuilder.Append(")");
				typeFilter = typesFilterBuilder.ToString();
			}
			else if (View.SearchObjectTypes.Count > 0)
			{
				// The object categories are ORed together, so any one of the listed types matches.
				typeFilter = FilterBuilder.CombineWithOr("objectCategory", View.SearchObjectTypes);
			}

			string nameFilter = null;
			if (!string.IsNullOrEmpty(View.SearchObjectName))
			{
				nameFilter = FilterBuilder.Create("anr", View.SearchObjectName);
			}

			// For example, the types user and contact with the name "ann" give "(&" + OR of
			// categories + anr term + ")".
			if (typeFilter != null && nameFilter != null)
			{
				StringBuilder filterBuilder = new StringBuilder();
				filterBuilder.Append("(&");
				filterBuilder.Append(typeFilter);
				filterBuilder.Append(nameFilter);
				filterBuilder.Append(")");
				return filterBuilder.ToString();
			}
			if (typeFilter != null)
			{
				return typeFilter;
			}
			if (nameFilter != null)
			{
				return nameFilter;
			}

			// With neither a type nor a name, the filter matches any entry that has an
			// objectClass.
			return "(objectClass=*)";
		}

		#endregion Public methods
	}
}
