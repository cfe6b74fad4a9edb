/*
 * Base class for pages that choose objects to add to a target object's membership. Load binds the
 * target with the current user's credential and finds its managed domain from its DN. It then
 * calls the subclass's BuildSearchFilters and SetRootDomains in that order, and any COM error goes
 * to DisplayResult. Subclasses fill up to three filters: Filter for general use,
 * CurrentForestFilter for the target's forest and CurrentDomainFilter for the target's domain.
 * DetermineAppropriateFilter chooses among them according to the search base the user picked,
 * moving from the narrower to the broader filter when one is empty.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents a base presenter for <see cref="ISelectMembershipObjectPage"/>.
	/// </summary>
	public abstract class SelectMembershipObjectPagePresenter : PresenterBase<ISelectMembershipObjectPage>
	{
		#region Private fields

		/// <summary>
		/// These stay null until a subclass sets them. A null or empty value counts as unused in
		/// both AddItselfExclusion and DetermineAppropriateFilter.
		/// </summary>
		string filter;
		string currentDomainFilter;
		string currentForestFilter;
		private ManagedDomain targetObjectDomain;

		#endregion Private fields

		#region Filter parts

		protected static readonly string SecurityGroupsFilterPart =
			FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.803",
			unchecked((uint)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED).ToString(CultureInfo.InvariantCulture));
		/// <summary>
		/// A negated bitwise-AND match that leaves out groups whose groupType has the builtin-local
		/// flag.
		/// </summary>
		protected static readonly string ExcludeBuiltInGroupsFilterPart = "(!" +
			FilterBuilder.CreateBitAndMatch("groupType", (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_BUILTIN_LOCAL_GROUP) +
			")";
		/// <summary>
		/// An extensible match on groupType against the combined value of the global, domain-local
		/// and universal flags.
		/// </summary>
		protected static readonly string AllGroupsFilterPart =
			FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804",
			((int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)).ToString(CultureInfo.InvariantCulture));

		protected static readonly string LocalGroupsFilterPart =
			FilterBuilder.CreateBitOrMatch("groupType", (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP);

		#endregion Filter parts

		#region Constructors

		protected SelectMembershipObjectPagePresenter(ISelectMembershipObjectPage view)
			: base(view)
		{
		}

		#endregion Constructors

		#region Methods

		protected abstract void BuildSearchFilters();

		public abstract string GetSearchFilterForSelectedDomain();

		protected abstract void SetRootDomains();

		#endregion Methods

		#region Protected properties

		protected string Filter
		{
			get { return this.filter; }
			set { this.filter = value; }
		}

		protected string CurrentDomainFilter
		{
			get { return this.currentDomainFilter; }
			set { this.currentDomainFilter = value; }
		}

		protected string CurrentForestFilter
		{
			get { return this.currentForestFilter; }
			set { this.currentForestFilter = value; }
		}

		/// <summary>
		/// Only Load assigns this. It stays null before Load runs, or if Load fails before the
		/// domain lookup.
		/// </summary>
		protected ManagedDomain TargetObjectDomain
		{
			get { return this.targetObjectDomain; }
		}

		#endregion Protected properties

		#region Overrides

		public override void Load()
		{
			base.Load();

			try
			{
				// The bound target is stored on the view so that subclasses can read its
				// properties, for example groupType.
				View.TargetObject = AdmObjectFactory.GetObject<IAdmTop>(View.TargetObjectPath,
					View.ExecutionContext.CurrentUser.Identity.Credential,
					default(ADS_AUTHENTICATION_ENUM));

				AdsPath targetObjectAdsPath = new AdsPath(((IADs)View.TargetObject).ADsPath);
				// The target's domain name is derived from its DN and then looked up in the
				// managed-domain cache.
				Ldap.DN targetObjectDN = new Ldap.DN(targetObjectAdsPath.DN);
				string targetObjectDomainName = global::Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(targetObjectDN);
				ManagedDomainCache domainCache = new ManagedDomainCache(View.ExecutionContext.NearestService);
				this.targetObjectDomain = domainCache.GetDomain(targetObjectDomainName);

				// SetRootDomains may read state that BuildSearchFilters sets, so this order must
				// be kept.
				BuildSearchFilters();

				SetRootDomains();
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				OperationResult result = new OperationResult(ex, null);
				View.DisplayResult(result);
			}
		}

		#endregion Overrides

		#region Protected methods

		protected void AddItselfExclusion()
		{
			// If the target has no objectGuid value, no exclusion is added.
			byte[] guid = AdsiHelper.GetSinglePropertyValue<byte[]>((IADs)View.TargetObject,
				"objectGuid");
			if (guid != null)
			{
				// Each non-empty filter F becomes "(&" + F + negated objectGuid term + ")". Empty
				// filters are left untouched so that they keep counting as unused.
				string excludeAsMemberFilterPart = FilterBuilder.CreateNegation(FilterBuilder.Create("objectGuid", guid));
				if (!string.IsNullOrEmpty(Filter))
				{
					this.Filter = "(&" + Filter + excludeAsMemberFilterPart + ")";
				}
				if (!string.IsNullOrEmpty(this.CurrentForestFilter))
				{
					this.CurrentForestFilter = "(&" + CurrentForestFilter + excludeAsMemberFilterPart + ")";
				}
				if (!string.IsNullOrEmpty(this.CurrentDomainFilter))
				{
					this.CurrentDomainFilter = "(&" + CurrentDomainFilter + excludeAsMemberFilterPart + ")";
				}
			}
		}

		protected string DetermineAppropriateFilter()
		{
			AdsPath searchAdsPath = new AdsPath(View.SearchBaseObjectPath);
			if (searchAdsPath.PathType == AdsPathType.RootDse)
			{
				// global catalog, objects from all domains are available
				return this.Filter;
			}
			// The domain name comes from the search base DN, the same way Load derives the
			// target's domain.
			Ldap.DN searchBaseDN = new Ldap.DN(searchAdsPath.DN);
			string searchBaseDomainName = global::Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(searchBaseDN);
			if (StringComparer.OrdinalIgnoreCase.Equals(this.TargetObjectDomain.Name, searchBaseDomainName))
			{
				// here is the same domain
				if (!string.IsNullOrEmpty(this.CurrentDomainFilter))
				{
					return this.CurrentDomainFilter;
				}
				if (!string.IsNullOrEmpty(this.CurrentForestFilter))
				{
					return this.CurrentForestFilter;
				}
				else
				{
					return this.Filter;
				}
			}
			// For another domain, forest membership is checked against the cached managed domains
			// of the target's forest, with names compared ignoring case. A domain in the same
			// forest uses the forest filter if it is set, and a domain outside the forest always
			// gets Filter.
			ManagedDomainCache domainsCache = new ManagedDomainCache(View.ExecutionContext.NearestService);
			System.Collections.Generic.ICollection<ManagedDomain> forestManagedDomains = domainsCache.GetDomainsFromTheSameForest(this.TargetObjectDomain.Name);
			bool isFromTheSameForest = false;
			foreach (ManagedDomain forestManagedDomain in forestManagedDomains)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(forestManagedDomain.Name, searchBaseDomainName))
				{
					isFromTheSameForest = true;
					break;
				}
			}
			if (isFromTheSameForest)
			{
				if (!string.IsNullOrEmpty(this.CurrentForestFilter))
				{
					return this.CurrentForestFilter;
				}
				else
				{
					return this.Filter;
				}
			}
			else
			{
				return this.Filter;
			}
		}

		#endregion Protected methods	
	}
}
