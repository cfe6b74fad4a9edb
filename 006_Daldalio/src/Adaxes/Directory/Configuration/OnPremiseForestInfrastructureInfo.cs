/*
 * Holds a snapshot of an on-premises forest's name, domain names, functional level and trust
 * relations. Like the domain counterpart, its constructor copies the input lists so that later
 * changes to them do not affect this object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration;

internal class OnPremiseForestInfrastructureInfo
{
	private readonly string forestName;

	private readonly string[] domainNames;

	private readonly ADM_FOREST_FUNCTIONAL_LEVEL_ENUM functionalLevel;

	private readonly ReadOnlyCollection<TrustedRelation> trustedRelations;

	public string ForestName => forestName;

	/// <summary>
	/// Builds a fresh read-only wrapper on every access, so callers cannot modify the stored domain
	/// names.
	/// </summary>
	public ReadOnlyCollection<string> DomainNames => new(domainNames);

	public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM FunctionalLevel => functionalLevel;

	public ReadOnlyCollection<TrustedRelation> TrustedRelations => trustedRelations;

	internal OnPremiseForestInfrastructureInfo(string forestName, IList<string> domainNames, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM functionalLevel, IList<TrustedRelation> trustedRelations)
	{
		this.forestName = forestName;
		// The domain names are copied into an array owned by this object.
		this.domainNames = new string[domainNames.Count];
		domainNames.CopyTo(this.domainNames, 0);
		this.functionalLevel = functionalLevel;
		// A null or empty input becomes an empty read-only collection, which lets callers
		// enumerate TrustedRelations without a null check.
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
	}
}
