/*
 * Holds a page's list of sections, each written as its own tag whose name picks the concrete
 * section class. The framework asks IsElementName whether a child tag belongs here, then calls
 * CreateNewElement with that tag, which instantiates the mapped type. Each element is its own key,
 * so order is kept and one section type can appear more than once, except that Add refuses a
 * second additional properties section.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    public class DirectoryObjectSectionElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Keys must match each section class's ElementName, since that tag is written on save and
        /// looked up here on load. The ordinal comparer makes tags case sensitive.
        /// </summary>
        private static readonly Dictionary<string, Type> elementTypesMap = new Dictionary<string, Type>(StringComparer.Ordinal)
        {
            { FieldsSectionName, typeof(DirectoryObjectFieldsSectionElement) },
            { MemberOfSectionName, typeof(DirectoryObjectMemberOfSectionElement) },
            { MembersSectionName, typeof(DirectoryObjectMemberSectionElement) },
            { AdditionalPropertiesSectionName, typeof(DirectoryObjectAdditionalPropertiesSectionElement) },


            { ExchangeSectionName , typeof(DirectoryObjectExchangeSectionElement) },
            { ExchangeEmailCreationSectionName, typeof(DirectoryObjectExchangeEmailCreationSectionElement) },

            { O365SectionName, typeof(DirectoryObjectO365SectionElement) }
        };

        internal const string ExchangeSectionName = "exchangeSection";

        internal const string ExchangeEmailCreationSectionName = "exchangeEmailCreationSection";

        internal const string FieldsSectionName = "fieldsSection";

        internal const string MemberOfSectionName = "memberOfSection";

        internal const string MembersSectionName = "membersSection";

        internal const string AdditionalPropertiesSectionName = "additionalPropertiesSection";

        internal const string O365SectionName = "o365Section";


        /// <summary>
        /// BasicMap means no add, remove or clear directives: children appear directly as their
        /// section tags.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override bool IsElementName(string elementName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(elementName, "elementName");

            return elementTypesMap.ContainsKey(elementName);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            // Every child is created from its tag name by the overload below instead.
            throw new NotSupportedException();
        }

        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(elementName, "elementName");

            if (!elementTypesMap.TryGetValue(elementName, out var elementType))
            {
                // A tag outside the map is refused rather than given a default type.
                throw new ArgumentException(null, "elementName");
            }
            return (ConfigurationElement)Activator.CreateInstance(elementType);
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The instance is its own key, so two sections of the same type with identical
            // settings remain separate entries.
            return element;
        }


        public DirectoryObjectSectionElement this[int index]
        {
            get { return (DirectoryObjectSectionElement)BaseGet(index); }
        }

        public void Add(DirectoryObjectSectionElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The helper returns true when an additional properties section is already present, so
            // Add lets at most one in.
            if (element is DirectoryObjectAdditionalPropertiesSectionElement && DoesAdditionalPropertiesSectionNotExist())
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorCollectionCanNotContainElementTemplate, AdditionalPropertiesSectionName),
                    "element");
            }

            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void Remove(DirectoryObjectSectionElement element)
        {
            // Removing an element that is not in the collection does nothing.
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(GetElementKey(element));
            }
        }

        private bool DoesAdditionalPropertiesSectionNotExist()
        {
            // Stops at the first additional properties section found; an empty collection gives
            // false.
            foreach (var element in this)
            {
                if (((DirectoryObjectSectionElement)element) is DirectoryObjectAdditionalPropertiesSectionElement)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
