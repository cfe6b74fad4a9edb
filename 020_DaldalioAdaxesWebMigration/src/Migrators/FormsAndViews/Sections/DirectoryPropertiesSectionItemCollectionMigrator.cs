/*
 * Rebuilds the item list of a directory properties section from a legacy field collection,
 * creating one new item per source field. For each field it picks a parameters type from the
 * attribute name and the legacy parameter keys, and creates matching parameters on the item. It
 * then hands them to a params migrator from the Fields namespace, calling SetDefaults when the
 * legacy field has no parameters and Migrate otherwise. Fields classified as Unknown get null
 * parameters. The lookup sets used for classification are built on first use and then kept for the
 * life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using sm = Daldalio.Adaxes.Web.Migration;
using som = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using som1 = Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using smfs = Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
    internal class DirectoryPropertiesSectionItemCollectionMigrator : MigratorBase
    {
        readonly sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemCollection target;
        /// <summary>
        /// Passed only to the primary/secondary params migrator, which uses it to choose its
        /// default.
        /// </summary>
        readonly bool isDetailsView;
        /// <summary>
        /// These four lookup sets stay null until their Is...Field method first runs, and are then
        /// reused for every later field.
        /// </summary>
        private HashSet<string> primarySecondaryFields;
        private HashSet<string> wellKnownFields;
        private HashSet<string> dnFieldParameKeys;
        private HashSet<string> boolFieldParameKeys;

        public DirectoryPropertiesSectionItemCollectionMigrator(sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemCollection target, bool isDetailsView)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
            this.isDetailsView = isDetailsView;
        }

        protected override void MigrateCore(object source)
        {
            var collection = (som1.DirectoryObjectFieldElementCollection)source;

            // Each source field yields exactly one item, added at the end of its iteration, so the
            // target keeps the source order.
            for (int i = 0; i < collection.Count; ++i)
            {
                var sourceField = collection[i];
                // The normalized attribute name labels the SectionMark for everything migrated for
                // this field, and it is also stored as the item's Name.
                using (var mark = new SectionMark(sm.Migrators.NamesFormatHelper.NormalizeAttributeName(sourceField.Name)))
                {
                    var targetField = target.Create();

                    using (var mark1 = new SectionMark("Name"))
                    {
                        targetField.Name = sm.Migrators.NamesFormatHelper.NormalizeAttributeName(sourceField.Name);
                    }

                    SectionMark.Reset();

                    // Classification reads the raw source name, not the normalized one, so the
                    // name sets below are matched against the legacy spelling, ignoring case.
                    var parameterSectionType = GetParameterSectionType(sourceField);

                    // Unknown covers fields with no name, the well-known wkfield entries, and
                    // attributes whose parameters match no known key. Such items carry no
                    // parameters object.
                    if (parameterSectionType == AdmWebUIDirPropsSectionItemParamsType_Unknown)
                    {
                        targetField.Parameters = null;
                    }
                    else
                    {
                        var targParams = targetField.CreateParameters(parameterSectionType);
                        var migrator = GetFieldParamsMigrator(targParams, targetField.Name);
                        // DN and BOOL are chosen only when the legacy field has at least one
                        // parameter. This defaults branch is therefore reached only by
                        // userAccountControl and primary/secondary fields that came without
                        // parameters.
                        if (sourceField.Parameters.Count == 0)
                        {
                            migrator.SetDefaults();
                        }
                        else
                        {
                            migrator.Migrate(sourceField.Parameters);
                        }
                        // Parameters are attached to the item before OnPostMigrate runs, and the
                        // item joins the collection only after that.
                        targetField.Parameters = targParams;
                        migrator.OnPostMigrate(targetField);
                    }

                    SectionMark.Reset();
                    target.Add(targetField);
                }
            }
        }

        /// <summary>
        /// For this collection, the defaults are an empty item list.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.Clear();
        }

        /// <summary>
        /// Maps each of the four non-Unknown parameter types to its migrator, casting the
        /// parameters object to the matching interface. Any other type returns null, but the caller
        /// has already filtered out Unknown.
        /// </summary>
        private smfs.BaseParamsMigrator GetFieldParamsMigrator(sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemParams targetParams, string parameterName)
        {
            switch (targetParams.ParametersType)
            {
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_ACCOUNT_OPTIONS:
                    return new smfs.AccountOptionsParamsMigrator((sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams)targetParams);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_BOOL:
                    return new smfs.BooleanParamsMigrator((sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemBoolParams)targetParams);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_DN:
                    return new smfs.DNParamsMigrator((sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemDNParams)targetParams, parameterName);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_PRIMARY_SECONDARY:
                    return new smfs.PrimarySecondaryParamsMigrator((sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams)targetParams, isDetailsView);
            }
            return null;
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: userAccountControl by name,
        /// then the primary/secondary names, then the well-known names, then the DN keys, then the
        /// bool keys. For example, a field named mobile is PRIMARY_SECONDARY whatever its
        /// parameters. A field whose parameters hold ldapFilter is DN even if it also has
        /// customTrueText. A wkfield-address field stays Unknown even when it has DN keys.
        /// </summary>
        private sami.Sections.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM GetParameterSectionType(som1.DirectoryObjectFieldElement fieldElement)
        {
            if ((fieldElement is null) ||
                    string.IsNullOrEmpty(fieldElement.Name))
            {
                return AdmWebUIDirPropsSectionItemParamsType_Unknown;
            }

            var attrName = fieldElement.Name;

            // This is an exact name match that ignores case, so userAccountControl gets the
            // account options parameters regardless of its legacy parameters.
            if (StringComparer.OrdinalIgnoreCase.Equals("userAccountControl", attrName))
            {
                return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_ACCOUNT_OPTIONS;
            }

            if (IsPrimarySecondaryField(attrName))
            {
                return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_PRIMARY_SECONDARY;
            }

            if (IsWellKnownField(attrName))
            {
                return AdmWebUIDirPropsSectionItemParamsType_Unknown;
            }

            if (IsDnField(fieldElement))
            {
                return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_DN;
            }

            if (IsBoolField(fieldElement))
            {
                return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_BOOL;
            }

            return AdmWebUIDirPropsSectionItemParamsType_Unknown;
        }

        private bool IsPrimarySecondaryField(string attributeName)
        {
            if (primarySecondaryFields is null)
            {
                primarySecondaryFields = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                {
                    "wWWHomePage", "telephoneNumber", "homePhone", "pager", "mobile", "facsimileTelephoneNumber", "ipPhone"
                };
            }

            return primarySecondaryFields.Contains(attributeName);
        }

        private bool IsWellKnownField(string attributeName)
        {
            if (wellKnownFields is null)
            {
                wellKnownFields = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                {
                    "wkfield-address", "wkfield-computerRole", "wkfield-createComputerOptions", "wkfield-passwordExpiration", "wkfield-principalCanJoinComputer",
                    "wkfield-showCreateMailboxForm"
                };
            }

            return wellKnownFields.Contains(attributeName);
        }

        /// <summary>
        /// Returns true when any legacy parameter key is one of the DN picker keys, compared
        /// without case. A field with no parameters is never a DN field.
        /// </summary>
        private bool IsDnField(som1.DirectoryObjectFieldElement fieldElement)
        {
            if (fieldElement is null)
                return false;

            if (fieldElement.Parameters is null ||
                    fieldElement.Parameters.Count == 0)
            {
                return false;
            }

            if (dnFieldParameKeys is null)
            {
                dnFieldParameKeys = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                {
                    "baseContainerDNEnabled", "baseContainerDN", "objectTypeFilterEnabled", "commonObjectTypes", "objectTypes",
                    "ldapFilterEnabled", "ldapFilter", "autoStartSearch"
                };
            }

            foreach (string paramKey in fieldElement.Parameters.AllKeys)
            {
                if (dnFieldParameKeys.Contains(paramKey))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the same key scan as IsDnField using the bool keys, so a field with only
        /// customFalseText counts as bool. It is consulted only after the DN check fails.
        /// </summary>
        private bool IsBoolField(som1.DirectoryObjectFieldElement fieldElement)
        {
            if (fieldElement is null)
                return false;

            if (fieldElement.Parameters is null ||
                    fieldElement.Parameters.Count == 0)
            {
                return false;
            }

            if (boolFieldParameKeys is null)
            {
                boolFieldParameKeys = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                {
                    "customTrueText", "customFalseText", "boolParameters"
                };
            }

            foreach (string paramKey in fieldElement.Parameters.AllKeys)
            {
                if (boolFieldParameKeys.Contains(paramKey))
                    return true;
            }

            return false;
        }
    }
}
