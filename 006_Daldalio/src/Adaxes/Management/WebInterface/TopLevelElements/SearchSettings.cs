using System;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Represents a container for search settings.
    /// </summary>
    [XmlRoot("searchSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class SearchSettings : ConfigurationSettingsContainer
    {
        private SearchObjectType[] quickSearchObjectTypes;
        private SearchObjectType[] advancedSearchObjectTypes;
        private string[] advancedSearchProperties;

        /// <summary>
        /// Gets or sets the collection of object types in advanced search.
        /// </summary>
        [XmlArray("advancedSearchObjectTypes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(SearchObjectType))]
        public SearchObjectType[] AdvancedSearchObjectTypes
        {
            // The getter lazily stores an empty array, so it never returns null.
            get => advancedSearchObjectTypes ?? (advancedSearchObjectTypes = Array.Empty<SearchObjectType>());
            set => advancedSearchObjectTypes = value;
        }

        /// <summary>
        /// Gets or sets the collection of object types in a quick search scope.
        /// </summary>
        [XmlArray("quickSearchObjectTypes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(SearchObjectType))]
        public SearchObjectType[] QuickSearchObjectTypes
        {
            get => quickSearchObjectTypes ?? (quickSearchObjectTypes = Array.Empty<SearchObjectType>());
            set => quickSearchObjectTypes = value;
        }

        /// <summary>
        /// Gets or sets the collection of search properties available for advance search.
        /// </summary>
        /// <remarks>
        /// If the array contains null or empty string items, they will be ignored.
        /// </remarks>
        [XmlArray("advancedSearchAvailableProperties", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(string))]
        public string[] AdvancedSearchProperties
        {
            // An empty array is cached when the field is null. Otherwise a copy is returned, so
            // callers cannot change the stored list.
            get => advancedSearchProperties == null
                ? (advancedSearchProperties = Array.Empty<string>())
                : (string[])advancedSearchProperties.Clone();
            // Null and empty names are filtered out, but duplicates are kept, unlike the report id
            // lists.
            set => advancedSearchProperties = value == null ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray();
        }

        /// <summary>
        /// Creates a DTO (Data Transfer Object) representation of the search settings.
        /// </summary>
        public SearchSettingsDto ToDto()
        {
            return new SearchSettingsDto
            {
                QuickSearchObjectTypes = ToDto(QuickSearchObjectTypes),
                AdvancedSearchObjectTypes = ToDto(AdvancedSearchObjectTypes),
                AdvancedSearchProperties = AdvancedSearchProperties
            };
        }

        /// <summary>
        /// Populates this instance from a <see cref="SearchSettingsDto"/>.
        /// </summary>
        public void FromDto(SearchSettingsDto dto)
        {
            QuickSearchObjectTypes = FromDto(dto.QuickSearchObjectTypes);
            AdvancedSearchObjectTypes = FromDto(dto.AdvancedSearchObjectTypes);
            // A null list in the DTO clears the properties to empty rather than keeping the
            // current ones.
            AdvancedSearchProperties = dto.AdvancedSearchProperties?.ToArray() ?? Array.Empty<string>();
        }

        private static SearchObjectTypeDto[] ToDto(SearchObjectType[] admObjectTypes)
        {
            // Null and empty inputs both produce an empty DTO array.
            if (admObjectTypes.IsNullOrEmpty())
                return Array.Empty<SearchObjectTypeDto>();

            var items = new SearchObjectTypeDto[admObjectTypes.Length];
            for (int index = 0; index < admObjectTypes.Length; ++index)
            {
                // Null entries stay null in the result, so the output array lines up index for
                // index with the input.
                items[index] = admObjectTypes[index]?.ToDto();
            }

            return items;
        }

        /// <summary>
        /// Null and empty DTO lists both become an empty array, which clears the stored object
        /// types.
        /// </summary>
        private static SearchObjectType[] FromDto(SearchObjectTypeDto[] searchObjectTypesDto)
        {
            if (searchObjectTypesDto.IsNullOrEmpty())
                return Array.Empty<SearchObjectType>();

            var items = new SearchObjectType[searchObjectTypesDto.Length];
            for (int index = 0; index < searchObjectTypesDto.Length; ++index)
            {
                SearchObjectType item = new();
                // Each DTO entry is passed to a new SearchObjectType's FromDto, null entries
                // included.
                item.FromDto(searchObjectTypesDto[index]);
                items[index] = item;
            }

            return items;
        }
    }
}
