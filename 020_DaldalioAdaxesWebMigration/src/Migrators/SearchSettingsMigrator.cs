/*
 * Moves the legacy search component settings into the new Web interface search settings, and
 * builds the default search configuration. MigrateCore makes three passes over the same legacy
 * search-for items to build the quick, advanced and alphabetical object-type lists; each pass
 * reads a different pair of visibility and default flags. It then copies the alphabets and turns
 * the legacy search property names into a sorted, deduplicated list of attribute names.
 * SetDefaultsCore instead fills the same target properties from the static factory methods below,
 * which describe people, groups, computers and organizational units with fixed resource keys and
 * object classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    internal class SearchSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Settings object that all writes go to; set once in the constructor and checked there for
        /// null.
        /// </summary>
        private IAdmWebUISearchSettings target;

        /// <summary>
        /// Throws ArgumentNullException for a null target, so no later method needs to check it.
        /// </summary>
        public SearchSettingsMigrator(IAdmWebUISearchSettings target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Each target list is built completely and then assigned as one array, so the target never
        /// sees a list that is only partly filled.
        /// </summary>
        protected override void MigrateCore(object source)
        {
            // A source of any other type makes this cast throw InvalidCastException.
            SearchComponentElement legacySettings = (SearchComponentElement)source;

            // Quick search pass: it uses the legacy quick-search flags. The advanced and
            // alphabetical passes below repeat the same steps with their own flags.
            using (new SectionMark("QuickSearchObjectTypes"))
            {
                var quickSearchObjectTypes = new List<IAdmWebUISearchObjectType>();
                foreach (SearchForItemElement legacySearchObjectType in legacySettings.SearchForItems)
                {
                    // A new object for every legacy item in every pass, so the three target lists
                    // never share an object-type instance.
                    IAdmWebUISearchObjectType searchObjectType = new AdmWebUISearchObjectType();

                    using (new SectionMark("DisplayName"))
                    {
                        // The legacy title and its resource key are packed into a temporary
                        // ResourceStringElement so the shared converter can produce the new
                        // display string.
                        searchObjectType.DisplayName = ResourceStringElementConverter.ConvertToNewString(new ResourceStringElement { ResourceKey = legacySearchObjectType.TitleResourceKey, String = legacySearchObjectType.Title });
                    }

                    using (new SectionMark("DirectoryObjectTypes"))
                    {
                        var objectTypes = new List<string>();
                        foreach (string legacyObjectType in legacySearchObjectType.ObjectTypes)
                        {
                            // Each legacy object type name is normalized one at a time, and their
                            // order is kept. An item with no object types gives an empty array.
                            objectTypes.Add(NamesFormatHelper.NormalizeObjectTypeName(legacyObjectType));
                        }

                        searchObjectType.DirectoryObjectTypes = objectTypes.ToArray();
                    }

                    using (new SectionMark("Visible"))
                    {
                        searchObjectType.Visible = legacySearchObjectType.VisibleForQuickSearch;
                    }

                    using (new SectionMark("SearchByDefault"))
                    {
                        searchObjectType.SearchByDefault = legacySearchObjectType.DefaultForQuickSearch;
                    }

                    quickSearchObjectTypes.Add(searchObjectType);
                }

                target.QuickSearchObjectTypes = quickSearchObjectTypes.ToArray();
            }

            // Advanced search pass: it reads the legacy "simple search" flags for visibility and
            // default selection.
            using (new SectionMark("AdvancedSearchObjectTypes"))
            {
                var searchObjectTypes = new List<IAdmWebUISearchObjectType>();
                foreach (SearchForItemElement legacySearchObjectType in legacySettings.SearchForItems)
                {
                    IAdmWebUISearchObjectType searchObjectType = new AdmWebUISearchObjectType();

                    using (new SectionMark("DisplayName"))
                    {
                        searchObjectType.DisplayName = ResourceStringElementConverter.ConvertToNewString(
                            new ResourceStringElement { ResourceKey = legacySearchObjectType.TitleResourceKey, String = legacySearchObjectType.Title });
                    }

                    using (new SectionMark("DirectoryObjectTypes"))
                    {
                        var objectTypes = new List<string>();
                        foreach (string legacyObjectType in legacySearchObjectType.ObjectTypes)
                        {
                            objectTypes.Add(NamesFormatHelper.NormalizeObjectTypeName(legacyObjectType));
                        }

                        searchObjectType.DirectoryObjectTypes = objectTypes.ToArray();
                    }

                    using (new SectionMark("Visible"))
                    {
                        searchObjectType.Visible = legacySearchObjectType.VisibleForSimpleSearch;
                    }

                    using (new SectionMark("SearchByDefault"))
                    {
                        searchObjectType.SearchByDefault = legacySearchObjectType.DefaultForSimpleSearch;
                    }

                    searchObjectTypes.Add(searchObjectType);
                }

                target.AdvancedSearchObjectTypes = searchObjectTypes.ToArray();
            }

            // Alphabetical search pass: it uses the alphabetical visibility and default flags from
            // the same legacy items.
            using (new SectionMark("AlphabeticalSearchObjectTypes"))
            {
                var searchObjectTypes = new List<IAdmWebUISearchObjectType>();
                foreach (SearchForItemElement legacySearchObjectType in legacySettings.SearchForItems)
                {
                    IAdmWebUISearchObjectType searchObjectType = new AdmWebUISearchObjectType();

                    using (new SectionMark("DisplayName"))
                    {
                        searchObjectType.DisplayName = ResourceStringElementConverter.ConvertToNewString(
                            new ResourceStringElement { ResourceKey = legacySearchObjectType.TitleResourceKey, String = legacySearchObjectType.Title });
                    }

                    using (new SectionMark("DirectoryObjectTypes"))
                    {
                        var objectTypes = new List<string>();
                        foreach (string legacyObjectType in legacySearchObjectType.ObjectTypes)
                        {
                            objectTypes.Add(NamesFormatHelper.NormalizeObjectTypeName(legacyObjectType));
                        }

                        searchObjectType.DirectoryObjectTypes = objectTypes.ToArray();
                    }

                    using (new SectionMark("Visible"))
                    {
                        searchObjectType.Visible = legacySearchObjectType.VisibleForAlphabeticalSearch;
                    }

                    using (new SectionMark("SearchByDefault"))
                    {
                        searchObjectType.SearchByDefault = legacySearchObjectType.DefaultForAlphabeticalSearch;
                    }

                    searchObjectTypes.Add(searchObjectType);
                }

                target.AlphabeticalSearchObjectTypes = searchObjectTypes.ToArray();
            }

            // Copies each legacy alphabet's language name and letter string directly, in the order
            // the legacy alphabets appear.
            using (new SectionMark("AlphabeticalSearchObjectTypes"))
            {
                var searchAlphabets = new List<IAdmWebUISearchAlphabet>();
                foreach (AlphabetElement legacySearchAlphabet in legacySettings.Alphabets)
                {
                    IAdmWebUISearchAlphabet searchAlphabet = new AdmWebUISearchAlphabet();

                    using (new SectionMark("Language"))
                    {
                        searchAlphabet.Language = legacySearchAlphabet.LanguageName;
                    }

                    using (new SectionMark("Letters"))
                    {
                        searchAlphabet.Letters = legacySearchAlphabet.Letters;
                    }

                    searchAlphabets.Add(searchAlphabet);
                }

                target.AlphabeticalSearchAlphabets = searchAlphabets.ToArray();
            }

            using (new SectionMark("AdvancedSearchProperties"))
            {
                // The set compares names without regard to case, so names that differ only in
                // case, or that normalize to the same name, appear once.
                var attributeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (PropertyNameElement legacySearchPropertyName in legacySettings.SearchProperties)
                {
                    // The legacy "anr" entry is written as the "name" attribute instead of being
                    // normalized. For example, the input "anr", "ANR" and "name" all collapse to a
                    // single "name".
                    if (StringComparer.OrdinalIgnoreCase.Equals(legacySearchPropertyName.PropertyName, "anr"))
                    {
                        attributeNames.Add("name");
                    }
                    else
                    {
                        attributeNames.Add(NamesFormatHelper.NormalizeAttributeName(legacySearchPropertyName.PropertyName));
                    }
                }

                // Sorted by name with the default string comparer, so the output order does not
                // depend on the order of the legacy list or of the HashSet.
                target.AdvancedSearchProperties = attributeNames.OrderBy(name => name).ToArray();
            }
        }

        /// <summary>
        /// The display name is passed as a resource key ("Configuration.PeopleSearchTypeTitle"),
        /// not as literal text. The people entry covers three object classes: user, inetOrgPerson
        /// and contact.
        /// </summary>
        protected static IAdmWebUISearchObjectType CreatePeopleSearchObjectType(bool visible, bool searchByDefault)
        {
            return new AdmWebUISearchObjectType("Configuration.PeopleSearchTypeTitle", new string[] { "user", "inetOrgPerson", "contact" }, visible, searchByDefault, null, null);
        }

        protected static IAdmWebUISearchObjectType CreateGroupSearchObjectType(bool visible, bool searchByDefault)
        {
            return new AdmWebUISearchObjectType("Configuration.GroupsSearchTypeTitle", new string[] { "group" }, visible, searchByDefault, null, null);
        }

        protected static IAdmWebUISearchObjectType CreateComputerSearchObjectType(bool visible, bool searchByDefault)
        {
            return new AdmWebUISearchObjectType("Configuration.ComputersSearchTypeTitle", new string[] { "computer" }, visible, searchByDefault, null, null);
        }

        protected static IAdmWebUISearchObjectType CreateOUSearchObjectType(bool visible, bool searchByDefault)
        {
            return new AdmWebUISearchObjectType("Configuration.OrganizationalUnitsSearchTypeTitle", new string[] { "organizationalUnit" }, visible, searchByDefault, null, null);
        }

        /// <summary>
        /// The default alphabet is a single English entry holding the 26 capital letters A to Z.
        /// </summary>
        private static IAdmWebUISearchAlphabet[] CreateAlphabeticalSearchAlphabets()
        {
            return new IAdmWebUISearchAlphabet[]
            {
                new AdmWebUISearchAlphabet("en", "ABCDEFGHIJKLMNOPQRSTUVWXYZ"),
            };
        }

        /// <summary>
        /// Fixed list of attribute names used as the default advanced search properties. It is kept
        /// in this order rather than sorted the way MigrateCore sorts migrated names.
        /// </summary>
        protected string[] CreateAdvancedSearchProperties()
        {
            return new string[]
            {
                "accountExpires",
                "userAccountControl",
                "notes",
                "assistant",
                "businessCategory",
                "carLicense",
                "l",
                "codePage",
                "company",
                "countryCode",
                "co",
                "defaultGroup",
                "department",
                "departmentNumber",
                "description",
                "destinationIndicator",
                "directReports",
                "displayName",
                "division",
                "mail",
                "employeeID",
                "employeeNumber",
                "employeeType",
                "facsimileTelephoneNumber",
                "otherFacsimileTelephoneNumber",
                "givenName",
                "generationQualifier",
                "groupType",
                "homePostalAddress",
                "homeDirectory",
                "homeDrive",
                "homePhone",
                "otherHomePhone",
                "houseIdentifier",
                "initials",
                "internationalISDNNumber",
                "otherIpPhone",
                "title",
                "labeledURI",
                "lastLogon",
                "sn",
                "localeID",
                "location",
                "userPrincipalName",
                "machineRole",
                "otherMailbox",
                "managedBy",
                "managedObjects",
                "manager",
                "member",
                "memberOf",
                "middleName",
                "mobile",
                "otherMobile",
                "name",
                "physicalDeliveryOfficeName",
                "operatingSystem",
                "operatingSystemHotfix",
                "operatingSystemServicePack",
                "operatingSystemVersion",
                "o",
                "ou",
                "postOfficeBox",
                "pager",
                "otherPager",
                "personalTitle",
                "physicalLocationObject",
                "postalAddress",
                "preferredDeliveryMethod",
                "preferredLanguage",
                "primaryInternationalISDNNumber",
                "primaryTelexNumber",
                "roomNumber",
                "secretary",
                "seeAlso",
                "st",
                "street",
                "streetAddress",
                "telephoneNumber",
                "otherTelephone",
                "comment",
                "uid",
                "userSharedFolder",
                "userSharedFolderOther",
                "wWWHomePage",
                "Url",
                "postalCode",
            };
        }

        /// <summary>
        /// People are visible and searched by default; groups, computers and organizational units
        /// are visible but not selected by default.
        /// </summary>
        protected IAdmWebUISearchObjectType[] CreateAdvancedSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true, false),
                CreateOUSearchObjectType(true, false),
            };
        }

        protected IAdmWebUISearchObjectType[] CreateAlphabeticalSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true, false),
                CreateOUSearchObjectType(true, false),
            };
        }

        /// <summary>
        /// The three object-type factory methods return the same layout, but each call builds new
        /// instances, so the lists assigned in SetDefaultsCore are independent objects.
        /// </summary>
        protected IAdmWebUISearchObjectType[] CreateQuickSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true, false),
                CreateOUSearchObjectType(true, false),
            };
        }

        /// <summary>
        /// Writes five search settings from the factories, without SectionMark wrappers.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.AdvancedSearchObjectTypes = CreateAdvancedSearchObjectTypes();
            target.AdvancedSearchProperties = CreateAdvancedSearchProperties();
            target.AlphabeticalSearchAlphabets = CreateAlphabeticalSearchAlphabets();
            target.AlphabeticalSearchObjectTypes = CreateAlphabeticalSearchObjectTypes();
            target.QuickSearchObjectTypes = CreateQuickSearchObjectTypes();
        }
    }
}
