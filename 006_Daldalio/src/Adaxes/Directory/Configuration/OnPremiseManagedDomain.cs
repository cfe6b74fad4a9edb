/*
 * Represents one managed on-premises domain: its directory facts (NetBIOS name, naming contexts,
 * Exchange presence, infrastructure info) are captured at construction and never change afterward.
 * SetSettings and SetCredential do not mutate the object but return a copy made through the
 * private prototype constructor, with one value overridden. IsRecycleBinEnabled reads the
 * Partitions container through the Adaxes provider, and GetTrustedDomains combines this domain's
 * trusts with its forest's trusts to find operating managed domains reached in a given trust
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Directory.Configuration;

internal class OnPremiseManagedDomain : ManagedDomain
{
	/// <summary>
	/// HRESULT that IsRecycleBinEnabled treats as "attribute not set" and therefore answers false;
	/// any other COM error is rethrown.
	/// </summary>
	private const int E_ADS_PROPERTY_NOT_FOUND = -2147463155;

	private readonly string netbiosName;

	private readonly OnPremiseDomainInfrastructureInfo infrastructureInfo;

	private readonly string configurationNamingContext;

	private readonly string schemaNamingContext;

	private readonly bool exchangeInstalled;

	public OnPremiseManagedDomainSettings Settings => (OnPremiseManagedDomainSettings)base.Settings;

	/// <summary>
	/// Asks the base class for the credential and casts it, so it must be an
	/// OnPremiseDomainCredential.
	/// </summary>
	public NetworkCredential NetworkCredential => ((OnPremiseDomainCredential)GetCredential(true)).NetworkCredential;

	public override DirectoryType DirectoryType => DirectoryType.OnPremise;

	public string NetbiosName => netbiosName;

	public OnPremiseDomainInfrastructureInfo InfrastructureInfo => infrastructureInfo;

	public string ConfigurationNamingContext => configurationNamingContext;

	public string SchemaNamingContext => schemaNamingContext;

	public bool ExchangeInstalled => exchangeInstalled;

	public override string[] UpnSuffixes
	{
		get
		{
			// A domain built from only a name and settings, or from null directory info, has no
			// infrastructure info; it then offers just its own name as the suffix.
			if (infrastructureInfo == null)
			{
				return new string[1] { DefaultUpnSuffix };
			}
			return infrastructureInfo.UpnSuffixes;
		}
	}

	public override string DefaultUpnSuffix => base.Name;

	public OnPremiseManagedDomain(string domainName, OnPremiseManagedDomainSettings settings)
		: base(domainName, settings)
	{
	}

	public OnPremiseManagedDomain(OnPremiseDomainDirectoryInfo directoryInfo, ManagedDomainStatusInfo status, OnPremiseDomainCredential credential, OnPremiseManagedDomainSettings settings)
		: base(directoryInfo, status, credential, settings)
	{
		// With null directory info all directory-derived fields keep their defaults, including a
		// null infrastructureInfo.
		if (directoryInfo != null)
		{
			netbiosName = directoryInfo.NetbiosName;
			infrastructureInfo = directoryInfo.InfrastructureInfo;
			configurationNamingContext = directoryInfo.ConfigNamingContext;
			schemaNamingContext = directoryInfo.SchemaNamingContext;
			exchangeInstalled = directoryInfo.ExchangeInstalled;
		}
	}

	public OnPremiseManagedDomain(OnPremiseManagedDomain prototype)
		: this(prototype, null)
	{
	}

	/// <summary>
	/// Copies every directory-derived field from the prototype; the base constructor applies
	/// whichever settings or credential the overrides carry.
	/// </summary>
	private OnPremiseManagedDomain(OnPremiseManagedDomain prototype, ManagedDomainOverrides overrides)
		: base(prototype, overrides)
	{
		netbiosName = prototype.netbiosName;
		infrastructureInfo = prototype.infrastructureInfo;
		configurationNamingContext = prototype.configurationNamingContext;
		schemaNamingContext = prototype.schemaNamingContext;
		exchangeInstalled = prototype.exchangeInstalled;
	}

	public override DomainConnectionInfoBase CreateConnectionInfo(DomainCredentialBase credential)
	{
		return new OnPremiseDomainConnectionInfo(base.Name, (OnPremiseDomainCredential)credential);
	}

	public override bool IsRecycleBinEnabled()
	{
		// Binds to CN=Partitions in the configuration naming context and loads only
		// msDS-EnabledFeature.
		DN partitionsDn = new DN(ConfigurationNamingContext);
		partitionsDn.AddLeaf("CN=Partitions");
		AdsPath path = new AdsPath("Adaxes:", base.Name, partitionsDn.ToString());
		IADs partitions = AdmObjectBinder.BindToObject(path, null, pipelined: false, new string[] { "msDS-EnabledFeature" });
		object[] enabledFeatures;
		try
		{
			enabledFeatures = (object[])partitions.GetEx("msDS-EnabledFeature");
		}
		catch (COMException ex)
		{
			if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
			{
				throw;
			}
			return false;
		}
		if (enabledFeatures == null || enabledFeatures.Length == 0)
		{
			return false;
		}
		foreach (object feature in enabledFeatures)
		{
			// Each enabled feature is a DN string; the recycle bin counts as enabled when one of
			// them starts with the Recycle Bin Feature RDN, ignoring case.
			if (((string)feature).StartsWith("CN=Recycle Bin Feature,", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	internal override ManagedDomain SetSettings(ManagedDomainSettings newSettings)
	{
		// Returns a new instance and leaves this one unchanged, so holders of the old object still
		// see the old settings.
		return new OnPremiseManagedDomain(this, new ManagedDomainOverrides
		{
			Settings = newSettings
		});
	}

	internal override ManagedDomain SetCredential(DomainCredentialBase credential)
	{
		return new OnPremiseManagedDomain(this, new ManagedDomainOverrides
		{
			Credential = credential
		});
	}

	/// <summary>
	/// A relation qualifies only if its Direction has every flag set in trustDirection. Direct
	/// domain trusts come first, then each operating managed domain of every forest that this
	/// domain's forest trusts in that direction. The dictionary is keyed by domain name ignoring
	/// case, so a domain reached through both paths appears once. infrastructureInfo must be
	/// non-null here because its relations are read directly.
	/// </summary>
	public OnPremiseManagedDomain[] GetTrustedDomains(TrustDirection trustDirection)
	{
		Dictionary<string, OnPremiseManagedDomain> trustedDomains = new Dictionary<string, OnPremiseManagedDomain>(StringComparer.OrdinalIgnoreCase);
		foreach (TrustedRelation trustedRelation in infrastructureInfo.TrustedRelations)
		{
			if ((trustedRelation.Direction & trustDirection) == trustDirection && ManagedDomainServices.TryGetManagedDomain(trustedRelation.TrustPartner, out var trustedDomain) && trustedDomain.Status.IsOperating && !trustedDomains.ContainsKey(trustedDomain.Name))
			{
				trustedDomains.Add(trustedDomain.Name, (OnPremiseManagedDomain)trustedDomain);
			}
		}
		// Forest-level trusts from this domain's own forest expand to all managed domains of the
		// partner forest, not only to the partner's root domain.
		foreach (TrustedRelation forestRelation in ((OnPremiseManagedForest)ManagedDomainServices.GetManagedForest(ForestName)).InfrastructureInfo.TrustedRelations)
		{
			if ((forestRelation.Direction & trustDirection) != trustDirection || !ManagedDomainServices.TryGetManagedForest(forestRelation.TrustPartner, out var trustedForest))
			{
				continue;
			}
			var managedDomains = trustedForest.ManagedDomains;
			foreach (ManagedDomain managedDomain in managedDomains)
			{
				if (managedDomain.Status.IsOperating && !trustedDomains.ContainsKey(managedDomain.Name))
				{
					trustedDomains.Add(managedDomain.Name, (OnPremiseManagedDomain)managedDomain);
				}
			}
		}
		return trustedDomains.Values.ToArray();
	}
}
