/*
 * Derives directory-related settings from the active web interface configuration: the top-level
 * object that limits navigation, the object types treated as containers, and a filter that narrows
 * search criteria to what the configuration's browsing filter allows. The top-level object and the
 * browsing filter are computed on first use and then reused by the same instance. Only
 * WebInterface-type configurations feed the top-level object and the filter, while
 * GetContainerObjectTypes also reads a Configurator's nested web interface configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [ServiceRegistration(typeof(IConfigurationUtils))]
    public class ConfigurationUtils : IConfigurationUtils
    {
        /// <summary>
        /// Its Type decides which paths run; the code casts it to WebInterfaceConfiguration or
        /// ConfiguratorConfiguration only after checking Type.
        /// </summary>
        private readonly WebInterfaceConfigurationBase activeConfiguration;
        private readonly IValueReferenceUtils valueReferenceUtils;
        private readonly IDirectoryObjectProvider directoryObjectProvider;
        private readonly IResourceProvider resourceProvider;

        /// <summary>
        /// Null until the first GetTopLevelObject call; afterwards it holds either the found
        /// object, which may be null, or the exception the lookup threw.
        /// </summary>
        private TopLevelObjectCache topLevelCache;
        /// <summary>
        /// Created on the first ApplyCommonBrowsingCriteria call and then reused, so the filter is
        /// converted and resolved once per instance.
        /// </summary>
        private BrowsingSettingsApplier browsingSettingsApplier;

        public ConfigurationUtils(
            WebInterfaceConfigurationBase activeConfiguration, IValueReferenceUtils valueReferenceUtils,
            IDirectoryObjectProvider directoryObjectProvider, IResourceProvider resourceProvider)
        {
            if (activeConfiguration == null)
                throw new ArgumentNullException(nameof(activeConfiguration));
            if (valueReferenceUtils == null)
                throw new ArgumentNullException(nameof(valueReferenceUtils));
            if (directoryObjectProvider == null)
                throw new ArgumentNullException(nameof(directoryObjectProvider));
            if (resourceProvider == null)
                throw new ArgumentNullException(nameof(resourceProvider));

            this.activeConfiguration = activeConfiguration;
            this.valueReferenceUtils = valueReferenceUtils;
            this.directoryObjectProvider = directoryObjectProvider;
            this.resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Returns the cached outcome when present and replays a stored failure by throwing it
        /// again, so the lookup runs only once per instance.
        /// </summary>
        public IDirectoryObject GetTopLevelObject()
        {
            if (this.topLevelCache != null)
                return this.topLevelCache.GetResult();

            try
            {
                var topLevelObject = this.GetTopLevelObjectCore();

                // A null result is cached too, so a configuration without a top-level node is not
                // re-evaluated.
                this.topLevelCache = new TopLevelObjectCache(topLevelObject);

                return topLevelObject;
            }
            catch (Exception e)
            {
                this.topLevelCache = new TopLevelObjectCache(e);

                throw;
            }
        }

        /// <summary>
        /// Null input is allowed. Without a browsing filter in a WebInterface configuration the
        /// input comes back unchanged; otherwise it is combined with the filter as ApplySettings
        /// describes.
        /// </summary>
        public Criteria ApplyCommonBrowsingCriteria(Criteria criteria)
        {
            if (this.browsingSettingsApplier == null)
                this.browsingSettingsApplier = this.CreateBrowsingSettingsApplier();

            return this.browsingSettingsApplier.ApplySettings(criteria);
        }

        public HashSet<string> GetContainerObjectTypes()
        {
            // The set ignores case, so a type differing only in letter case adds no second entry;
            // domainDns is always present.
            var containerObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "domainDns" };
            WebInterfaceConfiguration webConfiguration = null;

            if (this.activeConfiguration.Type == WebInterfaceConfigurationType.WebInterface)
            {
                webConfiguration = (WebInterfaceConfiguration)this.activeConfiguration;
            }
            else if (this.activeConfiguration.Type == WebInterfaceConfigurationType.Configurator)
            {
                var configuratorConfiguration = (ConfiguratorConfiguration)this.activeConfiguration;
                // The as cast yields null when the nested configuration is of another type,
                // leaving only domainDns and the three types added below.
                webConfiguration = configuratorConfiguration.NestedConfiguration as WebInterfaceConfiguration;

                // Configurator allows applying configuration from web interface
                containerObjectTypes.Add("container");
                containerObjectTypes.Add("builtinDomain");
                containerObjectTypes.Add("organizationalUnit");
            }

            if (webConfiguration != null)
            {
                // A null filter or type list counts as empty. Only types flagged IsContainer are
                // added; for example, a filter listing user (not a container) and
                // organizationalUnit (a container) yields domainDns and organizationalUnit.
                foreach (var objectTypeSettings in webConfiguration.BrowsingFilter?.ObjectTypes ?? Array.Empty<BrowsingObjectTypeSettingsDto>())
                {
                    if (objectTypeSettings.IsContainer)
                        containerObjectTypes.Add(objectTypeSettings.ObjectType);
                }
            }

            return containerObjectTypes;
        }

        /// <summary>
        /// Returns null for non-WebInterface configurations, an absent top-level node or an unknown
        /// reference type; otherwise it resolves a directory key and loads the object. Any
        /// exception inside the try, including a failed load, is wrapped into
        /// InvalidConfigurationException.
        /// </summary>
        private IDirectoryObject GetTopLevelObjectCore()
        {
            if (this.activeConfiguration.Type != WebInterfaceConfigurationType.WebInterface)
                return null;

            var topLevelNode = ((WebInterfaceConfiguration)this.activeConfiguration).Navigation.TopLevelNode;

            if (topLevelNode == null)
                return null;

            try
            {
                DirectoryObjectKey key;
                switch (topLevelNode.ReferenceType)
                {
                    case DirectoryObjectReferenceType.Concrete:

                        var concreteReference = (ConcreteDirectoryObjectReferenceDto)topLevelNode;

                        if (concreteReference.RefObjectInfo == null)
                        {
                            // Configurator specific case: when directory object is not found it is serialized without RefObjectInfo
                            throw new DirectoryObjectNotFoundException();
                        }

                        key = concreteReference.Key;
                        break;

                    case DirectoryObjectReferenceType.Template:

                        var templateReference = (TemplateDirectoryObjectReferenceDto)topLevelNode;
                        // A template is resolved against the authenticated user with only user
                        // references substituted, then trimmed and used as a distinguished name,
                        // so the top level can differ per signed-in user.
                        key = new DNDirectoryObjectKey(this.valueReferenceUtils.ResolveOnAuthUser(
                            templateReference.Template, ResolveValueReferenceOptions.UserReferenceOnly).Trim());
                        break;

                    default:
                        return null;
                }

                return this.directoryObjectProvider.GetObject(key);
            }
            catch (Exception e)
            {
                // The localized format receives the inner exception's message as argument 0, and
                // the original exception stays attached as the inner exception.
                var errorFormat = this.resourceProvider.GetString("Common.ErrorGetTopLevelContainerTemplate_Srv");
                throw new InvalidConfigurationException(string.Format(CultureInfo.CurrentCulture, errorFormat, e.Message), e);
            }
        }

        /// <summary>
        /// An applier with null criteria returns every input unchanged; non-WebInterface
        /// configurations and configurations without a browsing filter get that applier.
        /// </summary>
        private BrowsingSettingsApplier CreateBrowsingSettingsApplier()
        {
            if (this.activeConfiguration.Type != WebInterfaceConfigurationType.WebInterface)
                return new BrowsingSettingsApplier(null);

            var webInterfaceConfiguration = (WebInterfaceConfiguration)this.activeConfiguration;

            if (webInterfaceConfiguration.BrowsingFilter == null)
                return new BrowsingSettingsApplier(null);

            var filterSettings = webInterfaceConfiguration.BrowsingFilter;

            return new BrowsingSettingsApplier(this.CreateCriteriaFromSettings(filterSettings));
        }

        /// <summary>
        /// Turns the browsing filter settings into Criteria with one entry per listed object type,
        /// adds the common criteria under the all-types key, and resolves value references against
        /// the authenticated user.
        /// </summary>
        private Criteria CreateCriteriaFromSettings(BrowsingFilterSettingsDto settings)
        {
            var objectTypesSettings = settings.ObjectTypes ?? Array.Empty<BrowsingObjectTypeSettingsDto>();

            var criteria = new Criteria();

            foreach (var objectTypeSettings in objectTypesSettings)
            {
                // Entries using the all-types name are skipped, and a type is added only while
                // criteria[type] still returns null for it.
                if (!Criteria.IsAllTypesName(objectTypeSettings.ObjectType) &&
                    criteria[objectTypeSettings.ObjectType] == null)
                {
                    CriteriaItem itemCriteria = null;
                    // A disabled or absent per-type criterion still adds the type, passing a null
                    // item.
                    if (objectTypeSettings.Criteria != null && objectTypeSettings.Criteria.Enabled)
                        itemCriteria = CriteriaItem.CreateFromDto(objectTypeSettings.Criteria.Item);

                    criteria.AddType(objectTypeSettings.ObjectType, itemCriteria);
                }
            }

            // With no concrete object types the result is Criteria.CreateVoid(), and the common
            // criteria is never looked at.
            if (criteria.ObjectTypes.Length == 0)
                return Criteria.CreateVoid();

            if (settings.CommonCriteria.Enabled && settings.CommonCriteria.Item != null)
            {
                var itemCriteria = CriteriaItem.CreateFromDto(settings.CommonCriteria.Item);
                criteria.AddType("*", itemCriteria);
            }

            return this.valueReferenceUtils.ResolveOnAuthUser(criteria, out _);
        }

        /// <summary>
        /// Records one outcome of the top-level lookup, either a result or an exception, depending
        /// on which constructor was used.
        /// </summary>
        private class TopLevelObjectCache
        {
            private readonly IDirectoryObject result;
            private readonly Exception exception;

            public TopLevelObjectCache(IDirectoryObject result)
            {
                this.result = result;
            }

            public TopLevelObjectCache(Exception exception)
            {
                this.exception = exception;
            }

            public IDirectoryObject GetResult()
            {
                if (this.exception != null)
                    throw this.exception;

                return this.result;
            }
        }

        /// <summary>
        /// Combines incoming search criteria with the criteria built from the browsing filter, so
        /// searches stay within the filter's object types and conditions.
        /// </summary>
        private class BrowsingSettingsApplier
        {
            private readonly Criteria settingsCriteria;

            public BrowsingSettingsApplier(Criteria settingsCriteria)
            {
                this.settingsCriteria = settingsCriteria;
            }

            /// <summary>
            /// Example: filter {user: U, group: G} and input {*: C} give only * = C AND
            /// ((adm-SearchAttrObjectType = user AND U) OR (adm-SearchAttrObjectType = group AND
            /// G)). Input {user: X, computer: Y} instead gives user = X AND U; computer is dropped
            /// because the filter lacks it, and no * entry is produced.
            /// </summary>
            public Criteria ApplySettings(Criteria criteria)
            {
                if (this.settingsCriteria == null)
                    return criteria;

                // Null or unrestricted input becomes an all-types criterion with an empty compound
                // item, so the filter's types still apply through the * branch below.
                if (criteria == null || criteria.HasNoRestriction())
                    criteria = new Criteria(new CompoundCriteriaItem(), "*");

                var combinedSpecific = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
                CompoundCriteriaItem combinedCommon = null;

                foreach (var objectType in criteria.ObjectTypes)
                {
                    // An input type is kept only when the filter also lists it, and the two
                    // conditions are ANDed.
                    if (!Criteria.IsAllTypesName(objectType) && this.settingsCriteria[objectType] != null)
                    {
                        var combinedItem = criteria[objectType].MergeWith(this.settingsCriteria[objectType], LogicalOperator.AND);
                        combinedSpecific.Add(objectType, combinedItem);
                    }
                }

                // The input's * part is limited to the filter types not merged above; each type is
                // tagged by an equality on adm-SearchAttrObjectType, and the tagged conditions are
                // ORed together.
                if (criteria["*"] != null)
                {
                    CompoundCriteriaItem settingsForOtherTypes = null;

                    foreach (var objectType in this.settingsCriteria.ObjectTypes)
                    {
                        if (!Criteria.IsAllTypesName(objectType) && !combinedSpecific.ContainsKey(objectType))
                        {
                            if (settingsForOtherTypes == null)
                                settingsForOtherTypes = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.OR };

                            settingsForOtherTypes.Add(new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.AND,
                                Items =
                                {
                                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrObjectType", objectType),
                                    this.settingsCriteria[objectType],
                                }
                            });
                        }
                    }

                    // When every filter type was already matched specifically, the input's * part
                    // is dropped rather than carried over.
                    if (settingsForOtherTypes == null)
                        combinedCommon = null;
                    else
                    {
                        combinedCommon = new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.AND,
                            Items = { criteria["*"], settingsForOtherTypes }
                        };
                    }
                }

                // Nothing left means no input type overlaps the filter, so void criteria are
                // returned.
                if (combinedSpecific.Count == 0 && combinedCommon == null)
                    return Criteria.CreateVoid();

                var resultCriteria = new Criteria(combinedSpecific);
                if (combinedCommon != null)
                    resultCriteria.AddType("*", combinedCommon);

                // The filter's own common criteria, when it has at least one item, is ANDed onto
                // the whole result after the per-type combination.
                if (this.settingsCriteria["*"] != null)
                {
                    var settingsCommonCriteriaItem = this.settingsCriteria["*"];
                    if (settingsCommonCriteriaItem.Items.Count != 0)
                    {
                        var settingsCommonCriteria = new Criteria(settingsCommonCriteriaItem, "*");
                        resultCriteria = resultCriteria.MergeWith(settingsCommonCriteria, LogicalOperator.AND);
                    }
                }

                return resultCriteria;
            }
        }
    }
}
