/*
 * Holds a snapshot of an on-premises domain's name, functional level, domain controllers, trust
 * relations and UPN suffixes. The constructor copies the caller's lists into its own arrays and
 * derives the final UPN suffix list once, so later changes to the input lists do not reach this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration;

[Serializable]
internal class OnPremiseDomainInfrastructureInfo
{
	private readonly string[] domainControllers;

	private readonly string domainName;

	private readonly ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevel;

	private readonly ReadOnlyCollection<TrustedRelation> trustedRelations;

	private readonly string[] upnSuffixes;

	/// <summary>
	/// Each read wraps the private array in a new read-only view, so callers cannot add or replace
	/// controllers through it.
	/// </summary>
	public ReadOnlyCollection<string> DomainControllers => new(domainControllers);

	public string DomainName => domainName;

	public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM FunctionalLevel => functionalLevel;

	public ReadOnlyCollection<TrustedRelation> TrustedRelations => trustedRelations;

	public string[] UpnSuffixes => upnSuffixes;

	internal OnPremiseDomainInfrastructureInfo(string domainName, IList<string> domainControllers, IList<TrustedRelation> trustedRelations, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevel, string[] customUpnSuffixes)
	{
		this.domainName = domainName;
		this.functionalLevel = functionalLevel;
		// Copies the caller's list element by element, so later edits to the input list do not
		// change this object.
		this.domainControllers = new string[domainControllers.Count];
		domainControllers.CopyTo(this.domainControllers, 0);
		// Both a null and an empty input end as an empty read-only collection, so TrustedRelations
		// is never null.
		if (!trustedRelations.IsNullOrEmpty())
		{
			TrustedRelation[] relations = new TrustedRelation[trustedRelations.Count];
			trustedRelations.CopyTo(relations, 0);
			this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(relations);
		}
		else
		{
			TrustedRelation[] emptyRelations = new TrustedRelation[0];
			this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(emptyRelations);
		}
		// The custom suffixes keep their order and their duplicates, and the domain name is
		// appended unless one of them already equals it ignoring case. For example, with domain
		// "corp.local" and customs ["Corp.Local", "x.com"] the result stays at those two entries,
		// while with no customs it is ["corp.local"]; customUpnSuffixes must not be null because
		// its Length is read first.
		bool addDomainName = true;
		List<string> suffixes = new List<string>(customUpnSuffixes.Length + 1);
		foreach (string suffix in customUpnSuffixes)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(this.domainName, suffix))
			{
				addDomainName = false;
			}
			suffixes.Add(suffix);
		}
		if (addDomainName)
		{
			suffixes.Add(this.domainName);
		}
		upnSuffixes = suffixes.ToArray();
	}
}
