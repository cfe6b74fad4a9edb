/*
 * Exposes the forest-wide cross-reference container, reading and writing the forest functional
 * level and deciding whether that level can be raised. The level property goes through
 * AdmCrossRefContainerHelper, which reads the RootDSE forest functionality of the bound server and
 * writes msDS-Behavior-Version. CanRaiseForestFunctionalLevel binds the configuration naming
 * context and takes its masteredBy DNs. It converts the current forest level to its domain
 * counterpart and passes both to GetRaiseFunctionalLevelInfo, then, unless already at the highest
 * level, checks the operating managed domains for mixed or interim levels before reporting a
 * maximum. A pipelined counterpart is created through CreatePipelinedObject, and failures while
 * changing msDS-Behavior-Version get forest-specific messages.
 */
#nullable disable

using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents the container of cross-reference objects of a forest.
    /// </summary>
    [DirectoryObjectType("crossRefContainer")]
    public class AdmCrossRefContainer
        : AdmUpdateBehaviorVersionAwareObject, IAdmCrossRefContainer, IAdmTop, IADs
    {
        // Must be non-null
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmCrossRefContainerPipelined),
            typeof(IAdmCrossRefContainer));

        //--------------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <c>AdmCrossRefContainer</c> class.
        /// </summary>
        /// <param name="objectInfo">The information about the object being created and bound.</param>
        /// <param name="entry">Additional object characteristics (can be <c>null</c>).</param>
        public AdmCrossRefContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>AdmCrossRefContainer</c> class.
        /// </summary>
        public AdmCrossRefContainer()
        {
        }

        //--------------------------------------------------------------------------------
        // IAdmCrossRefContainer members

        #region IAdmCrossRefContainer members

        /// <summary>
        /// Retrieves the forest functional level.
        /// </summary>
        public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestFunctionalLevel
        {
            get
            {
                return AdmCrossRefContainerHelper.GetForestFunctionalLevel(this);
            }
            set
            {
                AdmCrossRefContainerHelper.SetForestFunctionalLevel(this, value);
            }
        }

        /// <summary>
        /// Determines whether the forest functional level can be raised.
        /// </summary>
        /// <param name="maxLevelArg">The highest forest functional level that can be set.</param>
        /// <param name="notAppropriateDCs">Domain controllers that prevent raising the level.</param>
        /// <param name="ntMixedModeDomains">Domains in mixed mode.</param>
        /// <param name="win2003InterimDomains">Domains at the Windows Server 2003 interim level.</param>
        /// <returns><c>true</c> if the level can be raised; otherwise, <c>false</c>.</returns>
        public bool CanRaiseForestFunctionalLevel(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM maxLevelArg,
            out object notAppropriateDCs, out object ntMixedModeDomains,
            out object win2003InterimDomains)
        {
            // Server information comes from the server named in this object's own path, so the
            // configuration partition below is read from that same server.
            var serverInfo = ServerInfoFactory.GetOnPremiseServerInfo(ObjectInfo.Path.Server);

            // The path combines that server with the RootDSE configuration naming context; the
            // bind passes a null client context and no preloaded property names.
            IAdmObject configObject = AdmObjectBinder.BindToObject(
                new AdsPath(ObjectInfo.Path.Server, serverInfo.RootDse.ConfigurationNamingContext),
                null, false, null);
            // GetEx returns masteredBy as a multi-valued result, and AdsiConvert.ToArray turns it
            // into DN strings that, with the domain level below, feed GetRaiseFunctionalLevelInfo.
            object masteredByObj = ((IADs)configObject).GetEx("masteredBy");
            string[] masteredByDomainDNs = AdsiConvert.ToArray<string>(masteredByObj);

            // The current level is read through the property getter, which goes through the helper
            // to the RootDSE of this object's server.
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM currentForestFunctionalLevel = ForestFunctionalLevel;

            // Forest levels are compared in domain terms. An unmapped forest level makes
            // GetCorrespondedDomainFunctionalLevel throw ArgumentOutOfRangeException before any
            // domain is examined.
            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM currentDomainFunctionalLevel
                = GetCorrespondedDomainFunctionalLevel(currentForestFunctionalLevel);

            RaiseFunctionalLevelInfo info =
                GetRaiseFunctionalLevelInfo(masteredByDomainDNs, currentDomainFunctionalLevel);

            // Already at the highest level: maxLevelArg echoes the current level, all three lists
            // are empty arrays rather than null, and no domain scan is done.
            if (info.IsAtHighestFunctionalLevel)
            {
                maxLevelArg = currentForestFunctionalLevel;
                notAppropriateDCs = Array.Empty<string>();
                ntMixedModeDomains = Array.Empty<string>();
                win2003InterimDomains = Array.Empty<string>();

                return false;
            }

            // The managed forest is resolved from the domain of the configuration object's DN, so
            // the scans below cover that forest's managed domains.
            ManagedForest managedForest =
                ManagedDomainServices.GetManagedForest(
                    AdsiHelper.GetObjectDomain(configObject.ObjectInfo.DN));

            // These are two separate scans, and each one binds every operating domain again. A
            // domain at neither level produces no entry in either list.
            string[] ntMixedDomains = GetDomainsInSpecifiedMode(managedForest,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED);

            string[] win2003MixedDomains = GetDomainsInSpecifiedMode(managedForest,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.
                    ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM);

            // Any blocker (an unsuitable DC, a 2000 mixed domain or a 2003 interim domain) returns
            // false with maxLevelArg left at the current level. All three lists are returned as
            // found, some possibly empty, so a caller can report every reason at once.
            if (info.NotAppropriateDCs.Count > 0 || ntMixedDomains.Length > 0
                || win2003MixedDomains.Length > 0)
            {
                maxLevelArg = currentForestFunctionalLevel;
                notAppropriateDCs = info.NotAppropriateDCs.ToArray();
                ntMixedModeDomains = ntMixedDomains;
                win2003InterimDomains = win2003MixedDomains;

                return false;
            }

            // Maps the highest domain level the DCs support to a forest level. Both 2000 mixed and
            // 2000 native give forest 2000, each other listed level maps to its same-named forest
            // level, and any unlisted value falls back to 2025. Example: a
            // MaxSupportedFunctionalLevel of 2012R2 yields ADM_FOREST_FUNCTIONAL_LEVEL_2012R2.
            maxLevelArg = info.MaxSupportedFunctionalLevel switch
            {
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008R2,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012R2,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016,
                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025
                    => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025,
                _ => ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025,
            };

            // Every returning path fills all three out values with non-null arrays; here they are
            // empty because nothing blocks the raise.
            notAppropriateDCs = Array.Empty<string>();
            ntMixedModeDomains = Array.Empty<string>();
            win2003InterimDomains = Array.Empty<string>();

            return true;
        }

        #endregion IAdmCrossRefContainer members

        //--------------------------------------------------------------------------------

        #region Base AdmObject overrides

        /// <summary>
        /// Gets the information about the real object registered in the schema.
        /// </summary>
        public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

        /// <summary>
        /// Creates the pipelined counterpart.
        /// </summary>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // The pipelined wrapper keeps this instance and forwards CanRaiseForestFunctionalLevel
            // to it. It computes ForestFunctionalLevel itself through the same helper.
            return new AdmCrossRefContainerPipelined(this);
        }

        /// <summary>
        /// Gets message for the COM exception occurred on trying to change
        /// msDS-Behavior-Version property.
        /// </summary>
        /// <param name="exception">The COM exception that occurred.</param>
        /// <param name="domainControllerDnsName">
        /// DNS name of the domain controller with a changed value.
        /// </param>
        /// <returns>The error message; <c>null</c> if no overriden message should be given.</returns>
        protected override string GetUpdateMsdsBehaviorVersionErrorMessage(
            COMException exception, string domainControllerDnsName)
        {
            ExceptionHelper.ThrowIfNull(exception, nameof(exception));

            // InvalidDomainException is tested first, so it takes precedence even if its error
            // code also matches one of the two codes below.
            if (exception is InvalidDomainException)
            {
                return ExceptionHelper.FormatMessage(
                    AdsiStrings.ErrorRaiseForestLevelDomainNotManagedTemplate,
                        domainControllerDnsName);
            }
            else if (exception.ErrorCode == ComHresult.FromWin32(8207)
                || exception.ErrorCode == ComHresult.FromWin32(8250))
            {
                return ExceptionHelper.FormatMessage(
                    AdsiStrings.ErrorRaiseForestLevelServerDownTemplate,
                        domainControllerDnsName);
            }

            return null;
        }

        #endregion Base AdmObject overrides

        //--------------------------------------------------------------------------------

        #region Helpers

        private static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM GetCorrespondedDomainFunctionalLevel(
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestFunctionalLevel)
        {
            // Forest 2000 pairs with domain 2000 native, not mixed, and 2003 interim and every
            // later level pair with the same-named domain level. Example:
            // ADM_FOREST_FUNCTIONAL_LEVEL_2008R2 returns ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2.
            switch (forestFunctionalLevel)
            {
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.
                    ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2003;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2008;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008R2:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2012;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012R2:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
                        .ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.
                        ADM_DOMAIN_FUNCTIONAL_LEVEL_2016;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025:
                    return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.
                        ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;

                // Any forest level not listed above ends CanRaiseForestFunctionalLevel with this
                // exception.
                default:
                    throw new ArgumentOutOfRangeException(nameof(forestFunctionalLevel));
            }
        }

        /// <summary>
        /// Returns the names of operating managed domains whose functional level equals
        /// desiredLevel, or an empty array if none match.
        /// </summary>
        private static string[] GetDomainsInSpecifiedMode(ManagedForest managedForest,
            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM desiredLevel)
        {
            var domainNames = new System.Collections.Generic.List<string>();

            foreach (ManagedDomain domain in managedForest.ManagedDomains)
            {
                // Domains that are not operating are skipped without binding, so they never appear
                // in the result even when their level would match.
                if (!domain.Status.IsOperating) { continue; }

                AdsPath domainPath =
                    new AdsPath(domain.Name, domain.DefaultNamingContext);

                // Binds each domain's default naming context with the domain name as server,
                // requesting msDS-Behavior-Version and nTMixedDomain at bind time. A bind failure
                // is not caught here and ends the whole scan.
                var domainObj = (IAdmDomain)AdmObjectBinder.BindToObject(domainPath,
                    null, false, new string[]
                    {
                        "msDS-Behavior-Version",
                        "nTMixedDomain"
                    });

                // Only an exact level match counts. A domain above or below desiredLevel is left
                // out.
                if (domainObj.DomainFunctionalLevel != desiredLevel) { continue; }

                domainNames.Add(domain.Name);
            }

            return domainNames.ToArray();
        }

        #endregion Helpers
    }
}
