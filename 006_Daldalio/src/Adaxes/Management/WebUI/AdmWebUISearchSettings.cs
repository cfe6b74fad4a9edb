/*
 * Holds the Web interface search configuration: the object types offered for quick, advanced and
 * alphabetical search, the properties offered in advanced search, and the alphabets for
 * alphabetical search. Most lists live in one private field that two properties share. One is an
 * XmlIgnore'd property typed with the interop interfaces, for callers. The other is an ...Internal
 * property typed with the concrete classes, which XmlSerializer reads and writes. The interface
 * getters never return null and hand out new arrays, and their setters drop null items.
 * AdvancedSearchProperties, a plain string list, is serialized through its public property
 * directly.
 */
namespace Daldalio.Adaxes.Management.WebUI
{
    using Management.WebUI.Search;
    using System.Linq;
    using System.Xml.Serialization;

    [XmlRoot("searchSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class AdmWebUISearchSettings : AdmWebUIConfigurationSettingsContainer, Interop.Adsi.Management.WebUI.IAdmWebUISearchSettings
    {
        #region IAdmWebUISearchSettings
        /// <summary>
        /// Kept out of XML; the same field is serialized through QuickSearchObjectTypesInternal.
        /// </summary>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[] QuickSearchObjectTypes
        {
            get
            {
                return CastToInterfaces(quickSearchObjectTypes);
            }
            set
            {
                quickSearchObjectTypes = CastToClasses(value);
            }
        }

        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[] AdvancedSearchObjectTypes
        {
            get
            {
                return CastToInterfaces(advancedSearchObjectTypes);
            }
            set
            {
                advancedSearchObjectTypes = CastToClasses(value);
            }
        }

        /// <summary>
        /// Serialized through this property itself, so XmlSerializer writes from the getter and
        /// assigns the loaded array through the setter, which filters it too. A null field is
        /// written as an empty element, since the getter returns an empty array.
        /// </summary>
        [XmlArray(ElementName = "advancedSearchAvailableProperties", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem(ElementName = "add", Type = typeof(string))]
        public string[] AdvancedSearchProperties
        {
            get
            {
                if (this.advancedSearchProperties != null)
                {
                    // Returns a copy so callers cannot change the stored array in place.
                    return (string[])this.advancedSearchProperties.Clone();
                }

                return new string[0];
            }
            set
            {
                // Null clears the list; the getter then reports it as empty.
                if (value == null)
                {
                    this.advancedSearchProperties = null;
                    return;
                }

                // Drops null and empty names, so { "a", "", null, "b" } is stored as { "a", "b" }.
                this.advancedSearchProperties = value.Where(item => !string.IsNullOrEmpty(item)).ToArray();
            }
        }

        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[] AlphabeticalSearchObjectTypes
        {
            get
            {
                return CastToInterfaces(alphabeticalSearchObjectTypes);
            }
            set
            {
                alphabeticalSearchObjectTypes = CastToClasses(value);
            }
        }

        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchAlphabet[] AlphabeticalSearchAlphabets
        {
            get
            {
                if (this.alphabeticalSearchAlphabets != null)
                {
                    // Builds a new interface-typed array holding the same alphabet instances as
                    // the field.
                    return alphabeticalSearchAlphabets.Cast<Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchAlphabet>().ToArray();
                }

                return new Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchAlphabet[0];
            }
            set
            {
                if (value == null)
                {
                    this.alphabeticalSearchAlphabets = null;
                    return;
                }

                // Null items are skipped; an item that is not an AdmWebUISearchAlphabet makes Cast
                // throw InvalidCastException when ToArray runs.
                this.alphabeticalSearchAlphabets = value.Where(item => item != null).Cast<AdmWebUISearchAlphabet>().ToArray();
            }
        }
        #endregion

        #region Internal XML Serialization
        /// <summary>
        /// Null means no list, which the interface getters report as an empty array.
        /// </summary>
        private AdmWebUISearchObjectType[] quickSearchObjectTypes;
        private AdmWebUISearchObjectType[] advancedSearchObjectTypes;
        private string[] advancedSearchProperties;
        private AdmWebUISearchObjectType[] alphabeticalSearchObjectTypes;
        private AdmWebUISearchAlphabet[] alphabeticalSearchAlphabets;

        /// <summary>
        /// Serialized form of AdvancedSearchObjectTypes; stores and returns the array itself,
        /// without the copying and null filtering the interface property applies.
        /// </summary>
        [XmlArray(ElementName = "advancedSearchObjectTypes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem(ElementName = "add", Type = typeof(AdmWebUISearchObjectType))]
        public AdmWebUISearchObjectType[] AdvancedSearchObjectTypesInternal
        {
            get { return advancedSearchObjectTypes; }
            set { advancedSearchObjectTypes = value; }
        }

        [XmlArray(ElementName = "quickSearchObjectTypes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem(ElementName = "add", Type = typeof(AdmWebUISearchObjectType))]
        public AdmWebUISearchObjectType[] QuickSearchObjectTypesInternal
        {
            get { return quickSearchObjectTypes; }
            set { quickSearchObjectTypes = value; }
        }

        [XmlArray(ElementName = "alphabeticalSearchObjectTypes", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem(ElementName = "add", Type = typeof(AdmWebUISearchObjectType))]
        public AdmWebUISearchObjectType[] AlphabeticalSearchObjectTypesInternal
        {
            get { return alphabeticalSearchObjectTypes; }
            set { alphabeticalSearchObjectTypes = value; }
        }

        [XmlArray(ElementName = "alphabeticalSearchAlphabets", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem(ElementName = "add", Type = typeof(AdmWebUISearchAlphabet))]
        public AdmWebUISearchAlphabet[] AlphabeticalSearchAlphabetsInternal
        {
            get { return alphabeticalSearchAlphabets; }
            set { alphabeticalSearchAlphabets = value; }
        }

        /// <summary>
        /// Maps null to an empty array so interface callers never see null; otherwise copies the
        /// references into a new interface-typed array.
        /// </summary>
        private static Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[] CastToInterfaces(AdmWebUISearchObjectType[] classes)
        {
            if (classes == null)
            {
                return new Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[0];
            }

            return classes.Cast<Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType>().ToArray();
        }

        /// <summary>
        /// Keeps null as null, which clears the list, and removes null items; any other
        /// IAdmWebUISearchObjectType implementation makes Cast throw InvalidCastException.
        /// </summary>
        private static AdmWebUISearchObjectType[] CastToClasses(Interop.Adsi.Management.WebUI.Search.IAdmWebUISearchObjectType[] interfaces)
        {
            if (interfaces == null)
            {
                return null;
            }

            return interfaces.Where(item => item != null).Cast<AdmWebUISearchObjectType>().ToArray();
        }

        #endregion
    }
}
