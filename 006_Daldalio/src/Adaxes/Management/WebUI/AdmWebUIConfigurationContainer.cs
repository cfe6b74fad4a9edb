/*
 * Finds and binds the web interface configuration objects that sit directly under a configuration
 * container. The helper uses the container itself as a directory searcher. Each lookup overwrites
 * the searcher's properties to load, filter, scope and page size, then runs a one-level search.
 * Each hit is bound with the container's client context and pipelined flag, so results are
 * pipelined when the container is. Lookups cover the common sign-in page, all web interface types,
 * one configuration by name, GUID or predicate, and the configurator settings stored as a
 * serialized value. The pipelined class forwards each call to the helper with itself, except
 * GetBuiltInConfiguration, which asks the non-pipelined object and wraps what it returns.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Management.WebUI
{
    internal class AdmWebUIConfigurationContainerHelper
    {
        public static IAdmDirectoryChangesTracker GetCangesTracker(IAdmObject admObject)
        {
            // Object classes the tracker watches under the container path: the container, web
            // interface types and the common sign-in page.
            var filter = new[]
            {
                "adm-WebUIConfigurationContainer",
                "adm-WebUITypeConfiguration",
                "adm-WebUICommonSignInConfiguration"
            };
            return new AdmDirectoryChangesTracker(admObject.ObjectInfo.Path, filter);
        }

        public static IAdmWebUICommonSignInConfiguration GetCommonSignInPage(IAdmObject admObject)
        {
            IAdmDirectorySearcher searcher = (IAdmDirectorySearcher)admObject;
            // Only objectClass and objectGuid are requested; these are the properties the binder
            // below gets from each hit.
            searcher.SetPropertiesToLoad(new[] { "objectClass", "objectGuid" });
            searcher.SearchFilter = FilterBuilder.CreateObjectTypeFilter("adm-WebUICommonSignInConfiguration");
            // One-level scope returns direct children of the container only; deeper objects are
            // never found.
            searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            searcher.PageSize = 500;

            IAdmSearchResultIterator iterator = searcher.ExecuteSearch();
            AdmSearchResult[] searchResults;
            // The using block disposes the iterator once all pages have been fetched into the
            // array.
            using (iterator)
            {
                searchResults = iterator.FetchAll();
            }

            // No hit gives null, not an error, and when several objects match only the first is
            // bound and returned.
            if (searchResults.Length == 0)
            {
                return null;
            }

            return (IAdmWebUICommonSignInConfiguration)AdmObjectBinder
                .BindToObject(searchResults[0], admObject.ObjectInfo.ClientContext, admObject.Pipelined);
        }


        public static IAdmWebUITypeConfiguration[] GetWebUITypes(IAdmObject admObject)
        {
            IAdmDirectorySearcher searcher = (IAdmDirectorySearcher)admObject;
            searcher.SetPropertiesToLoad(new[] { "objectClass", "objectGuid" });
            searcher.SearchFilter = FilterBuilder.CreateObjectTypeFilter("adm-WebUITypeConfiguration");
            searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            searcher.PageSize = 500;

            IAdmSearchResultIterator iterator = searcher.ExecuteSearch();
            AdmSearchResult[] searchResults;
            using (iterator)
            {
                searchResults = iterator.FetchAll();
            }

            // Capacity is preset to the number of hits, and types are returned in search order.
            var typeConfigurations = new List<IAdmWebUITypeConfiguration>(searchResults.Length);
            foreach (var item in searchResults)
            {
                var pipelinedObject = (IAdmWebUITypeConfiguration)AdmObjectBinder
                    .BindToObject(item, admObject.ObjectInfo.ClientContext, admObject.Pipelined);
                typeConfigurations.Add(pipelinedObject);
            }

            return typeConfigurations.ToArray();
        }

        public static IAdmWebUIConfiguration GetConfiguration(IAdmObject admObject, string configurationName)
        {
            string filter;
            // A name that parses as a GUID is matched against adm-WebUITypeID and any other string
            // against cn, so a cn that itself parses as a GUID goes down the GUID path.
            if (Guid.TryParse(configurationName, out Guid optionalMenuGuid))
            {
                filter = FilterBuilder.Create("adm-WebUITypeID", optionalMenuGuid);
            }
            else
            {
                filter = FilterBuilder.Create("cn", configurationName);
            }

            IAdmDirectorySearcher searcher = (IAdmDirectorySearcher)admObject;
            searcher.SetPropertiesToLoad(new[] { "objectClass", "objectGuid" });
            searcher.SearchFilter = filter;
            searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            searcher.PageSize = 500;

            IAdmSearchResultIterator iterator = searcher.ExecuteSearch();
            AdmSearchResult searchResult = null;
            using (iterator)
            {
                // Only the first match is read, and the iterator is disposed before that result is
                // bound.
                if (iterator.MoveNext())
                {
                    searchResult = iterator.Current;
                }
            }

            if (searchResult == null)
            {
                var errorText = string.Format(
                    CultureInfo.CurrentCulture,
                    ManagementStrings.ErrorWebInterfaceNotExistTemplate,
                    configurationName);
                throw new DirectoryComException(errorText, ComHresult.FromWin32(8240));
            }

            var configuration = AdmObjectBinder.BindToObject(searchResult, admObject.ObjectInfo.ClientContext, admObject.Pipelined) as IAdmWebUIConfiguration;
            // A hit that binds to an object not implementing IAdmWebUIConfiguration raises the
            // same not-found error as no hit at all.
            if (configuration == null)
            {
                var errorText = string.Format(
                    CultureInfo.CurrentCulture,
                    ManagementStrings.ErrorWebInterfaceNotExistTemplate,
                    configurationName);
                throw new DirectoryComException(errorText, ComHresult.FromWin32(8240));
            }

            return configuration;
        }

        public static IAdmWebUIConfiguration GetConfiguration(IAdmObject admObject, Func<IAdmWebUIConfiguration, bool> predicate)
        {
            IAdmDirectorySearcher searcher = (IAdmDirectorySearcher)admObject;
            searcher.SetPropertiesToLoad(new[] { "objectClass", "objectGuid" });
            // Every direct child is a candidate; the caller's predicate, not the filter, picks the
            // result.
            searcher.SearchFilter = "(objectClass=*)";
            searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            searcher.PageSize = 500;

            IAdmSearchResultIterator iterator = searcher.ExecuteSearch();
            using (iterator)
            {
                while (iterator.MoveNext())
                {
                    // This is a hard cast, so a child that does not implement
                    // IAdmWebUIConfiguration throws InvalidCastException and is not skipped.
                    var configuration = (IAdmWebUIConfiguration)AdmObjectBinder
                        .BindToObject(iterator.Current, admObject.ObjectInfo.ClientContext, admObject.Pipelined);
                    if (predicate(configuration))
                    {
                        // Returning inside the using block still disposes the iterator, and
                        // children after the first match are never bound.
                        return configuration;
                    }
                }
            }

            // This overload returns null when no child matches, while the name overload throws.
            return null;
        }

        public static IAdmWebUIConfiguratorSettings GetConfiguratorSettings(IAdmObject admObject)
        {
            // Configurator settings are serialized in the container's adm-ConfiguratorSettings
            // property, with a new default settings object supplied by the factory.
            return AdmWebUIConfigurationHelper.DeserializeValue<AdmWebUIConfiguratorSettings>(
                admObject,
                "adm-ConfiguratorSettings",
                () => new AdmWebUIConfiguratorSettings());
        }

        public static void SetConfiguratorSettings(IAdmObject admObject, IAdmWebUIConfiguratorSettings value)
        {
            AdmWebUIConfigurationHelper.SerializeValue(admObject, "adm-ConfiguratorSettings", value);
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmWebUIConfigurationContainerPipelined : AdmContainerPipelined, IAdmWebUIConfigurationContainer2, IAdmWebUIConfigurationContainer
    {
        public AdmWebUIConfigurationContainerPipelined(AdmWebUIConfigurationContainer nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        public IAdmDirectoryChangesTracker GetChangesTracker()
        {
            return AdmWebUIConfigurationContainerHelper.GetCangesTracker(this);
        }

        public IAdmWebUICommonSignInConfiguration GetCommonSignInPage()
        {
            return AdmWebUIConfigurationContainerHelper.GetCommonSignInPage(this);
        }

        public IAdmWebUITypeConfiguration[] GetWebUITypes()
        {
            return AdmWebUIConfigurationContainerHelper.GetWebUITypes(this);
        }

        public IAdmWebUIConfiguration GetConfiguration(string configurationNameArg)
        {
            // Null or empty names are rejected here, before the searcher is touched.
            ExceptionHelper.ThrowIfNullOrEmpty(configurationNameArg, nameof(configurationNameArg));
            return AdmWebUIConfigurationContainerHelper.GetConfiguration(this, configurationNameArg);
        }

        public IAdmWebUIConfiguration GetBuiltInConfiguration(string configurationIdArg)
        {
            // The built-in configuration is produced by the non-pipelined object and then wrapped
            // as a pipelined one.
            IAdmWebUIConfiguration nonPipelinedResult = ((IAdmWebUIConfigurationContainer)NonPipelinedObject).GetBuiltInConfiguration(configurationIdArg);
            var result = AdsiHelper.GetPipelined<IAdmWebUIConfiguration>(nonPipelinedResult, true);

            // Values read on the non-pipelined object are copied into the pipelined result before
            // its cache is purged; in the other order nothing would be copied.
            var readFromAdsi = (IAdmPropertyList)nonPipelinedResult;
            readFromAdsi.CopyTo((IAdmPropertyList)result);
            // The class is saved first because PurgePropertyList clears the property cache, and it
            // is put back so that the non-pipelined object keeps its objectClass.
            string objectClass = ((IADs)nonPipelinedResult).Class;
            ((IADsPropertyList)readFromAdsi).PurgePropertyList();
            ((IADs)nonPipelinedResult).Put("objectClass", objectClass);

            return result;
        }

        public IAdmWebUIConfiguratorSettings ConfiguratorSettings
        {
            get => AdmWebUIConfigurationContainerHelper.GetConfiguratorSettings(this);
            set => AdmWebUIConfigurationContainerHelper.SetConfiguratorSettings(this, value);
        }

        public void Ping()
        {
        }

        public IAdmWebUIConfiguration GetConfiguration(Func<IAdmWebUIConfiguration, bool> predicateArg)
        {
            // A null predicate is rejected here, before any search runs or any child is bound.
            ExceptionHelper.ThrowIfNull(predicateArg, nameof(predicateArg));
            return AdmWebUIConfigurationContainerHelper.GetConfiguration(this, predicateArg);
        }
    }
}
