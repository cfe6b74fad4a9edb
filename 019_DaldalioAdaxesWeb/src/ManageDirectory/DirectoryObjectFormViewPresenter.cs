/*
 * Builds the editor descriptions for a directory object form, one per property name the view
 * lists. Load runs five steps in a fixed order on one dictionary keyed case-insensitively by
 * property name. Schema facts come first, because every later step only fills in entries created
 * there. Then come property pattern data, the editable flag, current snapshot values and, last,
 * aliases. The finished dictionary goes to the view in one BindPropertyEditors call.
 * AddPropertiesToLoad has to have put the view's property names and objectSid into the snapshot
 * request, because AddPropertyValues and FilterSpecialProperties read them from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Encapsulates logic for loading directory object properties to user interface form.
    /// </summary>
    public class DirectoryObjectFormViewPresenter : PresenterBase<IDirectoryObjectFormView>
    {
        /// <summary>
        /// Presenter's constructor.
        /// </summary>
        /// <param name="view">The owner view.</param>
        public DirectoryObjectFormViewPresenter(IDirectoryObjectFormView view) : base(view) { }

        /// <summary>
        /// Performs initialization of the view.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Names the schema does not know get no entry here, so every later step skips them.
            Dictionary<string, PropertyEditorInfo> propertyEditorInfoItems = RetrieveEditorInfoFromSchema();

            AddPropertyPatternsInformation(propertyEditorInfoItems);

            AddPropertyEditableInfo(propertyEditorInfoItems);

            AddPropertyValues(propertyEditorInfoItems);

            // Aliases come last because each one can point only at an attribute that already has
            // an entry.
            AddAliases(propertyEditorInfoItems);

            View.BindPropertyEditors(propertyEditorInfoItems);
        }

        /// <summary>
        /// Fills the list of property names, that should be loaded to generate the view.
        /// </summary>
        /// <param name="propertiesToLoad">The list to fill.</param>
		public void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
            if (propertiesToLoad == null) throw new ArgumentNullException("propertiesToLoad");

            propertiesToLoad.AddRange(View.PropertyNames);
			// objectSid is requested even if the form does not show it, because
			// FilterSpecialProperties reads it from the snapshot.
			propertiesToLoad.Add("objectSid");
		}

        private void AddAliases(Dictionary<string, PropertyEditorInfo> editorInfoItems)
        {
            // The alias map is rebuilt from scratch on each load, so entries from an earlier load
            // do not remain.
            View.Aliases.Clear();

            // Build a dictionary of pairs (alias, attribute name)
            foreach (string aliasName in AttributeAliasesCache.Instance.GetAllAliases())
            {
                ICollection<string> attributeNames = AttributeAliasesCache.Instance.GetAttributeNames(aliasName);
                foreach (string attributeName in attributeNames)
                {
                    // An alias maps to the first of its attribute names that has an editor. The
                    // break stops later matches from overwriting it, and aliases with no match are
                    // left out.
                    if (editorInfoItems.ContainsKey(attributeName))
                    {
                        View.Aliases[aliasName] = attributeName;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds values of properties to the view.
        /// </summary>
        private void AddPropertyValues(Dictionary<string, PropertyEditorInfo> editorInfoItems)
        {
            IAdmPropertyList snapshotProperties = View.TargetObjectContext.Snapshot.PropertyList;
            foreach (KeyValuePair<string, PropertyEditorInfo> propertyEditorInfoPair in editorInfoItems)
            {
                try
                {
                    // Item throws for a property the snapshot does not hold. The catch below
                    // treats that as "no values".
                    IADsPropertyEntry propertyEntry = (IADsPropertyEntry)((IADsPropertyList)snapshotProperties).Item(propertyEditorInfoPair.Key);
                    // Values marked as deleted are left out.
                    object[] values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, /*includeDeletedObjectValues*/false);

                    for (int j = 0; j < values.Length; j++)
                    {
                        propertyEditorInfoPair.Value.Values.Add(values[j]);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    const uint E_ADS_PROPERTY_NOT_FOUND = 0x8000500D;
                    // Only property-not-found is absorbed, and that entry gets no values added.
                    // Any other COM error stops the load.
                    if (ex.ErrorCode != unchecked((int)E_ADS_PROPERTY_NOT_FOUND))
                    {
                        throw;
                    }
                }
            }
        }

        private void AddPropertyEditableInfo(Dictionary<string, PropertyEditorInfo> editorInfoItems)
        {
            IAdmAllowedOperationsInfo targetObjectInfo = (IAdmAllowedOperationsInfo)View.TargetObjectContext.DirectoryObject;

            // For creation form, all properties are editable
            if (!View.TargetObjectContext.Snapshot.IsObjectBound)
            {
                // An unbound object means a creation form, so every editor is made editable
                // without checking permissions.
                foreach (KeyValuePair<string, PropertyEditorInfo> pair in editorInfoItems)
                {
                    pair.Value.Editable = true;
                }
            }
            else // for form view of existing object, check which properties are editable
            {
                string[] propertiesAllowedToModify = (string[])targetObjectInfo.PropertiesAllowedToModify;
                // For the built-in Administrator and krbtgt user accounts, logonHours and
                // userWorkstations are removed from the allowed list, so those editors stay
                // read-only.
                propertiesAllowedToModify = FilterSpecialProperties(propertiesAllowedToModify);

                // First, mark all editable properties
                for (int i = 0; i < propertiesAllowedToModify.Length; i++)
                {
                    PropertyEditorInfo editorInfo;
                    // Allowed names that have no editor are ignored. Editors not named in the list
                    // are not changed here.
                    if (editorInfoItems.TryGetValue(propertiesAllowedToModify[i], out editorInfo))
                    {
                        editorInfo.Editable = true;
                    }
                }

                // Next, mark all non-editable properties if object type does not allow to rename objects
                if (!targetObjectInfo.CanBeRenamed)
                {
                    // This runs after the marking pass so it can override it. When the object
                    // cannot be renamed, the RDN attribute becomes read-only even if the allowed
                    // list contains it.
                    foreach (KeyValuePair<string, PropertyEditorInfo> pair in editorInfoItems)
                    {
                        if (pair.Value.SchemaInfo.IsRdnType)
                        {
                            pair.Value.Editable = false;
                        }
                    }
                }
            }
        }

        private string[] FilterSpecialProperties(string[] propertiesAllowedToModify)
        {
            // Only objects whose class is user, compared case-insensitively, are filtered. Every
            // other class gets the list back unchanged.
            if (!StringComparer.OrdinalIgnoreCase.Equals(View.TargetObjectContext.ObjectClass, "user"))
            {
                return propertiesAllowedToModify;
            }

            Sid objectSid;
            try
            {
                byte[] sidBytes = (byte[])View.TargetObjectContext.Snapshot.Get("objectSid");
                // The SID is parsed from the raw snapshot bytes, starting at offset 0.
                objectSid = new Sid(sidBytes, 0);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                const uint E_ADS_PROPERTY_NOT_FOUND = 0x8000500D;
                if (ex.ErrorCode != unchecked((int)E_ADS_PROPERTY_NOT_FOUND))
                {
                    throw;
                }

                // A user with no objectSid in the snapshot keeps the full allowed list.
                return propertiesAllowedToModify;
            }

            // Only these two well-known accounts trigger the filter.
            if (!objectSid.IsWellKnown(WellKnownSidType.AccountKrbtgtSid) &&
                !objectSid.IsWellKnown(WellKnownSidType.AccountAdministratorSid))
            {
                return propertiesAllowedToModify;
            }

            // The remaining names keep their original order, and both names are matched
            // case-insensitively.
            List<string> filteredList = new List<string>(propertiesAllowedToModify.Length);
            foreach (string propertyName in propertiesAllowedToModify)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals("logonHours", propertyName) &&
                    !StringComparer.OrdinalIgnoreCase.Equals("userWorkstations", propertyName))
                {
                    filteredList.Add(propertyName);
                }
            }
            return filteredList.ToArray();
        }

        /// <summary>
        /// Adds property pattern information for each property in the list.
        /// </summary>
		private void AddPropertyPatternsInformation(Dictionary<string, PropertyEditorInfo> editorInfoItems)
		{
            // Get effective property pattern items
            ICollection<IAdmPropertyPattern> propertyPatterns = GetEffectivePropertyPatterns();
            // Pattern items are keyed by the property they describe, compared case-insensitively
            // to match the editor dictionary.
            Dictionary<string, IAdmPropertyPatternItem> propertyPatternItems =
                new Dictionary<string, IAdmPropertyPatternItem>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmPropertyPattern propertyPattern in propertyPatterns)
            {
                foreach (IAdmPropertyPatternItem propertyPatternItem in (System.Collections.IEnumerable)propertyPattern.Items)
                {
                    ((IADs)propertyPatternItem).GetInfoEx(new object[] 
                    {
                        "adm-AttributeName",
                        "adm-PropertyDefaultValue",
                        "adm-PropertyDefaultValueType",
                        "adm-PropertyConstraints",
                        "adm-IsPropertyRequired"
                    }, 0);

                    // GetInfoEx above loads the five listed attributes in one call before the
                    // typed properties are read. An item with no attribute name is skipped.
                    string propertyName;
                    try
                    {
                        propertyName = propertyPatternItem.PropertyName;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        const uint E_ADS_PROPERTY_NOT_FOUND = 0x8000500D;
                        if (ex.ErrorCode != unchecked((int)E_ADS_PROPERTY_NOT_FOUND))
                        {
                            throw;
                        }

                        continue;
                    }

                    // When several patterns cover the same property, the first item met wins.
                    // Patterns are visited in the order GetEffectivePropertyPatterns returned
                    // them.
                    if (!propertyPatternItems.ContainsKey(propertyName))
                    {
                        propertyPatternItems.Add(propertyName, propertyPatternItem);
                    }
                }
            }

            // Retrieve information from property pattern items and copy it
            // to list items
            foreach (KeyValuePair<string, IAdmPropertyPatternItem> pair in propertyPatternItems)
            {
                PropertyEditorInfo editorInfo;
                // Pattern items for properties that have no editor on this form are ignored.
                if (editorInfoItems.TryGetValue(pair.Key, out editorInfo))
                {
                    bool required = false;
                    try
                    {
                        // A missing required flag leaves the property not required. Other COM
                        // errors propagate.
                        required = pair.Value.IsPropertyRequired;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
                        if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
                        {
                            throw;
                        }
                    }

                    object defaultPropertyValue = null;
                    // A default value is read only on a creation form, or on an existing object
                    // when the item asks for a default during editing. Otherwise it stays null.
                    if (!View.TargetObjectContext.Snapshot.IsObjectBound || pair.Value.GenerateDefaultValueDuringEditing)
                    {
                        try
                        {
                            defaultPropertyValue = pair.Value.DefaultValue;
                        }
                        catch (System.Runtime.InteropServices.COMException ex)
                        {
                            const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
                            if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
                            {
                                throw;
                            }
                        }
                    }

                    IAdmPropertyPatternConstraints constraints = null;
                    try
                    {
                        // Missing constraints leave the value null rather than failing.
                        constraints = pair.Value.GetConstraints();
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
                        if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
                        {
                            throw;
                        }
                    }

                    // Each editor gets pattern info from at most one item, because the item
                    // dictionary holds one item per property.
                    editorInfo.PropertyPatternInfo = new PropertyPatternInfo(
                        required,
                        defaultPropertyValue,
                        constraints);
                }
            }
		}

        /// <summary>
        /// Gets all effective property patterns.
        /// </summary>
        private ICollection<IAdmPropertyPattern> GetEffectivePropertyPatterns()
        {
            // Failures here are silent. If the container cannot be read, an empty list is
            // returned. A single pattern that fails to load is skipped without affecting the rest.
            string configurationRoot = View.ExecutionContext.NearestService.Backend.GetConfigurationContainerPath("PropertyPatterns");

            List<IAdmPropertyPattern> propertyPatternsInUse = new List<IAdmPropertyPattern>();

            /* Retrieve effective property patterns */
            try
            {
                IAdmPropertyPatternContainer propertyPatternContainer = AdmObjectFactory.GetObject<IAdmPropertyPatternContainer>(configurationRoot, 
                    View.ExecutionContext.CurrentUser.Identity.Credential, ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_NONSECURE_READ_WRITE);
                // The service returns the effective patterns as an array holding one GUID byte
                // array per pattern.
                object[] objectPickerContainerPaths = (object[]) propertyPatternContainer.GetEffectivePropertyPatterns(View.TargetObjectContext.DirectoryObject);

                for (int i = 0; i < objectPickerContainerPaths.Length; i++)
                {
                    try
                    {
                        string directoryPath = View.ExecutionContext.NearestService.Backend.DnsHostName + ":" + View.ExecutionContext.NearestService.Backend.PortNumber;
                        // Each GUID becomes a path on the nearest service's host and port, so the
                        // pattern is bound by GUID rather than by name.
                        AdsPath path = new AdsPath("Adaxes", directoryPath, new Guid((byte[]) objectPickerContainerPaths[i]));

                        IAdmPropertyPattern propertyPattern = AdmObjectFactory.GetObject<IAdmPropertyPattern>(path, View.ExecutionContext.CurrentUser.Identity.Credential,
                            ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_NONSECURE_READ_WRITE);
                        propertyPatternsInUse.Add(propertyPattern);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            return propertyPatternsInUse;
        }

        private Dictionary<string, PropertyEditorInfo> RetrieveEditorInfoFromSchema()
        {
            IAdmServiceSchema schema = View.ExecutionContext.NearestService.Schema;

            // The class's naming property marks the matching form property both as the naming
            // property and as required.
            IAdmClass objectClass = AdsiSchemaHelper.GetObjectClassByName(schema, View.TargetObjectContext.Snapshot.Class);
            string subclassNamingAttribute = (string)((IADsClass)objectClass).NamingProperties;

            ICollection<string> propertyNames = View.PropertyNames;
            Dictionary<string, bool> requiredPropertyOids = GetRequiredPropertyOids(objectClass);

            Dictionary<string, PropertyEditorInfo> editorInfoItems =
                new Dictionary<string, PropertyEditorInfo>(propertyNames.Count, StringComparer.OrdinalIgnoreCase);

            foreach (string propertyName in propertyNames)
            {
                IAdmProperty property;
                try
                {
                    property = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // A name unknown to the schema is skipped rather than failing the whole form.
                    // Any other COM error propagates.
                    const int E_ADS_UNKNOWN_OBJECT = unchecked((int)0x80005004);
                    if (ex.ErrorCode != E_ADS_UNKNOWN_OBJECT)
                    {
                        throw;
                    }
                    continue;
                }

                // Properties MinRange and MaxRange are optional, handle them separately
                int minRange = 0;
                // MinRange and MaxRange stay 0 when reading them raises any COM error.
                try
                {
                    minRange = ((IADsProperty)property).MinRange;
                }
                catch (System.Runtime.InteropServices.COMException)
                { }

                int maxRange = 0;
                try
                {
                    maxRange = ((IADsProperty)property).MaxRange;
                }
                catch (System.Runtime.InteropServices.COMException)
                { }

                // Create a PropertyEditorInfo object
                bool namingPropertyValueRequired = StringComparer.OrdinalIgnoreCase.Equals(subclassNamingAttribute, propertyName);
                // A property is required when its OID is in the class's writable must-contain set,
                // or when it is the naming property. For example, a class that names by cn gets cn
                // marked required even if the set lacks it.
                bool valueRequired = requiredPropertyOids.ContainsKey(((IADsProperty)property).OID) || namingPropertyValueRequired;
                PropertySchemaInfo propertySchemaInfo = new PropertySchemaInfo(namingPropertyValueRequired,
                    AdsiSchemaHelper.GetPropertyAdsType(property), ((IADsProperty)property).MultiValued, valueRequired, minRange, maxRange);
                PropertyEditorInfo editorInfo = new PropertyEditorInfo(propertyName, propertySchemaInfo);
                // Indexer assignment means a name listed twice in PropertyNames, in any case,
                // keeps only its last entry.
                editorInfoItems[propertyName] = editorInfo;
            }

            return editorInfoItems;
        }

        private static Dictionary<string, bool> GetRequiredPropertyOids(IAdmClass targetObjectClass)
        {
            Dictionary<string, bool> requiredPropertyOids =
                new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            // The two attribute-type flags are combined into a single filter value for
            // FindAttributes.
            IADsCollection requiredPropertyOidCollection =
                targetObjectClass.FindAttributes((int)(ADS_ATTRIBUTE_TYPE_ENUM.AD_ATTR_WRITABLE | ADS_ATTRIBUTE_TYPE_ENUM.AD_ATTR_MUST_CONTAIN));
            foreach (string requiredPropertyOid in requiredPropertyOidCollection)
            {
                // Only the keys are used, through ContainsKey in RetrieveEditorInfoFromSchema.
                // Duplicate OIDs collapse into one key, compared case-insensitively.
                requiredPropertyOids[requiredPropertyOid] = false;
            }

            return requiredPropertyOids;
        }

    }
}
