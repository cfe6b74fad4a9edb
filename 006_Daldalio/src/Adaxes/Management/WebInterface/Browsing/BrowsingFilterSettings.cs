/*
 * Holds the browsing filter configuration read from and written to XML: per-object-type settings
 * plus criteria shared by all types, converted to and from BrowsingFilterSettingsDto. ToDto first
 * moves any enabled legacy LDAP filter into criteria through ApplyLdapFilter and then clears it,
 * so the first ToDto call after loading changes the stored settings. FromDto merges a DTO back in
 * and reuses existing object type entries by name so their state carries over. The legacy
 * attributes can also arrive through UnknownAttributes during deserialization.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

[XmlRoot("browsingFilterOptionsSettings", Namespace = AdaxesXml.NamespaceUri)]
public class BrowsingFilterSettings : ConfigurationSettingsContainer
{
    private BrowsingObjectTypeSettings[] objectTypes;
    private CriteriaItemSettings commonCriteria;

    /// <summary>
    /// Gets or sets a filter for an items browsing. 
    /// </summary>
    [XmlIgnore]
    public BrowsingObjectTypeSettings[] ObjectTypes
    {
        get
        {
            // A null field is lazily replaced with an empty array, so this getter never returns
            // null.
            return this.objectTypes ?? (this.objectTypes = Array.Empty<BrowsingObjectTypeSettings>());
        }
        set
        {
            // Null entries are dropped and a null value becomes an empty array.
            this.objectTypes = value?.Where(item => item != null)
                .ToArray()
                ?? Array.Empty<BrowsingObjectTypeSettings>();
        }
    }

    /// <summary>
    /// Gets or sets an array of <see cref="BrowsingObjectTypeSettings"/>.
    /// </summary>
    [XmlArray("objectType", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", typeof(BrowsingObjectTypeSettings))]
    public BrowsingObjectTypeSettings[] ObjectTypesInternal
    {
        // Raw field access for XmlSerializer, without the filtering ObjectTypes applies, so it may
        // return null or hold null entries.
        get { return this.objectTypes; }
        set { this.objectTypes = value; }
    }

    [XmlElement("commonCriteria", Namespace = AdaxesXml.NamespaceUri)]
    public CriteriaItemSettings CommonCriteria
    {
        // Empty criteria are created on first read, so CommonCriteria?.ToDto below always yields a
        // DTO.
        get { return this.commonCriteria ?? (this.commonCriteria = new CriteriaItemSettings()); }
        set { this.commonCriteria = value; }
    }

    #region Methods

    public BrowsingFilterSettingsDto ToDto()
    {
#pragma warning disable CS0618
        // Migration runs only for an enabled filter with non-whitespace text; a disabled filter
        // stays in the fields.
        if (FilterEnabled && !string.IsNullOrWhiteSpace(Filter))
#pragma warning restore CS0618
        {
#pragma warning disable CS0618
            ApplyLdapFilter(Filter);
            // Clearing both values keeps a later ToDto from merging the same LDAP filter into the
            // criteria again.
            FilterEnabled = false;
            Filter = null;
#pragma warning restore CS0618
        }

        // Duplicate type names are skipped case-insensitively: with entries User and user, only
        // the first is converted.
        var objectTypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var objectTypeDtos = ObjectTypes
            .Where(objectTypeSettings => objectTypeNames.Add(objectTypeSettings.ObjectType))
            .Select(objectTypeSettings => objectTypeSettings.ToDto())
            .ToList();
        var dto = new BrowsingFilterSettingsDto
        {
            ObjectTypes = objectTypeDtos.ToArray(),
            CommonCriteria = this.CommonCriteria?.ToDto(),
        };

        return dto;
    }

    public void FromDto(BrowsingFilterSettingsDto dto)
    {
        if (dto.ObjectTypes != null)
        {
            var items = new BrowsingObjectTypeSettings[dto.ObjectTypes.Length];

            for (var index = 0; index < dto.ObjectTypes.Length; index++)
            {
                var itemDto = dto.ObjectTypes[index];
                BrowsingObjectTypeSettings objectType = null;
                if (this.ObjectTypes?.Any() == true)
                {
                    foreach (var existingObjectType in this.ObjectTypes)
                    {
                        // The loop has no break, so when several entries match, the last one is
                        // reused.
                        if (string.Equals(existingObjectType.ObjectType, itemDto.ObjectType, StringComparison.OrdinalIgnoreCase))
                        {
                            objectType = existingObjectType;
                        }
                    }
                }
                
                // Reusing the entry matters because BrowsingObjectTypeSettings.FromDto keeps its
                // criteria when the DTO carries none.
                objectType ??= new BrowsingObjectTypeSettings();
                objectType.FromDto(itemDto);

                items[index] = objectType;
            }

            // The array is replaced whole: types absent from the DTO are dropped and order follows
            // the DTO. A null dto.ObjectTypes keeps the current list.
            this.ObjectTypes = items;
        }

        if (dto.CommonCriteria != null)
        {
            this.CommonCriteria ??= new CriteriaItemSettings();
            this.CommonCriteria.FromDto(dto.CommonCriteria);
        }
    }

    #endregion

    #region Obsolete

    [XmlAttribute(filterEnabledAttr)]
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria instead.")]
    public bool FilterEnabled
    {
        get { return this.filterEnabled; }
        set { this.filterEnabled = value; }
    }

    [XmlAttribute(filterAttr)]
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria instead.")]
    public string Filter
    {
        get { return this.filter; }
        set { this.filter = value; }
    }

    const string filterEnabledAttr = "filterEnabled";
    const string filterAttr = "filter";
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
    private bool filterEnabled;
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
    private string filter;

    [XmlAnyAttribute]
    public override XmlAttribute[] UnknownAttributes
    {
        // Only the setter is overridden; a null or empty array is ignored.
        set
        {
            if ((value != null) && (value.Length > 0))
            {
                SetObsoleteAttributes(value);
            }
        }
    }

    [Obsolete("Deprecated since Adaxes 2022.")]
    private void SetObsoleteAttributes(XmlAttribute[] attributes)
    {
        foreach (var attribute in attributes)
        {
            // Matching uses the qualified attribute name, so a prefixed attribute matches neither
            // case; other names are ignored.
            switch (attribute.Name)
            {
                case filterEnabledAttr:
                {
                    bool value;

                    // Values bool.TryParse rejects, such as "1" or "yes", are skipped and
                    // FilterEnabled keeps its previous value.
                    if (!bool.TryParse(attribute.Value, out value))
                        continue;

                    this.FilterEnabled = value;

                    break;
                }
                case filterAttr:
                {
                    this.Filter = attribute.Value;

                    break;
                }
            }
        }
    }

    [Obsolete("Deprecated since Adaxes 2022.")]
    private void ApplyLdapFilter(string ldapFilter)
    {
        if (string.IsNullOrWhiteSpace(ldapFilter))
            return;

        // If parsing yields nothing or no object types, the method returns without changes.
        var filter = CriteriaParser.ParseSafe(
            ldapFilter,
            new CriteriaParsingContext(false, true, ServiceContext.Instance));

        if (filter?.ObjectTypes == null)
            return;

        CompoundCriteriaItem allCriteria = null;
        CompoundCriteriaItem commonCriteria = null;
        foreach (var objectType in filter.ObjectTypes)
        {
            // An all-types entry alone goes to allCriteria and later into CommonCriteria. Next to
            // named types, for example user plus all-types, it becomes the fallback for each
            // configured type the filter does not name.
            if (Criteria.IsAllTypesName(objectType))
            {
                if (filter.ObjectTypes.Length == 1)
                {
                    allCriteria = filter[objectType];
                }
                else
                {
                    commonCriteria = filter[objectType];
                }
            }
        }

        // Each configured type takes the filter entry with its name, ignoring case, or else the
        // fallback; null or empty criteria leave it unchanged.
        foreach (var objectType in this.ObjectTypes)
        {
            var name = objectType.ObjectType;
            var namedObjectTypeExist = false;
            foreach (var filterObjectType in filter.ObjectTypes)
            {
                if (string.Equals(name, filterObjectType, StringComparison.OrdinalIgnoreCase))
                {
                    namedObjectTypeExist = true;
                    break;
                }
            }

            var item = namedObjectTypeExist ? filter[name] : commonCriteria;
            if (item == null || item.Items.Count == 0)
            {
                continue;
            }

            var current = objectType.Criteria?.Item;
            // Existing criteria with items are wrapped together with the migrated item in a new
            // compound item; otherwise the migrated item replaces them. Either way a fresh,
            // enabled CriteriaItemSettings is assigned.
            if (current?.Items.Count > 0)
            {
                objectType.Criteria = new CriteriaItemSettings();
                objectType.Criteria.Enabled = true;
                objectType.Criteria.Item = new CompoundCriteriaItem();
                objectType.Criteria.Item.Add(current);
                objectType.Criteria.Item.Add(item);
            }
            else
            {
                objectType.Criteria = new CriteriaItemSettings();
                objectType.Criteria.Enabled = true;
                objectType.Criteria.Item = item;
            }
        }

        // Criteria from an all-types-only filter combine with CommonCriteria the same way.
        if (allCriteria?.Items?.Count > 0)
        {
            var current = this.CommonCriteria?.Item;
            if (current?.Items.Count > 0)
            {
                this.CommonCriteria = new CriteriaItemSettings();
                this.CommonCriteria.Enabled = true;
                this.CommonCriteria.Item = new CompoundCriteriaItem();
                this.CommonCriteria.Item.Add(current);
                this.CommonCriteria.Item.Add(allCriteria);
            }
            else
            {
                this.CommonCriteria = new CriteriaItemSettings();
                this.CommonCriteria.Enabled = true;
                this.CommonCriteria.Item = allCriteria;
            }
        }
    }

    #endregion
}
