using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Defines query criteria modes.
    /// </summary>
    public class CriteriaSettings
    {
        #region init

        private Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode mode;
        private CriteriaItemSettings defaultSettings;
        private ObjectTypesCriteriaSettings specificSettings;

        /// <summary>
        /// Gets or sets a value denoting the query criteria mode.
        /// </summary>
        [XmlIgnore]
        public Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Gets or sets a value denoting the query criteria mode.
        /// </summary>
        [XmlElement("mode", Namespace = AdaxesXml.NamespaceUri)]
        public int ModeInternal
        {
            get { return (int)mode; }
            set { mode = (Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode)value; }
        }

        /// <summary>
        /// Gets or sets a value defining a criteria item for all types of objects.
        /// </summary>
        [XmlElement("defaultSettings", Namespace = AdaxesXml.NamespaceUri)]
        public CriteriaItemSettings Default
        {
            get { return defaultSettings; }
            set { defaultSettings = value; }
        }

        /// <summary>
        /// Gets or sets a value defining specific object types criteria.
        /// </summary>
        [XmlElement("specificSettings", Namespace = AdaxesXml.NamespaceUri)]
        public ObjectTypesCriteriaSettings Specific
        {
            get { return specificSettings; }
            set { specificSettings = value; }
        }

        public Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto ToDto()
            => new()
            {
                Mode = Mode,
                Default = (Default ?? new()).ToDto(),
                Specific = (Specific ?? new()).ToDto(),
            };

        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto dto)
        {
            Mode = dto.Mode;
            if (dto.Default != null)
            {
                Default ??= new();
                Default.FromDto(dto.Default);
            }
            if (dto.Specific != null)
            {
                Specific ??= new();
                Specific.FromDto(dto.Specific);
            }
        }

        #endregion

        /// <summary>
        /// Initializes the settings from the query criteria imported from application settings.
        /// </summary>
        /// <param name="objectTypesMap">The legacy query criteria for specific object types.</param>
        /// <param name="criteria">The legacy query criteria for all types of objects.</param>
        public void FromLegacySettings(System.Collections.Generic.Dictionary<string, CompoundCriteriaItem> objectTypesMap, Criteria criteria)
        {
            // Legacy import picks the target layout from which inputs hold data. With neither, the
            // settings stay as they are. With only one, that one is converted. With both, both are
            // merged into per-type settings.
            if ((objectTypesMap == null || objectTypesMap.Count == 0)
                && (criteria == null || criteria.ObjectTypes.Length == 0))
            {
                return; //no criteria
            }

            if (criteria == null || criteria.ObjectTypes.Length == 0)
            {
                //all objects criteria is not used
                FromCriteriaItems(objectTypesMap);
            }
            else if (objectTypesMap == null || objectTypesMap.Count == 0)
            {
                //specific types criteria is not used
                FromCriteria(criteria);
            }
            else
            {
                //both criteria are used -> show it all
                Mode = Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode.Specific;
                Specific = new();
                Specific.FromLegacySettings(objectTypesMap, criteria);
            }
        }

        /// <summary>
        /// Initializes the settings from the query criteria imported from application settings.
        /// </summary>
        /// <param name="objectTypesMap">The legacy query criteria for specific object types.</param>
        public void FromCriteriaItems(System.Collections.Generic.Dictionary<string, CompoundCriteriaItem> objectTypesMap)
        {
            if (objectTypesMap == null)
            {
                return;
            }
            Mode = Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode.Specific;
            Specific = new();
            Specific.FromCriteriaItems(objectTypesMap);
        }

        /// <summary>
        /// Initializes the settings from the query criteria imported from application settings.
        /// </summary>
        /// <param name="criteria">The legacy query criteria for all types of objects.</param>
        public void FromCriteria(Criteria criteria)
        {
            if (criteria == null || criteria.ObjectTypes == null)
            {
                return;
            }
            CompoundCriteriaItem generalCriteria = null;
            CompoundCriteriaItem allTypesCriteria = null;
            // Type names are compared case-insensitively. Two entries differing only in case make
            // Add throw.
            Dictionary<string, CompoundCriteriaItem> specificTypesCriteria = new(StringComparer.OrdinalIgnoreCase);
            foreach (string type in criteria.ObjectTypes)
            {
                if (Criteria.IsAllTypesName(type))
                {
                    // An all-types entry becomes the plain default criteria only when it is the
                    // sole type. If other types are present, it is merged with them below.
                    if (criteria.ObjectTypes.Length == 1)
                    {
                        generalCriteria = criteria[type];
                    } else
                    {
                        allTypesCriteria = criteria[type];
                    }
                } else
                {
                    specificTypesCriteria.Add(type, criteria[type]);
                }
            }

            if (generalCriteria != null)
            {
                Mode = Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode.Default;
                Default = new CriteriaItemSettings
                {
                    Enabled = true,
                    Item = generalCriteria
                };
                Specific = null;
            } else if (allTypesCriteria != null)
            {
                // The all-types criteria, limited to objects of none of the specific types, is
                // ORed with one clause per specific type. Each clause is either "object type
                // equals T" or "object type equals T AND T's criteria". For example, all-types A
                // with user→U and group with no criteria gives (A AND type not user or group) OR
                // (type=user AND U) OR (type=group).
                var patches = new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or
                };
                var otherTypes = new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And
                };
                otherTypes.Add(allTypesCriteria);
                otherTypes.Add(new SimpleCriteriaItem
                {
                    Property = "adm-SearchAttrObjectType",
                    Operator = "ne",
                    ValueLogicalOperator = LogicalOperator.And,
                }.AddValues(specificTypesCriteria.Keys));
                patches.Add(otherTypes);
                foreach (KeyValuePair<string, CompoundCriteriaItem> pair in specificTypesCriteria)
                {
                    var expression = new SimpleCriteriaItem
                    {
                        Property = "adm-SearchAttrObjectType",
                        Operator = "eq",
                        Values = { pair.Key },
                    };
                    // A null criteria or one with no items becomes a bare type-equality test with
                    // no AND group.
                    if (pair.Value?.Items.Count > 0)
                    {
                        var result = new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And
                        };
                        result.Add(expression);
                        result.Add(pair.Value);
                        patches.Add(result);
                    }
                    else
                    {
                        patches.Add(expression);
                    }
                }
                Mode = Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode.Default;
                Default = new CriteriaItemSettings
                {
                    Enabled = true,
                    Item = patches
                };
                Specific = null;
            } else
            {
                // No all-types entry: every type becomes its own specific setting, and Default is
                // left as it was.
                Mode = Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsMode.Specific;
                Specific = new();
                Specific.FromCriteriaItems(specificTypesCriteria);
            }
        }
    }
}
