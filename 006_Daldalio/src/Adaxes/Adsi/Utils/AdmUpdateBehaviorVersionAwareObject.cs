/*
 * Routes writes of msDS-Behavior-Version to the domain controller named by the object's
 * fSMORoleOwner, and judges whether a domain or forest functional level can be raised.
 * ModifyObject finds the role owner's DNS name; if it differs from the bound server, the attribute
 * is dropped from the normal write and written afterwards by binding to the role owner.
 * GetRaiseFunctionalLevelInfo resolves the listed NTDS objects' DCs in one configuration-partition
 * search, maps each DC's DNS host name to the highest level it supports, and compares the current
 * level with the lowest and highest of those levels. Subclasses supply the error text for a failed
 * role-owner write.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// This class updates "msDS-Behavior-Version" attribute of certain objects
	/// by directly connecting to an appropriate DC denoted by fSMORoleOwner.
	/// </summary>
	public abstract class AdmUpdateBehaviorVersionAwareObject : AdmContainer
	{
		/// <summary>
		/// Win32 code that is turned into an HRESULT for the DirectoryComException thrown when the
		/// role owner can't be found or written.
		/// </summary>
		private const int ErrorDsUnwillingToPerform = 8245;

		#region Ctors

		protected AdmUpdateBehaviorVersionAwareObject()
		{
		}

		protected AdmUpdateBehaviorVersionAwareObject(
			AdmObjectInfo objectInfo,
			AdmSearchResult entry
		) : base(objectInfo, entry)
		{
		}
		#endregion

		#region AdmObject implementation

		protected override void ModifyObject(
			WritePropertiesContext writePropertiesContext
		)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			string domainControllerCapableDnsName = null;
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(
					"msDS-Behavior-Version"
				))
			{
				domainControllerCapableDnsName = GetDomainControllerCapableUpdateDnsName();
				var stringComparer = StringComparer.OrdinalIgnoreCase;
				// DNS names are compared case-insensitively; when the bound server already is the
				// role owner, the normal write handles the attribute.
				if (!stringComparer.Equals(domainControllerCapableDnsName, ObjectInfo.Path.Server))
				{
					// Only PropertiesToWrite loses the entry; the pending value stays in
					// PropertyList, where UpdateMsDsBehaviorVersion reads it after the base write.
					writePropertiesContext.PropertiesToWrite.Remove("msDS-Behavior-Version");
				}
				else
				{
					// No need to re-write msDS-Behavior-Version by hand.
					domainControllerCapableDnsName = null;
				}
			}

			base.ModifyObject(writePropertiesContext);

			if (domainControllerCapableDnsName != null)
			{
				UpdateMsDsBehaviorVersion(domainControllerCapableDnsName);
			}
		}
		#endregion

		/// <summary>
		/// Determines if forest or domain functional level can be raised.
		/// Throws if specified DCs have not been found.
		/// </summary>
		/// <param name="ntdsObjectsDNs"></param>
		/// <param name="currentFunctionalLevel"></param>
		/// <returns></returns>
		internal RaiseFunctionalLevelInfo GetRaiseFunctionalLevelInfo(string[] ntdsObjectsDNs,
			ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM currentFunctionalLevel)
		{
			// exclusive
			var maxLevel = ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED;
			// These start values are inverted bounds (the lowest and the highest level a DC can
			// report), so the first DC value replaces each.
			var minLevel = ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;

			Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> dc2MaxSupportedLevelMap = GetDc2MaxSupportedLevelMap(ntdsObjectsDNs);
			foreach (var kvp in dc2MaxSupportedLevelMap)
			{
				if (kvp.Value > maxLevel)
				{
					maxLevel = kvp.Value;
				}
				if (kvp.Value < minLevel)
				{
					minLevel = kvp.Value;
				}
			}

			// The highest level is checked first, so when every DC reports the current level, the
			// result is "already highest" rather than a list of DCs. With no resolved DCs the
			// start values remain, and the current level is compared with those.
			if (currentFunctionalLevel == maxLevel)
			{
				return new RaiseFunctionalLevelInfo(true, currentFunctionalLevel);
			}
			// Example: DCs report 2016, 2016 and 2012 R2, and the current level is 2012 R2. The
			// current level equals the lowest level, so raising is refused and the DCs at 2012 R2
			// are listed as the ones holding it back.
			if (currentFunctionalLevel == minLevel)
			{
				var result = new RaiseFunctionalLevelInfo(false, currentFunctionalLevel);
				foreach (var kvp in dc2MaxSupportedLevelMap)
				{
					if (kvp.Value == minLevel)
					{
						result.NotAppropriateDCs.Add(kvp.Key);
					}
				}
				return result;
			}

			// The current level lies between the lowest and highest DC levels, so no DC is listed
			// and the lowest level is reported.
			return new RaiseFunctionalLevelInfo(false, minLevel);
		}

		private Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> GetDc2MaxSupportedLevelMap(string[] ntdsObjectsDNs)
		{
			// Keyed by the server object's DN, which is the parent of the NTDS settings object.
			// Several NTDS DNs under one server collapse into one entry.
			var dc2MaxSupportedLevelMap = new Dictionary<DN, DcInfo>(ntdsObjectsDNs.Length);
			var filterList = new List<string>(ntdsObjectsDNs.Length * 2);

			foreach (var ntdsObjectDN in ntdsObjectsDNs)
			{
				try
				{
					DN ntdsServerDN = new DN(ntdsObjectDN).Parent;

					if (dc2MaxSupportedLevelMap.ContainsKey(ntdsServerDN))
					{
						continue;
					}
					dc2MaxSupportedLevelMap.Add(ntdsServerDN, new DcInfo());
					filterList.Add(ntdsObjectDN);
					// Both DNs go into one filter, so a single search returns the server objects
					// (for dnsHostName) and the nTDSDSA objects (for msDS-Behavior-Version).
					filterList.Add(ntdsServerDN.ToString());
				}
				catch (InvalidDNException)
				{
					// Error should already have been collected
				}
			}

			var result = new Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM>(StringComparer.OrdinalIgnoreCase);

			if (dc2MaxSupportedLevelMap.Count == 0)
			{
				return result;
			}

			// We still need to get 'Max-Supported-Level'. Get the info from config.
			NtdsServerInfo serverInfo = ServerInfoFactory.GetOnPremiseServerInfo(ObjectInfo.Path.Server);
			foreach (var searchResult in DirectorySearcherBuilder
				.Default(new AdsPath(ObjectInfo.Path.Server, serverInfo.RootDse.ConfigurationNamingContext))
				.AddPropertiesToLoad(
					"dnsHostName",
					"msDS-Behavior-Version",
					"objectClass")
				.Criteria(Directory.Criteria.Criteria.Create("distinguishedName", filterList, "*"))
				.Build())
			{
				// Results arrive in no fixed order, so each kind fills its half of the shared
				// DcInfo independently.
				DN searchResultDn = new DN(searchResult.AdsPath.DN);

				if (StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "server"))
				{
					// Process DNS name
					DcInfo dcInfo;
					if (searchResult.Properties.Contains("dnsHostName")
						&& dc2MaxSupportedLevelMap.TryGetValue(searchResultDn, out dcInfo))
					{
						AdmSearchResultProperty dnsHostNameProp = searchResult.Properties["dnsHostName"];
						if (dnsHostNameProp.Values.Count > 0)
						{
							dcInfo.DnsHostName = (string)dnsHostNameProp.Values[0];
						}
					}
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "nTDSDSA"))
				{
					// Process msDS-Behavior-Version
					DcInfo dcInfo;
					// An nTDSDSA result is matched through its parent DN, which is the key used
					// when the map was built.
					if (dc2MaxSupportedLevelMap.TryGetValue(searchResultDn.Parent, out dcInfo))
					{
						MsDsBehaviorVersion msDsBehaviorVersion;
						if (!searchResult.Properties.Contains("msDS-Behavior-Version"))
						{
							// A missing or empty msDS-Behavior-Version is read as Windows 2000.
							msDsBehaviorVersion = MsDsBehaviorVersion.Windows2000;
						}
						else
						{
							AdmSearchResultProperty msDsBehaviorVersionProp = searchResult.Properties["msDS-Behavior-Version"];
							if (msDsBehaviorVersionProp.Values.Count == 0)
							{
								msDsBehaviorVersion = MsDsBehaviorVersion.Windows2000;
							}
							else
							{
								msDsBehaviorVersion = (MsDsBehaviorVersion)msDsBehaviorVersionProp.Values[0];
							}
						}
						dcInfo.MaxSupportedLevel = MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel(msDsBehaviorVersion);
					}
				}
			}

			// Find for each DC maximum supported DFL/FFL
			foreach (var kvp in dc2MaxSupportedLevelMap)
			{
				// A DC is left out unless both its DNS name and its level were found. If two
				// servers share a DNS name, the first one seen is kept.
				if (kvp.Value.DnsHostName != null && kvp.Value.MaxSupportedLevel.HasValue)
				{
					if (!result.ContainsKey(kvp.Value.DnsHostName))
					{
						result.Add(kvp.Value.DnsHostName, kvp.Value.MaxSupportedLevel.Value);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Filled in by two separate search results; a null level means no nTDSDSA result was
		/// matched.
		/// </summary>
		private class DcInfo
		{
			public string DnsHostName;

			public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM? MaxSupportedLevel;	
		}

		internal class RaiseFunctionalLevelInfo
		{
			private readonly bool isAtHighestFunctionalLevel;
			private readonly List<string> notAppropriateDCs;
			private readonly ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxSupportedFunctionalLevel;

			/// <summary>
			/// NotAppropriateDCs starts empty and is filled only when the current level equals the
			/// lowest DC level.
			/// </summary>
			public RaiseFunctionalLevelInfo(
				bool isAtHighestFunctionalLevel,
				ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxSupportedFunctionalLevel)
			{
				this.isAtHighestFunctionalLevel = isAtHighestFunctionalLevel;
				this.notAppropriateDCs = new List<string>();
				this.maxSupportedFunctionalLevel = maxSupportedFunctionalLevel;
			}

			public bool IsAtHighestFunctionalLevel
			{
				get { return isAtHighestFunctionalLevel; }
			}

			public List<string> NotAppropriateDCs
			{
				get { return notAppropriateDCs; }
			}

			public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM MaxSupportedFunctionalLevel
			{
				get { return maxSupportedFunctionalLevel; }
			}
		}

		#region Private

		private void UpdateMsDsBehaviorVersion(string dcCapableToUpdateHostName)
		{
			if (!PropertyList.ContainsEntry("msDS-Behavior-Version"))
			{
				return;
			}

			AdsPropertyEntry entry = PropertyList.GetEntryWithoutCloning("msDS-Behavior-Version");

			// An entry whose control code is 0 is not written.
			if (entry.ControlCode == 0)
			{
				return;
			}

			try
			{
				// Binds to the same DN on the role-owner DC; SetInfo commits the single entry put
				// into that object's property cache.
				var iads = (Interop.Adsi.IADs)AdmObjectBinder.BindToObject(
					new AdsPath(dcCapableToUpdateHostName, ObjectInfo.Path.DN),
					ObjectInfo.ClientContext, false, null);
				((Interop.Adsi.Cache.IADsPropertyList)iads).PutPropertyItem(entry);
				iads.SetInfo();
			}
			catch (COMException e)
			{
				// Converts some messages not to confuse a user
				string errorMessage = GetUpdateMsdsBehaviorVersionErrorMessage(e, dcCapableToUpdateHostName);

				// When the subclass returns no replacement message, the original COM error is
				// rethrown unchanged.
				if (errorMessage == null)
				{
					throw;
				}

				throw new DirectoryComException(errorMessage, Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform), e);
			}
		}

		protected abstract string GetUpdateMsdsBehaviorVersionErrorMessage(COMException exception, string domainControllerDnsName);

		#region Helpers
		private string GetDomainControllerCapableUpdateDnsName()
		{
			try
			{
				// GetInfoEx loads fSMORoleOwner from the directory before Get reads it. The value
				// is the DN of the role owner's NTDS settings object, whose parent is the server
				// object that carries dnsHostName.
				GetInfoEx(new object[] { "fSMORoleOwner" }, 0);

				DN ntdsDsaDn = new DN((string)Get("fSMORoleOwner"));
				DN serverDn = ntdsDsaDn.Parent;

				var server = (Interop.Adsi.IADs)AdmObjectBinder.BindToObject(
					new AdsPath(ObjectInfo.Path.Server, serverDn.ToString()),
					null, false, null);

				return (string)server.Get("dnsHostName");
			}
			catch (COMException e)
			{
				String message = ExceptionHelper.FormatMessage(AdsiStrings.ErrorDetermineDCUpdateTemplate, "msDS-Behavior-Version");
				// Every COM failure in the lookup is rethrown with the same unwilling-to-perform
				// code, and the original error is kept as the inner exception.
				throw new DirectoryComException(message, Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform), e);
			}
		}
		#endregion
		#endregion
	}
}
