/*
 * Answers questions about the active web interface configuration: which top-level navigation roots
 * to show, which object types count as containers, whether object paths are displayed, and how to
 * narrow a directory search by the configured browsing filter. Most answers fall back to null,
 * false or built-in defaults when the configuration is not of the WebInterface type. The browsing
 * filter is turned into a Criteria once, on the first ApplyCommonBrowsingCriteria call, with value
 * references resolved for the signed-in user. It is then cached in a nested applier that
 * intersects each caller's criteria with it per object type and handles the "*" all-types entry
 * separately.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    [ServiceRegistration(typeof(IConfigurationUtils))]
    public class ConfigurationUtils : IConfigurationUtils
    {
        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public ConfigurationUtils(WebInterfaceConfigurationBase activeConfiguration, IValueReferenceUtils valueReferenceUtils)
        {
            this.activeConfiguration = activeConfiguration ?? throw new ArgumentNullException(nameof(activeConfiguration));
            this.valueReferenceUtils = valueReferenceUtils ?? throw new ArgumentNullException(nameof(valueReferenceUtils));
        }

        /// <summary>
        /// Returns null rather than an empty array when the configuration is another type,
        /// top-level nodes are disabled, or no nodes are set. An empty array comes back only when
        /// every configured node has a null Container, so callers must tell the two results apart.
        /// </summary>
        public DirectoryRootDto[] GetTopLevelObjects()
        {
            if (activeConfiguration.Type != Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)
                return null;

            var webIfaceConfig = (WebInterfaceConfiguration)activeConfiguration;
            if (!webIfaceConfig.Navigation.TopLevelNodesEnabled || webIfaceConfig.Navigation.TopLevelNodes == null)
                return null;

            DirectoryRootDto[] items = webIfaceConfig.Navigation.TopLevelNodes.Filter(node => node.Container != null).ToArray();
            return items;
        }


        /// <summary>
        /// The applier is built on the first call and kept, so the filter criteria, including
        /// values resolved for the authenticated user, are computed once per instance and later
        /// changes to the configuration are not seen.
        /// </summary>
        public Criteria ApplyCommonBrowsingCriteria(Criteria criteria, string[] allowedTypes = null)
        {
            if (browsingSettingsApplier == null)
                browsingSettingsApplier = CreateBrowsingSettingsApplier();

            return browsingSettingsApplier.ApplySettings(criteria, allowedTypes);
        }


        /// <summary>
        /// "domainDns" is always in the set, plus each object type the browsing filter marks as a
        /// container. The set ignores case, so "DomainDNS" and "domainDns" are one entry, and a new
        /// set is built on every call.
        /// </summary>
        public HashSet<string> GetContainerObjectTypes()
        {
            HashSet<string> containerObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "domainDns" };

            WebInterfaceConfiguration webUIConfig = null;
            if (activeConfiguration.Type == Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)
                webUIConfig = (WebInterfaceConfiguration)activeConfiguration;

            if (webUIConfig != null && webUIConfig.BrowsingFilter?.ObjectTypes != null)
            {
                foreach (BrowsingObjectTypeSettingsDto objTypeSettings in webUIConfig.BrowsingFilter.ObjectTypes)
                {
                    if (objTypeSettings.IsContainer)
                        containerObjectTypes.Add(objTypeSettings.ObjectType);
                }
            }

            return containerObjectTypes;
        }


        public bool DisplayObjectPathEnabled()
        {
            // Unlike the other members, this uses an `as` cast instead of the Type check, so any
            // configuration object that is not a WebInterfaceConfiguration yields false.
            WebInterfaceConfiguration webUIConfig = activeConfiguration as WebInterfaceConfiguration;
            if (webUIConfig == null)
                return false;

            return webUIConfig.Navigation.PathsEnabled;
        }

        /// <summary>
        /// An applier holding null criteria returns the caller's criteria unchanged, so without a
        /// web interface configuration or a browsing filter nothing is restricted.
        /// </summary>
        private BrowsingSettingsApplier CreateBrowsingSettingsApplier()
        {
            if (activeConfiguration.Type != Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)
                return new BrowsingSettingsApplier(null);

            var webIfaceConfig = (WebInterfaceConfiguration)activeConfiguration;
            if (webIfaceConfig.BrowsingFilter == null)
                return new BrowsingSettingsApplier(null);

            BrowsingFilterSettingsDto browsingSettings = webIfaceConfig.BrowsingFilter;
            Criteria settingsCriteria = CreateCriteriaFromSettings(browsingSettings);
            return new BrowsingSettingsApplier(settingsCriteria);
        }

        /// <summary>
        /// Builds one entry per distinct concrete object type in the filter: the all-types name is
        /// skipped, and a type already present is not added again, so its first listing wins. A
        /// type's own item is attached only when its Criteria exists and is enabled; otherwise the
        /// type is added with a null item.
        /// </summary>
        private Criteria CreateCriteriaFromSettings(BrowsingFilterSettingsDto settings)
        {
            var types = settings.ObjectTypes ?? Array.Empty<BrowsingObjectTypeSettingsDto>();
            var criteria = new Criteria();

            foreach (BrowsingObjectTypeSettingsDto objTypeCriteria in types)
            {
                if (Criteria.IsAllTypesName(objTypeCriteria.ObjectType))
                    continue;

                if (criteria[objTypeCriteria.ObjectType] != null)
                    continue;

                CriteriaItem criteriaItem = null;
                if (objTypeCriteria.Criteria != null && objTypeCriteria.Criteria.Enabled)
                    criteriaItem = CriteriaItem.CreateFromDto(objTypeCriteria.Criteria.Item);

                criteria.AddType(objTypeCriteria.ObjectType, criteriaItem);
            }

            // With no concrete type listed, the result is Criteria.CreateVoid(), and neither the
            // common criteria nor value references are processed.
            if (criteria.ObjectTypes.Length == 0)
                return Criteria.CreateVoid();

            // The common criteria are stored under "*" so that ApplySettingsCriteria later ANDs
            // them with the whole result.
            if (settings.CommonCriteria.Enabled && settings.CommonCriteria.Item != null)
            {
                CriteriaItem common = CriteriaItem.CreateFromDto(settings.CommonCriteria.Item);
                criteria.AddType("*", common);
            }

            // Value references are resolved against the authenticated user, and the second output
            // is discarded.
            criteria = valueReferenceUtils.ResolveOnAuthUser(criteria, out _);

            return criteria;
        }

        private readonly WebInterfaceConfigurationBase activeConfiguration;
        private readonly IValueReferenceUtils valueReferenceUtils;
        private BrowsingSettingsApplier browsingSettingsApplier;


        /// <summary>
        /// Combines the cached filter criteria with each caller's criteria; a null filter means the
        /// caller's criteria pass through untouched.
        /// </summary>
        private class BrowsingSettingsApplier
        {
            public BrowsingSettingsApplier(Criteria settingsCriteria)
            {
                this.settingsCriteria = settingsCriteria;
            }

            public Criteria ApplySettings(Criteria criteria, string[] allowedTypes)
            {
                if (settingsCriteria == null)
                    return criteria;

                Criteria sCriteria;
                // When allowedTypes is given, a narrowed copy of the filter is built: allowed
                // concrete types are added first with no item, then filter types that are not yet
                // present are cloned in, so the cached filter is left unchanged. For example,
                // allowed {user, group} and filter {user: A, computer: B, *: C} give {user, group,
                // computer: B, *: C OR type in (user, group)}. A type found in both lists keeps
                // the empty entry, because the copy runs only when no entry exists yet.
                if (allowedTypes != null)
                {
                    sCriteria = new Criteria();
                    foreach (string objectType in allowedTypes)
                    {
                        if (!Criteria.IsAllTypesName(objectType))
                            sCriteria.AddType(objectType);
                    }

                    foreach (string objectType in settingsCriteria.ObjectTypes)
                    {
                        CompoundCriteriaItem sObjCriteria = settingsCriteria[objectType];
                        // The filter's "*" entry is ORed with a type match on allowedTypes, so
                        // objects of an allowed type pass even when they fail the common criteria.
                        if (Criteria.IsAllTypesName(objectType))
                        {
                            sObjCriteria = new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.Or,
                                Items =
                                {
                                    sObjCriteria,
                                    SimpleCriteriaItem.CombineWithOr("adm-SearchAttrObjectType", allowedTypes),
                                },
                            };

                            sCriteria.AddType(objectType, sObjCriteria);
                        }
                        else if (sCriteria[objectType] == null)
                        {
                            sCriteria.AddType(objectType, settingsCriteria[objectType].Clone());
                        }
                    }
                }
                else
                {
                    sCriteria = settingsCriteria;
                }

                // Null or unrestricted caller criteria become a single "*" entry with an empty
                // compound item, so the filter still applies through the all-types branch below.
                if (criteria == null || criteria.HasNoRestriction())
                    criteria = new Criteria(new CompoundCriteriaItem(), "*");

                return ApplySettingsCriteria(criteria, sCriteria);
            }

            /// <summary>
            /// Each concrete type in the caller's criteria is kept only if the filter lists it
            /// (inetOrgPerson may borrow user's entry), and its item is the caller's item ANDed
            /// with the filter's. Types the filter does not list are dropped. The caller's "*"
            /// entry is then ANDed with an OR over the filter types that are not yet covered.
            /// </summary>
            static Criteria ApplySettingsCriteria(Criteria criteria, Criteria settingsCriteria)
            {
                var typesCriteria = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
                CompoundCriteriaItem sAllCriteria = null;
                foreach (string objectType in criteria.ObjectTypes)
                {
                    if (Criteria.IsAllTypesName(objectType))
                        continue;

                    var sObjCriteria = settingsCriteria[objectType];
                    // inetOrgPerson is filtered by the user settings when the filter has no entry
                    // of its own for it.
                    if (sObjCriteria == null
                        && StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson"))
                    {
                        sObjCriteria = settingsCriteria["user"];
                    }

                    if (sObjCriteria != null)
                    {
                        CompoundCriteriaItem objTypeCriteria = criteria[objectType].MergeWith(sObjCriteria, LogicalOperator.And);

                        typesCriteria.Add(objectType, objTypeCriteria);
                    }
                }

                if (criteria["*"] != null)
                {
                    CompoundCriteriaItem sOtherCriteria = null;
                    SimpleCriteriaItem sObjTypeIn = null;
                    foreach (string objectType in settingsCriteria.ObjectTypes)
                    {
                        if (Criteria.IsAllTypesName(objectType) || typesCriteria.ContainsKey(objectType))
                            continue;

                        if (sOtherCriteria == null)
                            sOtherCriteria = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.Or };

                        var sCriteria = settingsCriteria[objectType];
                        // Filter types with no items share one "eq" match whose values are ORed.
                        // For example, a filter {group: empty, computer: empty, user: X} with
                        // caller {*: Q} gives Q AND ((type eq group or computer) OR (type eq user
                        // AND X)).
                        if (sCriteria.Items.Count == 0)
                        {
                            if (sObjTypeIn == null)
                            {
                                sObjTypeIn = new SimpleCriteriaItem
                                {
                                    Property = "adm-SearchAttrObjectType",
                                    Operator = "eq",
                                    ValueLogicalOperator = LogicalOperator.Or,
                                };
                                sOtherCriteria.Add(sObjTypeIn);
                            }
                            sObjTypeIn.Values.Add(objectType);
                        }
                        else
                        {
                            sOtherCriteria.Add(new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.And,
                                Items = {
                                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrObjectType", objectType),
                                    sCriteria
                                }
                            });
                        }
                    }

                    // If every filter type is already covered by a concrete entry, the caller's
                    // "*" entry is dropped from the result.
                    if (sOtherCriteria == null)
                        sAllCriteria = null;
                    else
                    {
                        sAllCriteria = new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And,
                            Items = { criteria["*"], sOtherCriteria }
                        };
                    }
                }

                // When no type survives, a void criteria is returned instead of an empty one.
                if (typesCriteria.Count == 0 && sAllCriteria == null)
                    return Criteria.CreateVoid();

                Criteria newCriteria = new Criteria(typesCriteria);
                if (sAllCriteria != null)
                    newCriteria.AddType("*", sAllCriteria);

                // A non-empty filter "*" entry, which is either the common criteria or its OR form
                // with allowedTypes, is ANDed with the whole result as an all-types criteria.
                if (settingsCriteria["*"] != null)
                {
                    CompoundCriteriaItem settingsAllCriteria = settingsCriteria["*"];
                    if (settingsAllCriteria.Items.Count > 0)
                    {
                        var siteSettingsCriteria = new Criteria(settingsAllCriteria, "*");
                        newCriteria = newCriteria.MergeWith(siteSettingsCriteria, LogicalOperator.And);
                    }
                }

                // The caller's post filter is carried over, since the new Criteria is built only
                // from the merged type entries.
                if (criteria.PostFilter != null)
                    newCriteria.SetPostFilter(criteria.PostFilter);

                return newCriteria;
            }

            private readonly Criteria settingsCriteria;
        }
    }
}
