/*
 * Serves as the base for directory objects whose msDS-Behavior-Version change has to be written on
 * one particular domain controller. When a write includes that attribute, ModifyObject finds the
 * DNS name of the controller that the object's fSMORoleOwner value points to. If that is not the
 * server the object is bound to, the attribute is pulled out of the batch, the other changes are
 * written as usual, and the attribute is then written on its own on that controller. The class
 * also reads, from the configuration partition, the level each listed domain controller supports.
 * This tells callers whether the current functional level can be raised and which controllers hold
 * it back.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Winterop = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Base class for objects which msDS-Behavior-Version attribute should be updated on some DCs.
	/// </summary>
	public abstract class AdmUpdateBehaviorVersionAwareObject: AdmContainer
	{
        /// <summary>
        /// Result of GetRaiseFunctionalLevelInfo: whether the current level already equals the
        /// highest level any DC supports, the level it reports, and the DCs listed as holding the
        /// level back.
        /// </summary>
        internal class RaiseFunctionalLevelInfo
        {
            private bool isAtHighestFunctionalLevel;
            private List<string> notAppropriateDCs;
            private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxSupportedFunctionalLevel;

            public RaiseFunctionalLevelInfo(bool isAtHighestFunctionalLevel, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxSupportedFunctionalLevel)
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

        /// <summary>
        /// Collects, for each server object, its host name and the level read from its nTDSDSA
        /// child; an entry is used only when both were found.
        /// </summary>
        private class DCInfo
        {
            public string DnsHostName;

            public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM? MaxSupportedLevel;
        }

        /// <summary>
        /// Win32 error code that is turned into the HRESULT of the exceptions raised when the
        /// attribute cannot be written on the chosen DC.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;


		/// <summary>
		/// Creates new instance of <see cref="AdmUpdateBehaviorVersionAwareObject"/> class.
		/// </summary>
		protected AdmUpdateBehaviorVersionAwareObject() : base() {}
		/// <summary>
		/// Creates new instance of <see cref="AdmUpdateBehaviorVersionAwareObject"/> class.
		/// </summary>
		protected AdmUpdateBehaviorVersionAwareObject(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry) { }

		/// <summary>
		/// Updates properties of native object, represented by this instance.
		/// </summary>
		/// <param name="writePropertiesContext">Context which contains all changes entries which should be applied to native object.</param>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
				throw new ArgumentNullException("writePropertiesContext");

			// Stays non-null only when the attribute has to be written on a different DC after the
			// main write.
			string dcCapableToUpdateHostName = null;
			if (writePropertiesContext.PropertiesToWrite.ContainsKey("msDS-Behavior-Version"))
			{
				dcCapableToUpdateHostName = GetDomainControllerCapableUpdateDnsName();
				// Host names compare case-insensitively. If the role holder is the bound server,
				// the attribute stays in the batch and is written by the normal path.
				if (!StringComparer.OrdinalIgnoreCase.Equals(dcCapableToUpdateHostName, ObjectInfo.Path.Server))
				{
					// Removed before base.ModifyObject so the bound server never receives this
					// change; it is sent to the role holder afterwards.
					writePropertiesContext.PropertiesToWrite.Remove("msDS-Behavior-Version");
				}
				else
				{
					dcCapableToUpdateHostName = null;
				}
			}

			base.ModifyObject(writePropertiesContext);

			// Runs only after the other changes have been committed, so if base.ModifyObject
			// throws, the attribute is written nowhere.
			if (dcCapableToUpdateHostName != null)
			{
				UpdateMsDsBehaviorVersion(dcCapableToUpdateHostName);
			}
		}


        /// <summary>
        /// Compares the current level with the levels supported by the DCs behind the given NTDS
        /// settings DNs. Comparisons use the enum's underlying values.
        /// </summary>
        internal RaiseFunctionalLevelInfo GetRaiseFunctionalLevelInfo(string[] ntdsObjectsDNs, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM currentFunctionalLevel)
        {
            Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> dcMaxSupportedLevelMap = GetDC2MaxSupportedLevelMap(ntdsObjectsDNs);

            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM minFunctionalLevel = ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;
            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxFunctionalLevel = ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;

            // After this loop minFunctionalLevel holds the highest level any DC supports (never
            // below 2000NATIVE) and maxFunctionalLevel the lowest (never above 2025). With no DCs,
            // both keep their starting values.
            foreach (KeyValuePair<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> entry in dcMaxSupportedLevelMap)
            {
                if (entry.Value > minFunctionalLevel)
                {
                    minFunctionalLevel = entry.Value;
                }
                if (entry.Value < maxFunctionalLevel)
                {
                    maxFunctionalLevel = entry.Value;
                }
            }

            // Example with DCs supporting levels L1 < L2: a current level of L2 is reported as
            // highest. A current level of L1 keeps L1 and lists every DC that supports only L1.
            // Any other current level reports not-highest with L1. If every DC supports the
            // current level and nothing higher, this first branch wins.
            if (currentFunctionalLevel == minFunctionalLevel)
            {
                return new RaiseFunctionalLevelInfo(true, currentFunctionalLevel);
            }
            else if (currentFunctionalLevel == maxFunctionalLevel)
            {
                RaiseFunctionalLevelInfo info = new RaiseFunctionalLevelInfo(false, currentFunctionalLevel);
                foreach (KeyValuePair<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> entry in dcMaxSupportedLevelMap)
                {
                    if (entry.Value == maxFunctionalLevel)
                    {
                        info.NotAppropriateDCs.Add(entry.Key);
                    }
                }

                return info;
            }
            else
            {
                return new RaiseFunctionalLevelInfo(false, maxFunctionalLevel);
            }
        }

        /// <summary>
        /// Maps the DNS host name of each DC to the level it supports, using a single subtree
        /// search of the configuration partition on the bound server.
        /// </summary>
        private Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> GetDC2MaxSupportedLevelMap(string[] ntdsObjectsDNs)
        {
            Dictionary<DN, DCInfo> serverDN2Info = new Dictionary<DN, DCInfo>(ntdsObjectsDNs.Length);

            System.Text.StringBuilder serversSearchFilter = new System.Text.StringBuilder();
            serversSearchFilter.Append("(|");
            // Both the NTDS settings DN and its parent server DN go into the OR filter, so one
            // search returns the server object (with dnsHostName) and the nTDSDSA object (with
            // msDS-Behavior-Version). A further NTDS DN under an already seen server is skipped
            // entirely, including its filter term.
            foreach (string ntdsObjectDN in ntdsObjectsDNs)
            {
                try
                {
                    DN serverDN = new DN(ntdsObjectDN).Parent;
                    if (serverDN2Info.ContainsKey(serverDN))
                    {
                        continue;
                    }

                    serverDN2Info.Add(serverDN, new DCInfo());

                    serversSearchFilter.Append(FilterBuilder.Create("distinguishedName", ntdsObjectDN));
                    serversSearchFilter.Append(FilterBuilder.Create("distinguishedName", serverDN.ToString()));
                }
                catch (InvalidDNException) //this should never happen as we have got these DN from server itself
                {
                }
            }

            serversSearchFilter.Append(")");

            Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM> result = new Dictionary<string, ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM>(StringComparer.OrdinalIgnoreCase);
            // When no DN could be parsed, the empty map is returned without searching.
            if (serverDN2Info.Count == 0)
            {
                return result;
            }

            // The configuration naming context comes from the RootDSE of the server this object is
            // bound to.
            NtdsServerInfo rootDseServerInfo = ServerInfoFactory.GetServerInfo(ObjectInfo.Path.Server);
            AdsPath configurationPartitionPath = new AdsPath(ObjectInfo.Path.Server, rootDseServerInfo.RootDse.ConfigurationNamingContext);

            DirectorySearcher searcher = new DirectorySearcher(null, false);
            searcher.SearchParameters.BaseObjectPath = configurationPartitionPath;
            searcher.SearchParameters.Filter = serversSearchFilter.ToString();
            searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(configurationPartitionPath);
            searcher.SearchParameters.PropertiesToLoad.AddRange(new string[] {
																	"dnsHostName",
																	"msDS-Behavior-Version",
																	"objectClass"
																});
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            foreach (AdmSearchResult searchResult in searcher)
            {
                DN entryDN = new DN(searchResult.AdsPath.DN);

                // Server objects supply the host name and are looked up by their own DN.
                if (StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "server"))
                {
                    if (searchResult.Properties.Contains("dnsHostName"))
                    {
                        DCInfo dcInfo;
                        if (serverDN2Info.TryGetValue(entryDN, out dcInfo))
                        {
                            AdmSearchResultProperty dnsHostNameProperty = searchResult.Properties["dnsHostName"];
                            if (dnsHostNameProperty.Values.Count != 0)
                            {
                                dcInfo.DnsHostName = (string)dnsHostNameProperty.Values[0];
                            }
                        }
                    }
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "nTDSDSA"))
                {
                    DCInfo dcInfo;
                    // nTDSDSA objects are matched to their DCInfo through their parent DN, the
                    // server object.
                    if (serverDN2Info.TryGetValue(entryDN.Parent, out dcInfo))
                    {
                        MsDsBehaviorVersion dcMaxSupportedLevel;
                        // A missing or empty msDS-Behavior-Version counts as Windows2000.
                        if (!searchResult.Properties.Contains("msDS-Behavior-Version"))
                        {
                            dcMaxSupportedLevel = MsDsBehaviorVersion.Windows2000;
                        }
                        else
                        {
                            AdmSearchResultProperty dcBehaviorLevelProperty = searchResult.Properties["msDS-Behavior-Version"];
                            if (dcBehaviorLevelProperty.Values.Count == 0)
                            {
                                dcMaxSupportedLevel = MsDsBehaviorVersion.Windows2000;
                            }
                            else
                            {
                                dcMaxSupportedLevel = (MsDsBehaviorVersion)dcBehaviorLevelProperty.Values[0];
                            }
                        }

                        dcInfo.MaxSupportedLevel = MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel(dcMaxSupportedLevel);
                    }
                }
            }

            // Only servers for which both values were found are returned, and if two servers share
            // a host name, the first one enumerated is kept.
            foreach (KeyValuePair<DN, DCInfo> entry in serverDN2Info)
            {
                if (entry.Value.DnsHostName != null && entry.Value.MaxSupportedLevel != null)
                {
                    if (!result.ContainsKey(entry.Value.DnsHostName))
                    {
                        result.Add(entry.Value.DnsHostName, entry.Value.MaxSupportedLevel.Value);
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Writes the pending msDS-Behavior-Version entry on the given DC by binding to the same DN
		/// there, using the caller's client context.
		/// </summary>
		private void UpdateMsDsBehaviorVersion(string dcCapableToUpdateHostName)
		{
			if (!PropertyList.ContainsEntry("msDS-Behavior-Version"))
				return;

            AdsPropertyEntry adsEntry = PropertyList.GetEntryWithoutCloning("msDS-Behavior-Version");
            // An entry whose ControlCode is 0 is not sent.
            if (adsEntry.ControlCode == 0)
            {
                return;
            }

			try
			{
				IADs adsObject = (IADs)AdmObjectBinder.BindToObject(new AdsPath(dcCapableToUpdateHostName, ObjectInfo.Path.DN), ObjectInfo.ClientContext, false);
				((IADsPropertyList)adsObject).PutPropertyItem((object)adsEntry);
				adsObject.SetInfo();
			}
			catch (COMException ex)
			{
				// Subclasses may supply a clearer message. A null message rethrows the original
				// exception unchanged; otherwise the original is wrapped with
				// ErrorDsUnwillingToPerform and kept as the inner exception.
				string friendlyErrorMessage = GetUpdateMsdsBehaviorVersionErrorMessage(ex, dcCapableToUpdateHostName);
				if (friendlyErrorMessage == null)
					throw;

				throw new DirectoryComException(friendlyErrorMessage, ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex);
			}
		}

		/// <summary>
		/// Gets error message which could more clearly describe error which occurred during updating msDS-Behavior-Version attribute.
		/// </summary>
		protected abstract string GetUpdateMsdsBehaviorVersionErrorMessage(COMException exception, string domainControllerDnsName);

		/// <summary>
		/// Gets DNS name of the domain controller holding the FSMO role, where value of msDS-Behavior-Version attribute should be updated at first,
		/// when new value is set.
		/// </summary>
		private string GetDomainControllerCapableUpdateDnsName()
		{
			try
			{
				// fSMORoleOwner is loaded explicitly before Get reads it. Its value is the DN of
				// an NTDS settings object, whose parent is the server object that carries
				// dnsHostName.
				GetInfoEx(new object[] { "fSMORoleOwner" }, 0);

				DN ntdsSettingsDN = new DN((string)Get("fSMORoleOwner"));
				// Bound on the same server as this object, with a null client context.
				IADs adsObject = (IADs)AdmObjectBinder.BindToObject(new AdsPath(ObjectInfo.Path.Server, ntdsSettingsDN.Parent.ToString()), null, false);

				return (string)adsObject.Get("dnsHostName");
			}
			catch (COMException ex)
			{
				// Any COM failure while locating the DC is reported as unwilling-to-perform, with
				// the attribute name in the message. Exceptions of other types pass through
				// unchanged.
				throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorDetermineDCUpdateTemplate, "msDS-Behavior-Version"),
					ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex);
			}
		}
	}
}
