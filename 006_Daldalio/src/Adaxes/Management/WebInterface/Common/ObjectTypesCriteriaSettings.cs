/*
 * Holds criteria settings for each object type, plus one shared criteria entry, and maps them to
 * and from XML and DTOs. ToDto copies the current state outward. FromDto merges a DTO back in,
 * reusing existing entries whose type name matches without regard to case. FromLegacySettings and
 * FromCriteriaItems rebuild ObjectTypes from criteria dictionaries and replace the whole array
 * each time they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class ObjectTypesCriteriaSettings
    {
        private ObjectTypeCriteriaSettings[] objectTypes;
        private CriteriaItemSettings commonCriteria;

        /// <summary>
        /// With IsNullable set, the serializer writes a null array as a nil element instead of
        /// omitting it.
        /// </summary>
        [XmlArray("objectTypes", Namespace = AdaxesXml.NamespaceUri, IsNullable = true)]
		[XmlArrayItem("add", Type = typeof(ObjectTypeCriteriaSettings))]
        public ObjectTypeCriteriaSettings[] ObjectTypes
        {
			get
			{
                return objectTypes;
            }
            set
            {
                this.objectTypes = value;
            }
        }

        [XmlElement("commonCriteria", Namespace = AdaxesXml.NamespaceUri)]
        public CriteriaItemSettings CommonCriteria
        {
            get
            {
                return commonCriteria;
            }
            set
            {
                commonCriteria = value;
            }
        }

        public ObjectTypesCriteriaSettingsDto ToDto()
        {
            // The ?. chain gives a null DTO array when ObjectTypes is null. Null entries are
            // dropped, so the DTO array can be shorter than ObjectTypes.
            var objectTypesDto = ObjectTypes?
                .Where(settings => settings != null)
                .Select(settings => settings.ToDto())
                .ToArray();

            // The default CriteriaItemSettings exists only for the DTO; the CommonCriteria field
            // itself stays null.
            return new ObjectTypesCriteriaSettingsDto
                   {
                       ObjectTypes = objectTypesDto,
                       CommonCriteria = (CommonCriteria ?? new CriteriaItemSettings()).ToDto()
                   };
        }

        public void FromDto(ObjectTypesCriteriaSettingsDto dto)
        {
            // A null DTO array leaves ObjectTypes untouched. A non-null one, even an empty one,
            // replaces it, so types absent from the DTO are dropped and the new order follows the
            // DTO.
            if (dto.ObjectTypes != null)
            {
                var objectTypes = new ObjectTypeCriteriaSettings[dto.ObjectTypes.Length];

                for (var i = 0; i < dto.ObjectTypes.Length; i++)
                {
                    var dtoSettings = dto.ObjectTypes[i];

                    ObjectTypeCriteriaSettings elementSettings = null;
                    if (this.ObjectTypes != null && this.ObjectTypes.Length > 0)
                    {
                        // The loop has no break, so when several existing entries share a type
                        // name without regard to case, the last one is reused.
                        foreach (var settings in this.ObjectTypes)
                        {
                            if (StringComparer.OrdinalIgnoreCase.Equals(settings.Type, dtoSettings.Type))
                            {
                                elementSettings = settings;
                            }
                        }
                    }

                    if (elementSettings == null)
                    {
                        elementSettings = new ObjectTypeCriteriaSettings();
                    }

                    // Reusing a matched instance keeps any of its state that its own FromDto does
                    // not overwrite; unmatched types start from a new instance.
                    elementSettings.FromDto(dtoSettings);
                    objectTypes[i] = elementSettings;
                }

                this.ObjectTypes = objectTypes;
            }

            // CommonCriteria is created only when the DTO carries one; otherwise the current value
            // is kept.
            if (dto.CommonCriteria != null)
            {
                if (this.CommonCriteria == null)
                {
                    this.CommonCriteria = new CriteriaItemSettings();
                }

                this.CommonCriteria.FromDto(dto.CommonCriteria);
            }
        }

        public void FromLegacySettings(Dictionary<string, CompoundCriteriaItem> objectTypesMap, Criteria criteria)
        {
            CompoundCriteriaItem commonCriteria = null;
                    
            CompoundCriteriaItem allTypes = null;
            // The set ignores case, so "User" from criteria and "user" from the map produce one
            // entry, kept in the case that was added first.
            var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // The all-types entry has two roles. When it is the only type in criteria, it becomes
            // CommonCriteria. Next to other types, it becomes the fallback for types with no entry
            // of their own. For example, criteria types [all, "user"] and map key "group" give
            // entries user and group: user uses its own criteria, while group gets allTypes ANDed
            // with its map criteria.
            if (criteria != null && criteria.ObjectTypes.Length > 0)
            {
                foreach (var objectType in criteria.ObjectTypes)
                {                    
                    if (Criteria.IsAllTypesName(objectType))
                    {
                        if (criteria.ObjectTypes.Length == 1)
                        {
                            commonCriteria = criteria[objectType];
                        }
                        else
                        {
                            allTypes = criteria[objectType];
                        }
                    }
                    else
                    {
                        objectTypes.Add(objectType);
                    }
                }
            }

            if (objectTypesMap?.Count > 0)
            {
                foreach (var item in objectTypesMap)
                {
                    // Map keys naming all types are skipped, so such a map entry never becomes
                    // criteria here.
                    if (!Criteria.IsAllTypesName(item.Key))
                    {
                        objectTypes.Add(item.Key);
                    }                    
                }
            }

            var list = new List<ObjectTypeCriteriaSettings>();            
            foreach (var typeName in objectTypes)
            {
                var settings = new ObjectTypeCriteriaSettings();
                settings.Type = typeName;
                settings.Enabled = true;

                var items = new List<CompoundCriteriaItem>();

                if (criteria != null)
                {
                    CompoundCriteriaItem result = null;
                    // Scanning with a comparison that ignores case finds the criteria entry even
                    // when typeName came from the map in different case; the first match wins.
                    foreach (var objectType in criteria.ObjectTypes)
                    {
                        if (objectType.Equals(typeName, StringComparison.OrdinalIgnoreCase))
                        {
                            result = criteria[objectType];
                            break;
                        }
                    }

                    // A type that has its own criteria entry never gets allTypes, even when its
                    // own entry has no items; in that case only its map criteria can apply.
                    if (result != null)
                    {
                        if (result.Items.Count > 0)
                        {
                            items.Add(result);
                        }
                    }
                    else if (allTypes?.Items.Count > 0)
                    {
                        items.Add(allTypes);
                    }
                }

                if (objectTypesMap != null)
                {
                    objectTypesMap.TryGetValue(typeName, out var typeCriteria);
                    if (typeCriteria?.Items.Count > 0)
                    {
                        items.Add(typeCriteria);
                    }
                }

                CompoundCriteriaItem criteriaItem;
                // Zero items leaves Criteria unset, and a single item is used as is. Two items (a
                // criteria entry and a map entry) are wrapped in an And compound, so an object
                // must match both.
                if (items.Count == 0)
                {
                    criteriaItem = null;
                }
                else if (items.Count == 1)
                {
                    criteriaItem = items[0];
                }
                else
                {
                    criteriaItem = new CompoundCriteriaItem();
                    criteriaItem.LogicalOperator = LogicalOperator.And;
                    foreach (var compoundItem in items)
                    {
                        criteriaItem.Add(compoundItem);
                    }
                }

                if (criteriaItem != null)
                {
                    settings.Criteria = new CriteriaItemSettings();
                    settings.Criteria.Enabled = true;
                    settings.Criteria.Item = criteriaItem;
                }

                list.Add(settings);
            }

            // The array is replaced outright; types that had settings before but appear in neither
            // source are lost.
            ObjectTypes = list.ToArray();

            // CommonCriteria is assigned only from a non-empty sole all-types entry; otherwise the
            // previous value is kept.
            if (commonCriteria?.Items.Count > 0)
            {
                CommonCriteria = new CriteriaItemSettings();
                CommonCriteria.Enabled = true;
                CommonCriteria.Item = commonCriteria;
            }
        }

        /// <summary>
        /// Builds one enabled entry per map key and attaches criteria only when the value has
        /// items. Unlike FromLegacySettings, all-types keys are not filtered out and CommonCriteria
        /// is left unchanged.
        /// </summary>
        public void FromCriteriaItems(Dictionary<string, CompoundCriteriaItem> objectTypesMap)
        {
            var list = new List<ObjectTypeCriteriaSettings>();
            foreach (var kvp in objectTypesMap)
            {
                var settings = new ObjectTypeCriteriaSettings();
                settings.Type = kvp.Key;
                settings.Enabled = true;

                if (kvp.Value?.Items.Count > 0)
                {
                    settings.Criteria = new CriteriaItemSettings();
                    settings.Criteria.Enabled = true;
                    settings.Criteria.Item = kvp.Value;
                }

                list.Add(settings);
            }

            ObjectTypes = list.ToArray();
        }
    }
}
