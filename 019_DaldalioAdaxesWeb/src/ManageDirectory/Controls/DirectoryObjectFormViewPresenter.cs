/*
 * Builds a form for viewing and editing directory objects. From the service schema, property
 * patterns, the caller's modify permissions and the object's current values it makes a model with
 * one entry per property, binds that model to the view's editor sections, and gathers the edits
 * into a modification map that is passed to the view on save. The presenter hooks the view's Load
 * event. A flag kept in control state records whether the first load has already run. Later loads
 * use that flag to skip on-load value generation, initial-modification overwrites of editable
 * properties, and the rebuild of invisible editors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    /// <summary>
    /// Drives a view that exposes form sections, a collection of invisible editors and a save
    /// callback. The nested view interface lists the members it needs beyond the shared form view
    /// contract.
    /// </summary>
    public class DirectoryObjectFormViewPresenter : AuthenticatedUserPresenter<DirectoryObjectFormViewPresenter._IDirectoryObjectFormView>
    {
        /// <summary>
        /// Created on first access through ViewFacade and kept for the presenter's lifetime, so the
        /// view's sections are split into groups only once.
        /// </summary>
        private DirectoryObjectFormViewFacade viewFacade;
        /// <summary>
        /// Property model for the current target. ReloadData sets it to null, so the next access
        /// through TargetObjectInfo rebuilds it from the schema and the current values.
        /// </summary>
        private TargetObjectInfoContainer targetObjectInfo;
        /// <summary>
        /// Persisted through control state and true once LoadData has run, in this request or an
        /// earlier one. It limits default generation to SkipOnLoadGeneration, applies initial
        /// modifications only to non-editable properties and skips the invisible-editor rebuild.
        /// </summary>
        private bool firstLoadingPerformed;
        /// <summary>
        /// Set at the end of LoadData and not persisted. It stops View_Load from loading a second
        /// time in a request where ReloadData has already loaded.
        /// </summary>
        private bool isDataLoaded;

        public DirectoryObjectFormViewPresenter(_IDirectoryObjectFormView view)
            : base(view)
        {
            // Loading is tied to the view's Load event, and View_Load decides whether a load is
            // still needed.
            View.Load += View_Load;
        }
        
        /// <summary>
        /// Requests control state. The only value saved there is the firstLoadingPerformed flag.
        /// </summary>
        protected override bool RequiredControlState
        {
            get 
            {
                return true;
            }
        }

        #region Control state related methods

        protected override void LoadControlState(object state)
        {
            // With no saved state, as on the first request, the flag keeps its default value of
            // false.
            if (state == null)
            {
                return;
            }
            // The state is the boxed bool returned by SaveControlState.
            firstLoadingPerformed = (bool)state;
        }

        protected override object SaveControlState()
        {
            return firstLoadingPerformed;
        }

        #endregion // Control state related methods

        private DirectoryObjectFormViewFacade ViewFacade
        {
            get
            {
                if (viewFacade == null)
                {
                    viewFacade = new DirectoryObjectFormViewFacade(View);
                }
                return viewFacade;
            }
        }

        /// <summary>
        /// The container's constructor queries the schema, patterns, permissions and values, so
        /// this work runs on first access and again after ReloadData clears the field.
        /// </summary>
        private TargetObjectInfoContainer TargetObjectInfo
        {
            get
            {
                if (targetObjectInfo == null)
                {
                    targetObjectInfo = new TargetObjectInfoContainer(this);
                }
                return targetObjectInfo;
            }
        }

        #region Inner classes

        /// <summary>
        /// Sorts the view's sections by kind once, when it is constructed, and gives flattened
        /// access to the editors they hold.
        /// </summary>
        private class DirectoryObjectFormViewFacade
        {
            private List<IDirectoryObjectFormViewPropertiesSection> propertiesSections;
            public List<IDirectoryObjectFormViewPropertiesSection> PropertiesSections
            {
                get 
                {
                    return propertiesSections;
                }
            }
            
            private List<IDirectoryObjectCustomSection> customSections;
            public List<IDirectoryObjectCustomSection> CustomSections 
            {
                get
                {
                    return customSections;
                }
            }
            
            private IDirectoryObjectAdditionalPropertiesSection additionalPropertiesSection;
            public IDirectoryObjectAdditionalPropertiesSection AdditionalPropertiesSection
            {
                get
                {
                    return additionalPropertiesSection;
                }
            }

            private _IDirectoryObjectFormView formView;
            public _IDirectoryObjectFormView FormView
            {
                get
                {
                    return formView;
                }
            }

            public DirectoryObjectFormViewFacade(_IDirectoryObjectFormView formView)
            {
                this.formView = formView;

                propertiesSections = new List<IDirectoryObjectFormViewPropertiesSection>();
                customSections = new List<IDirectoryObjectCustomSection>();

                // Always-visible sections are processed first, so property sections keep that
                // order. If both groups contain an additional-properties section, the one
                // processed last is kept.
                InitSections(formView.AlwaysVisibleSections);
                InitSections(formView.HiddenByDefaultSections);
            }
            
            /// <summary>
            /// Concatenates the affected names of every editor in the property sections. Duplicates
            /// are kept, and invisible editors are not included, which differs from GetAllEditors.
            /// </summary>
            public List<string> GetAllAffectedPropertyNames()
            {
                List<string> ret = new List<string>();
                foreach (IDirectoryObjectFormViewPropertiesSection section in PropertiesSections)
                {
                    foreach (IPropertyEditor editor in section.Editors)
                    {
                        ret.AddRange(editor.AffectedPropertyNames);
                    }
                }
                return ret;
            }

            /// <summary>
            /// Returns the editors of the property sections in section order, followed by the
            /// view's invisible editors. It is used for resetting, for collecting modifications and
            /// for the editable-controls check.
            /// </summary>
            public List<IPropertyEditor> GetAllEditors()
            {
                List<IPropertyEditor> ret = new List<IPropertyEditor>();
                foreach (IDirectoryObjectFormViewPropertiesSection section in propertiesSections)
                {
                    foreach (IPropertyEditor editor in section.Editors)
                    {
                        ret.Add(editor);
                    }
                }
                foreach (IPropertyEditor editor in formView.InvisiblePropertyEditors)
                {
                    ret.Add(editor);
                }
                return ret;
            }

            /// <summary>
            /// A section that implements the properties-section interface goes to
            /// propertiesSections, and it also becomes the additional section if it implements that
            /// interface. Every other section is cast to a custom section and added.
            /// </summary>
            private void InitSections(IEnumerable sections)
            {
                foreach (object section in sections)
                {
                    IDirectoryObjectFormViewPropertiesSection formViewsection = 
                                                section as IDirectoryObjectFormViewPropertiesSection;
                    if (formViewsection != null)
                    {
                        propertiesSections.Add(formViewsection);

                        IDirectoryObjectAdditionalPropertiesSection addPropsSection =
                                                    section as IDirectoryObjectAdditionalPropertiesSection;
                        if (addPropsSection != null)
                        {
                            additionalPropertiesSection = addPropsSection;
                        }
                    }
                    else
                    {
                        IDirectoryObjectCustomSection customSection =
                                                section as IDirectoryObjectCustomSection;
                        customSections.Add(customSection);
                    }
                }
            }
        }


        /// <summary>
        /// LDAP naming attributes, compared case-insensitively. When one of these has an initial
        /// modification, its pattern default generation becomes SkipOnLoadGeneration instead of
        /// DisableGeneration.
        /// </summary>
        private static readonly HashSet<string> nameProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                                                                            {
                                                                                "cn",
                                                                                "ou",
                                                                                "userPrincipalName",
                                                                                "sAMAccountName",
                                                                                "displayName"
                                                                            };

        /// <summary>
        /// Fills the property model in a fixed order: schema entries, then pattern data, then
        /// editability, then values. Each later step only updates keys that were created from the
        /// schema or from the view's custom definitions, so the schema step has to run first.
        /// </summary>
        private class TargetObjectInfoContainer
        {
            private Dictionary<string, PropertyInfo> properties;
            public Dictionary<string, PropertyInfo> Properties
            {
                get
                {
                    return properties;
                }
            }

            private IAdmClass targetObjectClass;
            public IAdmClass TargetObjectClass
            {
                get
                {
                    return targetObjectClass;
                }
            }

            public TargetObjectInfoContainer(DirectoryObjectFormViewPresenter parentPresenter)
            {
                CreatePropertiesFromSchema(parentPresenter);
                AddPropertyPatternsInformation(parentPresenter);
                AddPropertyEditableInfo(parentPresenter);
                SetPropertyValues(parentPresenter);
            }

            /// <summary>
            /// Returns the names whose attached pattern item marks them as required. For new
            /// objects this is used to add editors for required properties that no existing editor
            /// covers.
            /// </summary>
            public HashSet<string> GetRequiredByPropertyPatternsPropertyNames()
            {
                HashSet<string> ret = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, PropertyInfo> keyValuePair in Properties)
                {
                    if (keyValuePair.Value.PropertyPatternItemInfo != null &&
                        keyValuePair.Value.PropertyPatternItemInfo.IsPropertyRequired)
                    {
                        ret.Add(keyValuePair.Key);
                    }
                }
                return ret;
            }

            private void CreatePropertiesFromSchema(DirectoryObjectFormViewPresenter parentPresenter)
            {
                IAdmServiceSchema serviceSchema = parentPresenter.NearestService.Schema;

                ServiceSchemaPropertySyntaxDetector syntaxDetector = 
                    new ServiceSchemaPropertySyntaxDetector((Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema)serviceSchema);

                // Resolves the schema class of the primary target object. GetRequiredPropertyOids
                // and the later lookups rely on targetObjectClass being set here.
                targetObjectClass = AdsiSchemaHelper.GetObjectClassByName(serviceSchema,
                                    parentPresenter.ViewFacade.FormView.TargetObject.ObjectType);

                // A property counts as the RDN type when its LDAP name equals this naming property
                // case-insensitively. For example, cn is flagged for a class named by cn.
                string namingProperty = (string)((IADsClass)TargetObjectClass).NamingProperties;

                // The model covers every attribute of the class. GetPropertiesToAdd later queries
                // the same class with other flags.
                IADsCollection attributes = targetObjectClass.FindAttributes((int)ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_EVERYTHING);
                // Must run after targetObjectClass is assigned, because it queries that class for
                // its required attributes.
                HashSet<string> requiredOids = GetRequiredPropertyOids();
                // Keys are case-insensitive, so lookups by editor names, pattern names or resolved
                // alias names match whatever their casing.
                properties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (IAdmProperty prop in attributes)
                {
                    string propertyName = prop.LdapDisplayName;

                    // Both range values default to 0 whenever reading them throws a COMException.
                    int minRange = 0;
                    try
                    {
                        minRange = prop.MinRange;
                    }
                    catch (COMException)
                    {
                        // Ignore, Active Directory does not provide this information,
                        // and we does not need it for them.
                    }
                    int maxRange = 0;
                    try
                    {
                        maxRange = prop.MaxRange;
                    }
                    catch (COMException)
                    {
                        // Ignore, Active Directory does not provide this information,
                        // and we does not need it for them.
                    }



                    bool isRdnType = StringComparer.OrdinalIgnoreCase.Equals(namingProperty, propertyName);
                    // A property is required when its OID is in the class's set of required
                    // attributes.
                    bool isRequired = requiredOids.Contains(prop.OID);
                    PropertySchemaInfo schemaInfo = new PropertySchemaInfo(isRdnType,
                                                                           syntaxDetector.DetectPropertySyntax(propertyName),
                                                                           prop.MultiValued,
                                                                           isRequired,
                                                                           minRange,
                                                                           maxRange);
                    PropertyInfo propertyInfo = new PropertyInfo(propertyName, schemaInfo);
                    // Indexer assignment, so a repeated LDAP name replaces the earlier entry
                    // instead of throwing.
                    properties[propertyName] = propertyInfo;
                }

                // Custom definitions supplied by the view only fill gaps. An attribute from the
                // schema with the same name keeps its schema info.
                foreach (KeyValuePair<string, PropertySchemaInfo> customProp in parentPresenter.View.CustomPropertyDefinitions)
                {
                    if (!properties.ContainsKey(customProp.Key))
                    {
                        PropertyInfo customPropInfo = new PropertyInfo(customProp.Key, customProp.Value);
                        properties.Add(customProp.Key, customPropInfo);
                    }
                }
            }

            /// <summary>
            /// Attaches pattern items to properties and then parses default values. If the selected
            /// objects differ in type, with inetOrgPerson counted as user, it returns before both
            /// steps, so no pattern data and no defaults are attached.
            /// </summary>
            private void AddPropertyPatternsInformation(DirectoryObjectFormViewPresenter parentPresenter)
            {
                // Obtain the type of selected objects (consider InetOrgPerson as a User)
                // Do not apply default value to properties if user and group objects are selected
                string objectType = null;
                // Example: a user and an inetOrgPerson both map to user, so patterns apply; a user
                // together with a group returns early.
                foreach (DirectoryObjectInfo o in parentPresenter.ViewFacade.FormView.TargetObjects)
                {
                    string type = o.ObjectType;

                    if (StringComparer.OrdinalIgnoreCase.Equals(type, "inetOrgPerson"))
                    {
                        type = "user";
                    }

                    if (objectType == null)
                    {
                        objectType = type;
                    }
                    else if (!StringComparer.OrdinalIgnoreCase.Equals(type, objectType))
                    {
                        return;
                    }
                }

                try
                {
                    // Patterns come only from a service that implements IAdmService2. With any
                    // other service every PropertyPatternItemInfo stays null.
                    IAdmService2 adminsService2 = parentPresenter.NearestService as IAdmService2;
                    if (adminsService2 != null)
                    {
                        // Effective patterns are queried for the primary target object only, even
                        // when several objects are selected.
                        IAdmPropertyPatternInfo[] patterns = Adsi.Utils.AdsiConvert.ToArray<IAdmPropertyPatternInfo>(
                                                        adminsService2.GetConfigurationQueries()
                                                            .GetEffectivePropertyPatterns(
                                                            parentPresenter.ViewFacade.FormView.TargetObject.AdmObject));

                        foreach (IAdmPropertyPatternInfo pattern in patterns)
                        {
                            string patternFullName = pattern.FullName;
                            foreach (IAdmPropertyPatternItemInfo patternItem in pattern.Items)
                            {
                                PropertyInfo propInfo;
                                // Pattern items for properties that are not in the model are
                                // ignored.
                                if (properties.TryGetValue(patternItem.PropertyName, out propInfo))
                                {
                                    // When several patterns cover the same property, the first one
                                    // creates the item and each later one is merged into it along
                                    // with its pattern name.
                                    if (propInfo.PropertyPatternItemInfo != null)
                                    {
                                        propInfo.PropertyPatternItemInfo.Merge(patternItem, patternFullName);
                                    }
                                    else
                                    {
                                        bool ignoreValueGeneration = parentPresenter.View.IgnoreValueGenerationProperties.Contains(
                                            patternItem.PropertyName);

                                        // Existing objects get their item from CreateForEditor and
                                        // objects being created get it from CreateForCreator.
                                        if (parentPresenter.ViewFacade.FormView.TargetObject.IsObjectBound)
                                        {
                                            propInfo.PropertyPatternItemInfo = PropertyPatternItemInfo.CreateForEditor(
                                                                                                    patternItem,
                                                                                                    ignoreValueGeneration,
                                                                                                    patternFullName);
                                        }
                                        else 
                                        {
                                            propInfo.PropertyPatternItemInfo = PropertyPatternItemInfo.CreateForCreator(
                                                                                                    patternItem,
                                                                                                    ignoreValueGeneration,
                                                                                                    patternFullName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // If any exception - ignore the settings
                }

                // Runs even after a failure while reading patterns, using whatever pattern items
                // were attached before that failure.
                ParseDefaultValues(parentPresenter);
            }

            /// <summary>
            /// For each property with a pattern default, stores the default parsed against this
            /// object's aliases and values, and chooses its generation mode.
            /// </summary>
            private void ParseDefaultValues(DirectoryObjectFormViewPresenter parentPresenter)
            {
                PropertyAliasResolver resolver = new PropertyAliasResolver(parentPresenter.ViewFacade.FormView.TargetObject,
                                                        parentPresenter.NearestService.Schema);
                ServiceSchemaPropertySyntaxDetector syntaxDetector = 
                                                    new ServiceSchemaPropertySyntaxDetector(
                                                            (Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema)parentPresenter.NearestService.Schema);
                IPropertyValueRetriever targetObjectPropertyValueRetriever = new PropertyValueRetriever(
                                                        parentPresenter.ViewFacade.FormView.TargetObject);

                ResolveValueReferenceContext context = new ResolveValueReferenceContext(resolver,
                                                                                        targetObjectPropertyValueRetriever,
                                                                                        syntaxDetector);

                // The UPN modifier is registered only for DN paths, because it takes the domain
                // derived from the object's path.
                if (parentPresenter.ViewFacade.FormView.TargetObject.Path.PathType == AdsPathType.DN)
                {
                    context.RegisterValueModifier(Ldap.AttributeNames.UserPrincipalName, new UpnGeneratedValueModifier(
                                                    context.DirectoryTypes, AdsiHelper.GetObjectDomain(
                                                    parentPresenter.ViewFacade.FormView.TargetObject.Path), null));
                }

                // Auto-generation is enabled only when exactly one object is targeted; for
                // example, two selected objects set it to false.
                parentPresenter.ViewFacade.FormView.ValueAutoGenerationEnabled = 
                    (parentPresenter.View.TargetObjects.Count == 1);

                foreach (KeyValuePair<string, PropertyInfo> keyValuePair in properties)
                {
                    if (keyValuePair.Value.PropertyPatternItemInfo != null &&
                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo != null)
                    {
                        // Parsing uses the context built above: alias resolution against the
                        // class, the target's current values, schema syntax and any registered UPN
                        // modifier.
                        PropertyValueWithValueReferences valueWithReferences =
                            PropertyValueWithValueReferencesFactory.Create(keyValuePair.Key,
                                keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.DefaultValue, context);
                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.ParsedDefaultValue =
                            valueWithReferences;

                        PropertyPatternGenerateDefaultValueMode mode = PropertyPatternGenerateDefaultValueMode.Normal;

                        // A load after the first, or a view with GenerateValuesOnLoad off, gets
                        // SkipOnLoadGeneration, otherwise Normal. With SkipOnLoadGeneration,
                        // ResolveValueReferences uses the property's current value instead of its
                        // default expression.
                        if (parentPresenter.firstLoadingPerformed || !parentPresenter.View.GenerateValuesOnLoad)
                        {
                            mode = PropertyPatternGenerateDefaultValueMode.SkipOnLoadGeneration;
                        }

                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode = mode;
                    }
                }

            }

            /// <summary>
            /// Permission checks are skipped for creation, for multi-selection and when the view
            /// asks for it, and then every property becomes editable. Otherwise only the properties
            /// the service reports as modifiable become editable, and the RDN properties are locked
            /// again if the object cannot be renamed.
            /// </summary>
            private void AddPropertyEditableInfo(DirectoryObjectFormViewPresenter parentPresenter)
            {
                BoundDirectoryObjectInfo targetDirectoryObject = parentPresenter.ViewFacade.FormView.TargetObject;
                ReadOnlyCollection<DirectoryObjectInfo> targetDirectoryObjects =
                                                        parentPresenter.ViewFacade.FormView.TargetObjects;

                IAdmAllowedOperationsInfo allowedOperationsInfo = 
                                    (IAdmAllowedOperationsInfo)targetDirectoryObject.AdmObject;


                // Skip access checks if the SkipPermissionCheck property of the view is set
                // to "true" or the creating new object is in progress or multiple objects are
                // selected
                if (parentPresenter.View.SkipAccessControlChecks 
                    || !targetDirectoryObject.IsObjectBound 
                    || targetDirectoryObjects.Count > 1)
                {
                    foreach (KeyValuePair<string, PropertyInfo> allPropertyInfo in properties)
                    {
                        allPropertyInfo.Value.Editable = true;
                    }
                    return;
                }

                // The allowed list may name properties that are not in the model, and TryGetValue
                // skips them.
                string[] propertiesAllowedToModify = (string[])allowedOperationsInfo.PropertiesAllowedToModify;
                propertiesAllowedToModify = FilterSpecialProperties(propertiesAllowedToModify, targetDirectoryObject);
                for (int i = 0; i < propertiesAllowedToModify.Length; i++)
                {
                    PropertyInfo prop;
                    if (properties.TryGetValue(propertiesAllowedToModify[i], out prop))
                    {
                        prop.Editable = true;
                    }
                }

                // Renaming is checked separately from attribute permissions, so the naming
                // attribute is locked even when it is in the allowed list.
                if (!allowedOperationsInfo.CanBeRenamed)
                {
                     foreach (KeyValuePair<string, PropertyInfo> allPropertyInfo in properties)
                    {
                        if (allPropertyInfo.Value.SchemaInfo.IsRdnType)
                        {
                            allPropertyInfo.Value.Editable = false;
                        }
                    }
                }                
            }

            /// <summary>
            /// disable access to "Logon Hours", "Logon Workstations" properties for the Domain Administrator
            /// </summary>
            /// <param name="propertiesAllowedToModify"></param>
            /// <param name="targetObject"></param>
            /// <returns></returns>
            private static string[] FilterSpecialProperties(string[] propertiesAllowedToModify,
                                                             BoundDirectoryObjectInfo targetObject)
            {
                // Only user objects with a loaded objectSid are filtered. Every other object gets
                // the input array back unchanged.
                if (!StringComparer.OrdinalIgnoreCase.Equals(targetObject.ObjectType, "user"))
                {
                    return propertiesAllowedToModify;
                }

                if (!targetObject.Contains("objectSid"))
                {
                    return propertiesAllowedToModify;
                }

                byte[] binSid = targetObject.GetPropertyValue<byte[]>("objectSid");

                // The binary SID is read from offset 0 and checked against the built-in
                // administrator and krbtgt account SIDs. For either account, logonHours and
                // userWorkstations are removed, so they stay non-editable.
                Sid userSid = new Sid(binSid, 0);
                if (!userSid.IsWellKnown(WellKnownSidType.AccountKrbtgtSid) && 
                    !userSid.IsWellKnown(WellKnownSidType.AccountAdministratorSid))
                {
                    return propertiesAllowedToModify;                    
                }

                // Builds a new array instead of changing the input. For example, [cn, logonHours,
                // mail] becomes [cn, mail].
                List<string> result = new List<string>(propertiesAllowedToModify.Length);
                foreach (string s in propertiesAllowedToModify)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals("logonHours", s) ||
                        StringComparer.OrdinalIgnoreCase.Equals("userWorkstations", s))
                    {
                        continue;
                    }
                    result.Add(s);
                }

                return result.ToArray();
            }

            /// <summary>
            /// With a single target, each present attribute's values are copied into both Values
            /// and OriginalValues. With several targets no current values are loaded; if on-load
            /// generation is on, each property with a pattern default gets that raw default as its
            /// only value.
            /// </summary>
            private void SetPropertyValues(DirectoryObjectFormViewPresenter parentPresenter)
            {
                if (parentPresenter.ViewFacade.FormView.TargetObjects.Count == 1)
                {
                    foreach (KeyValuePair<string, PropertyInfo> keyValuePair in properties)
                    {
                        if (parentPresenter.ViewFacade.FormView.TargetObject.Contains(keyValuePair.Key))
                        {
                            IList values = parentPresenter.ViewFacade.FormView.TargetObject[keyValuePair.Key];
                            for (int i = 0; i < values.Count; i++)
                            {
                                keyValuePair.Value.Values.Add(values[i]);
                                keyValuePair.Value.OriginalValues.Add(values[i]);
                            }
                        }
                    }
                }
                else if (parentPresenter.ViewFacade.FormView.GenerateValuesOnLoad)
                {
                    // set default values for multiple objects
                    foreach (KeyValuePair<string, PropertyInfo> keyValuePair in properties)
                    {
                        if (keyValuePair.Value.PropertyPatternItemInfo != null &&
                            keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo != null)
                        {
                            keyValuePair.Value.Values.Clear();
                            keyValuePair.Value.Values.Add(
                                keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.DefaultValue);
                        }
                    }
                }
            }

            /// <summary>
            /// Searches for mandatory attributes
            /// </summary>
            private HashSet<string> GetRequiredPropertyOids()
            {
                HashSet<string> requiredOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // The required query returns strings that CreatePropertiesFromSchema matches
                // against each property's OID.
                IADsCollection requiredProperties = targetObjectClass.FindAttributes((int)ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_REQUIRED);
                foreach (string requiredProp in requiredProperties)
                {
                    requiredOids.Add(requiredProp);
                }
                return requiredOids;
            }

        }

        /// <summary>
        /// Maps a property name or alias to a name that the target object's class actually has. It
        /// is used when default values are parsed.
        /// </summary>
        private class PropertyAliasResolver : IPropertyAliasResolver
        {
            BoundDirectoryObjectInfo targetObject;

            IADsCollection objectClassProperties;

            IAdmServiceSchema serviceSchema;

            public PropertyAliasResolver(BoundDirectoryObjectInfo targetObject,
                IAdmServiceSchema serviceSchema)
            {
                this.targetObject = targetObject;
                this.serviceSchema = serviceSchema;

                IAdmClass objectClass = AdsiSchemaHelper.GetObjectClassByName(serviceSchema, targetObject.ObjectType);
                // The class's attribute list is fetched once per resolver and reused for every
                // lookup.
                objectClassProperties = objectClass.FindAttributes((int)ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_EVERYTHING);
            }

            /// <summary>
            /// Returns the input if it is set on the object or is a class attribute. Otherwise it
            /// returns the first alias-cache name that is, and if there is none, the input
            /// unchanged.
            /// </summary>
            public string Resolve(string propertyNameOrAlias)
            {
                if (IsPropertyInTargetObjectClass(propertyNameOrAlias))
                {
                    return propertyNameOrAlias;
                }

                ReadOnlyCollection<string> attributesNames =
                                AttributeAliasesCache.Instance.GetAttributeNames(propertyNameOrAlias);
                if (attributesNames != null)
                {
                    foreach (string name in attributesNames)
                    {
                        if (IsPropertyInTargetObjectClass(name))
                        {
                            return name;
                        }
                    }
                }
                return propertyNameOrAlias;
            }

            /// <summary>
            /// A value set on the object counts without checking the schema. Otherwise the name is
            /// looked up in the schema and its OID in the class's attribute collection.
            /// </summary>
            private bool IsPropertyInTargetObjectClass(string propertyName)
            {
                if (targetObject.Contains(propertyName))
                {
                    return true;
                }

                try
                {
                    IAdmProperty prop = AdsiSchemaHelper.GetPropertyByName(serviceSchema, propertyName);

                    if (objectClassProperties.GetObject(prop.OID) != null)
                    {
                        return true; 
                    }
                }
                catch (COMException)
                {
                    // it is normal here, because GetObject throws an exception
                    // when such a property does not exist. So, just ignore
                }
                return false;
            }
        }

        /// <summary>
        /// Gives default-value expressions access to the target object's current values.
        /// </summary>
        private class PropertyValueRetriever : IPropertyValueRetriever
        {
            DirectoryObjectInfo targetObject;

            public PropertyValueRetriever(DirectoryObjectInfo targetObject)
            {
                this.targetObject = targetObject;
            }

            /// <summary>
            /// Returns a copy of the loaded values as an array. If objectClass is not loaded it
            /// falls back to the object type, so a user yields ["user"]. Any other missing property
            /// yields null.
            /// </summary>
            public object[] GetPropertyValues(string propertyName)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

                if (targetObject.Contains(propertyName))
                {
                    IList values = targetObject[propertyName];
                    object[] result = new object[values.Count];
                    values.CopyTo(result, 0);
                    return result;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectClass")) 
                {
                    return new object[] { targetObject.ObjectType };
                }

                return null;
            }
        }

        /// <summary>
        /// Orders entries by display name, case-insensitively, for the add-property lists, using a
        /// single shared instance.
        /// </summary>
        private class PropertyDisplayNameComparer : Comparer<PropertyDisplayInfo>
        {
            public static PropertyDisplayNameComparer Instance
            {
                get
                {
                    return instance;
                }
            }

            private static readonly PropertyDisplayNameComparer instance = new PropertyDisplayNameComparer();

            public override int Compare(PropertyDisplayInfo x, PropertyDisplayInfo y)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(x.PropertyDisplayName, y.PropertyDisplayName);
            }
        }
        #endregion // Inner classes

        /// <summary>
        /// Extra view members this presenter needs: the invisible editor collection, the
        /// auto-generation switch set in ParseDefaultValues, and the save callback called by
        /// RaiseSaveEvent.
        /// </summary>
        public interface _IDirectoryObjectFormView : IDirectoryObjectFormView
        {
            IInvisiblePropertyEditorCollection InvisiblePropertyEditors
            {
                get;
            }

            bool ValueAutoGenerationEnabled
            {
                get;
                set;
            }

            void OnSave(DirectoryObjectFormViewSaveEventArgs args);
        }

        #region Methods

        /// <summary>
        /// Adds every name that a property-section editor affects, plus "*", to the caller's set.
        /// Invisible editors and custom sections are not consulted.
        /// </summary>
        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            foreach (IDirectoryObjectFormViewPropertiesSection section in ViewFacade.PropertiesSections)
            {
                foreach (IPropertyEditor editor in section.Editors)
                {
                    requiredProperties.UnionWith(editor.AffectedPropertyNames);
                }
            }

            requiredProperties.Add("*");
        }

        /// <summary>
        /// Clears the cached model and both load flags, so LoadData runs as a first load again.
        /// That re-enables on-load generation, initial modifications for editable properties and
        /// the invisible-editor rebuild.
        /// </summary>
        public void ReloadData()
        {
            firstLoadingPerformed = false;
            isDataLoaded = false;
            targetObjectInfo = null;

            // Resetting goes through GetAllEditors, which still includes the invisible editors,
            // before they are cleared.
            foreach (IPropertyEditor editor in ViewFacade.GetAllEditors())
            {
                editor.ResetValues();
            }
            View.InvisiblePropertyEditors.Clear();
            LoadData();
        }

        /// <summary>
        /// Gathers the modifications of every editor with editable controls and merges entries for
        /// the same property name. Each custom section then adds its own entries to the same map.
        /// </summary>
        public IDictionary<string, PropertyModification> GetModifications()
        {
            IDictionary<string, PropertyModification> modificationMap =
                                new Dictionary<string, PropertyModification>(StringComparer.OrdinalIgnoreCase);

            foreach (IPropertyEditor editor in ViewFacade.GetAllEditors())
            {
                AddEditorModifications(modificationMap, editor);
            }

            foreach (IDirectoryObjectCustomSection customSection in ViewFacade.CustomSections)
            {
                customSection.AddSectionModifications(modificationMap);
            }

            return modificationMap;
        }

        /// <summary>
        /// The load sequence. Custom sections are bound first. Initial modifications are applied
        /// before values are resolved, and values are resolved before editors bind. The additional
        /// section and the invisible editors come last, so the lists of affected names are complete
        /// by then.
        /// </summary>
        private void LoadData()
        {
            // Without a target object the form is hidden and isDataLoaded stays false.
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }
            View.Visible = true;

            foreach (IDirectoryObjectCustomSection customSection in ViewFacade.CustomSections)
            {
                customSection.InitSection(View.TargetObject);
                // The first access to TargetObjectInfo builds the model. If there are no custom
                // sections, that happens in SetInitialModifications.
                customSection.DataBind(TargetObjectInfo.Properties);
            }

            SetInitialModifications();
            // Resolution on the server happens only on the first load of a single object with both
            // generation flags on. For example, two selected objects skip it even on the first
            // load.
            if (!firstLoadingPerformed &&
                (View.TargetObjects.Count == 1) &&
                View.GenerateValuesOnLoad &&
                View.GenerateValuesOnServerSide)
            {
                ResolveValueReferences();
            }


            foreach (IDirectoryObjectFormViewPropertiesSection section in ViewFacade.PropertiesSections)
            {
                foreach (IPropertyEditor editor in section.Editors)
                {
                    editor.DataBind(TargetObjectInfo.Properties);
                }
            }

            LoadAdditionalPropertiesSection();

            // Invisible editors are rebuilt only on the first load. On later requests only the add
            // and remove handlers adjust them.
            if (!firstLoadingPerformed)
            {
                AdjustInvisibleAffectedProperties();
            }

            // The save button is enabled if any editor, visible or invisible, or any custom
            // section reports editable controls.
            bool containsEditableControls = false;
            foreach (IPropertyEditor editor in ViewFacade.GetAllEditors())
            {
                if (editor.ContainsEditableControls)
                {
                    containsEditableControls = true;
                }
            }
            foreach (IDirectoryObjectCustomSection customSection in ViewFacade.CustomSections)
            {
                if (customSection.ContainsEditableControls)
                {
                    containsEditableControls = true;
                }
            }

            ViewFacade.FormView.SaveButton.Click += SaveButton_Click;
            ViewFacade.FormView.SaveButton.Enabled = containsEditableControls;

            // Marked as done before the immediate save below can run.
            firstLoadingPerformed = true;
            // A form with no sections raises the save event at once. The map then holds only what
            // invisible editors report.
            if (ViewFacade.PropertiesSections.Count == 0 && ViewFacade.CustomSections.Count == 0)
            {
                RaiseSaveEvent();    
            }
            isDataLoaded = true;
        }

        private void LoadAdditionalPropertiesSection()
        {
            if (ViewFacade.AdditionalPropertiesSection == null)
            {
                return;
            }

            // On the first load of an object being created, properties required by patterns that
            // no editor covers get editors in the additional section.
            if (!firstLoadingPerformed && !View.TargetObject.IsObjectBound)
            {
                AddRequiredNotAffectedProperties();
            }

            LoadAddPropertyDropDownListProperties();

            // Subscriptions to add and remove requests from the additional section.
            ViewFacade.AdditionalPropertiesSection.AddPropertyRollupButton.AddProperty +=
                                                                AddPropertyButton_Click;
            ViewFacade.AdditionalPropertiesSection.RemoveEditor +=
                                                                AdditionalPropertiesSection_RemoveEditor;
        }

        /// <summary>
        /// Takes the required names minus every name a property-section editor covers. For example,
        /// required {cn, description} with cn already edited adds an editor for description only.
        /// </summary>
        private void AddRequiredNotAffectedProperties()
        {
            List<string> allAffectedPropertyNames = ViewFacade.GetAllAffectedPropertyNames();
            HashSet<string> requiredProperties = TargetObjectInfo.GetRequiredByPropertyPatternsPropertyNames();
            requiredProperties.ExceptWith(allAffectedPropertyNames);

            foreach (string propName in requiredProperties)
            {
                IPropertyEditor propEditor;
                propEditor = ViewFacade.AdditionalPropertiesSection.CreateAndAddEditorForProperty(propName);
                propEditor.DataBind(TargetObjectInfo.Properties);
            }
        }

        /// <summary>
        /// Refreshes both lists whenever the set of editors changes. Each list leaves out names
        /// that an editor already covers.
        /// </summary>
        private void LoadAddPropertyDropDownListProperties()
        {
            List<string> allAffectedPropertyNames = ViewFacade.GetAllAffectedPropertyNames();

            // Two lists are built from the same set of excluded names: all attributes and
            // the default UI attributes (the useful list).
            IList<PropertyDisplayInfo> properties = GetPropertiesToAdd(ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_EVERYTHING,
                                                        allAffectedPropertyNames);

            IList<PropertyDisplayInfo> opExpProperties = GetPropertiesToAdd(
                                                        ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES,
                                                        allAffectedPropertyNames);

            ViewFacade.AdditionalPropertiesSection.AddPropertyRollupButton.SetPropertiesToDisplay(
                properties, opExpProperties);
        }

        /// <summary>
        /// Lists the target class's attributes that are not system-only for the given query, minus
        /// the excluded names, as pairs of name and display name sorted case-insensitively by
        /// display name.
        /// </summary>
        private IList<PropertyDisplayInfo> GetPropertiesToAdd(
            ADM_ATTRIBUTESQUERY_ENUM queryOptions,
            ICollection<string> propertiesDoNotAdd)
        {
            // retrieve properties that are allowed to be displayed 
            // to user and are not currently displayed

            IADsCollection properties = TargetObjectInfo.TargetObjectClass.FindAttributes((int)queryOptions);
            HashSet<string> propertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmProperty prop in properties)
            {
                if (!prop.SystemOnly)
                {
                    propertyNames.Add(prop.LdapDisplayName);
                }
            }

            // avoid adding properties that do not need
            propertyNames.ExceptWith(propertiesDoNotAdd);

            // construct PropInfo array with display names for each property
            List<PropertyDisplayInfo> propsForDropDownList = new List<PropertyDisplayInfo>(propertyNames.Count);
            foreach (string propName in propertyNames)
            {
                // Display names are looked up in the schema of the service nearest to the view, in
                // the context of the target class.
                string displayName = AdsiSchemaHelper.GetPropertyDisplayName(propName,
                                                ((IAdmSchemaObject)TargetObjectInfo.TargetObjectClass).LdapDisplayName,
                                                AdsiSchemaHelper.GetNearestServiceSchema(View));
                PropertyDisplayInfo row = new PropertyDisplayInfo(propName, displayName);
                propsForDropDownList.Add(row);
            }

            // sort properties by their displayed names
            propsForDropDownList.Sort(PropertyDisplayNameComparer.Instance);
            return propsForDropDownList;
        }

        /// <summary>
        /// Brings the invisible editors in line with the properties that need one. It removes
        /// editors that cover more or fewer than one property or a property no longer needed, takes
        /// kept names out of the set, and creates editors for the names left over.
        /// </summary>
        private void AdjustInvisibleAffectedProperties()
        {
            HashSet<string> propertiesForInvisibleEditors = FindPropertiesForInvisibleEditors();

            List<IPropertyEditor> editorsToRemove = new List<IPropertyEditor>();

            foreach (IPropertyEditor editor in ViewFacade.FormView.InvisiblePropertyEditors)
            {
                ICollection<string> affectedPropertyNames = editor.AffectedPropertyNames;
                // It can not has more than 1 property, because there is no compound editor,
                // that has invisible part (actually, at the moment it is only for 
                // PropertyPattern Input fields)
                if (affectedPropertyNames.Count != 1)
                {
                    editorsToRemove.Add(editor);
                    continue;
                }

                // On a one-element set, IsSupersetOf checks that the single property is still
                // needed. A second editor for the same property is removed here, because the first
                // one already took its name out of the set.
                if (!propertiesForInvisibleEditors.IsSupersetOf(affectedPropertyNames))
                {
                    editorsToRemove.Add(editor);
                    continue;
                }
                propertiesForInvisibleEditors.ExceptWith(affectedPropertyNames);

            }

            foreach (IPropertyEditor editor in editorsToRemove)
            {
                ViewFacade.FormView.InvisiblePropertyEditors.Remove(editor);
            }

            if (propertiesForInvisibleEditors.Count == 0)
            {
                return;
            }

            CreateInvisibleEditorsForProperties(propertiesForInvisibleEditors);
        }

        /// <summary>
        /// A property needs an invisible editor if it has an initial modification or a pattern
        /// default; every property its parsed default refers to is needed too. Names that a
        /// property-section editor covers are removed at the end.
        /// </summary>
        private HashSet<string> FindPropertiesForInvisibleEditors()
        {
            HashSet<string> result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (KeyValuePair<string, PropertyInfo> keyValuePair in TargetObjectInfo.Properties)
            {
                if (View.InitialModifications.ContainsKey(keyValuePair.Key) ||
                    (keyValuePair.Value.PropertyPatternItemInfo != null && 
                     keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo != null))
                {
                    result.Add(keyValuePair.Key);

                    // add properties specified as references in a default value expression, too
                    if (keyValuePair.Value.PropertyPatternItemInfo != null &&
                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo != null &&
                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.ParsedDefaultValue != null)
                    {
                        PropertyValueWithValueReferences valueWithRef = keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.ParsedDefaultValue;
                        foreach (ValueReference reference in valueWithRef.FindAllValueReferences())
                        {
                            // Referenced names are added even if they have no model entry;
                            // CreateInvisibleEditorsForProperties skips those later.
                            result.Add(reference.ResolvedPropertyName);
                        }
                    }
                }
            }

            // remove those properties, that are bound strongly with editors
            foreach (string propName in ViewFacade.GetAllAffectedPropertyNames())
            {
                result.Remove(propName);
            }

            return result;
        }

        /// <summary>
        /// Editors are created only for names found in the model. Each one binds to a dictionary
        /// limited to those properties, not to the full model.
        /// </summary>
        private void CreateInvisibleEditorsForProperties(
            HashSet<string> propertiesToAdd)
        {
            Dictionary<string, PropertyInfo> props = new Dictionary<string, PropertyInfo>(
                                                                     propertiesToAdd.Count,
                                                                     StringComparer.OrdinalIgnoreCase);

            PropertyInfo propInfo;
            foreach (string s in propertiesToAdd)
            {
                if (TargetObjectInfo.Properties.TryGetValue(s, out propInfo))
                {
                    props.Add(s, propInfo);
                }
            }

            foreach (KeyValuePair<string, PropertyInfo> keyValuePair in props)
            {
                IPropertyEditor editor = ViewFacade.FormView.InvisiblePropertyEditors.CreateEditor(keyValuePair.Key);
                ViewFacade.FormView.InvisiblePropertyEditors.Add(editor);

                editor.DataBind(props);
            }
        }

        /// <summary>
        /// On the first load every property takes its initial modification. On later loads only
        /// non-editable properties do, so editable properties keep the values bound earlier.
        /// </summary>
        private void SetInitialModifications()
        {
            foreach (KeyValuePair<string, PropertyInfo> keyValuePair in TargetObjectInfo.Properties)
            {
                if ((!firstLoadingPerformed) || (!keyValuePair.Value.Editable))
                {
                    SetInitialModification(keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// Replaces the property's values with the view's initial modification. An exact object[]
        /// gives several values and any other non-null object gives one, so a string[] is stored as
        /// a single value; null clears the values. Properties without an entry are left untouched.
        /// </summary>
        private void SetInitialModification(PropertyInfo propertyInfo)
        {
            object modification;
            if (ViewFacade.FormView.InitialModifications.TryGetValue(propertyInfo.Name, out modification))
            {
                propertyInfo.Values.Clear();
                if (modification != null)
                {
                    if (modification.GetType() == typeof(object[]))
                    {
                        object[] values = (object[])modification;
                        foreach (object value in values)
                        {
                            propertyInfo.Values.Add(value);
                        }
                    }
                    else
                    {
                        propertyInfo.Values.Add(modification);
                    }
                }
                propertyInfo.IsModified = true; // The property should be modified

                if (propertyInfo.PropertyPatternItemInfo != null &&
                    propertyInfo.PropertyPatternItemInfo.DefaultValueInfo != null)
                {
                    PropertyPatternGenerateDefaultValueMode mode;
                    // For names (cn, sAMAccountName, userPrincipalName etc.)
                    // propertyPattern stored value should be displayed when the move operation
                    // is performed.
                    if (nameProperties.Contains(propertyInfo.Name))
                    {
                        mode = PropertyPatternGenerateDefaultValueMode.SkipOnLoadGeneration;
                    }
                    else
                    {
                        mode = PropertyPatternGenerateDefaultValueMode.DisableGeneration;
                    }

                    propertyInfo.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode =
                        mode;
                }

            }
        }

        /// <summary>
        /// Collects expressions to resolve. For Skip or Disable modes it takes the current first
        /// value, if non-null and not an empty string; for every other mode it takes the raw
        /// default expression. The processor resolves them against the target's AdmObject, and the
        /// results replace the properties' values.
        /// </summary>
        private void ResolveValueReferences()
        {
            ValueReferenceProcessor processor = new ValueReferenceProcessor(
                ViewFacade.FormView.TargetObject.AdmObject,
                View.Context);

            Dictionary<string, object> tempMap =
                new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach (KeyValuePair<string, PropertyInfo> keyValuePair in TargetObjectInfo.Properties)
            {
                if (keyValuePair.Value.PropertyPatternItemInfo != null &&
                    keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo != null)
                {
                    if (keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode ==
                        PropertyPatternGenerateDefaultValueMode.SkipOnLoadGeneration
                        ||
                        keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode ==
                        PropertyPatternGenerateDefaultValueMode.DisableGeneration)
                    {
                        // The propertiesWithout values should not be processed
                        if (keyValuePair.Value.Values.Count > 0)
                        {
                            // Only the first value is used, so after resolution a multi-valued
                            // property holds at most one value.
                            object value = keyValuePair.Value.Values[0];

                            if (value != null)
                            {
                                string stringValue = value as string;
                                if (stringValue == null || !String.IsNullOrEmpty(stringValue))
                                {
                                    tempMap.Add(keyValuePair.Key, value);                                    
                                }
                            }
                        }
                    }
                    else
                    {
                        tempMap.Add(keyValuePair.Key,
                                    keyValuePair.Value.PropertyPatternItemInfo.DefaultValueInfo.DefaultValue);
                    }
                }
            }

            IDictionary<string, object> convertedValues = processor.ResolveExpressions(tempMap);

            foreach (KeyValuePair<string, object> keyValuePair in convertedValues)
            {
                PropertyInfo propInfo;
                if (TargetObjectInfo.Properties.TryGetValue(keyValuePair.Key, out propInfo))
                {
                    propInfo.Values.Clear();
                    // A null result leaves the property with no values.
                    if (keyValuePair.Value != null)
                    {
                        propInfo.Values.Add(keyValuePair.Value);
                    }
                }                
            }
        }

        /// <summary>
        /// Editors without editable controls, and editors that return null, add nothing.
        /// </summary>
        private static void AddEditorModifications(IDictionary<string, PropertyModification> modificationMap,
                                                    IPropertyEditor propertyEditor)
        {
            if (!propertyEditor.ContainsEditableControls)
            {
                return;
            }

            PropertyModification[] modifications = propertyEditor.GetModifications();

            if (modifications == null)
            {
                return;
            }

            for (int j = 0; j < modifications.Length; j++)
            {
                PropertyModification curPropModif = modifications[j];
                // When two editors affect the same property, the later modification is merged into
                // the first entry with TryMergeModification.
                if (modificationMap.ContainsKey(curPropModif.PropertyName))
                {
                    modificationMap[curPropModif.PropertyName].TryMergeModification(curPropModif);
                }
                else
                {
                    modificationMap.Add(curPropModif.PropertyName, curPropModif);
                }
            }
        }

        #endregion // Methods

        #region Event handlers

        /// <summary>
        /// Skips views that are hidden or were already loaded in this request. LoadData itself sets
        /// Visible.
        /// </summary>
        private void View_Load(object sender, EventArgs e)
        {
            if (!View.Visible || isDataLoaded)
            {
                return;
            }

            LoadData();
        }

        /// <summary>
        /// Builds the full modification map at the moment of saving and passes it to the view.
        /// </summary>
        private void RaiseSaveEvent()
        {
            IDictionary<string, PropertyModification> modifications = GetModifications();

            DirectoryObjectFormViewSaveEventArgs args =
                new DirectoryObjectFormViewSaveEventArgs(modifications);
            View.OnSave(args);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // A page that fails validation does not save.
            if (!View.Page.IsValid)
            {
                return;
            }

            RaiseSaveEvent();
        }

        /// <summary>
        /// Adds an editor for the chosen property to the additional section and binds it. Unknown
        /// properties, properties already covered and invalid pages are ignored.
        /// </summary>
        private void AddPropertyButton_Click(object sender, DirectoryPropertyEventArgs e)
        {
            if (!View.Page.IsValid)
            {
                return;
            }

            PropertyInfo prop;
            if (!TargetObjectInfo.Properties.TryGetValue(e.PropertyName, out prop))
            {
                return;
            }

            foreach (string affectedPropName in ViewFacade.GetAllAffectedPropertyNames())
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(e.PropertyName, affectedPropName))
                {
                    // do nothing.
                    // property already added. Possible when user clicks floatingAdd button multiple times
                    // before UpdatePanel updates.
                    return;
                }
            }

            IPropertyEditor propEditor;
            propEditor = ViewFacade.AdditionalPropertiesSection.CreateAndAddEditorForProperty(e.PropertyName);
            propEditor.CanEditorBeRemoved = true;
            // If the view has an initial modification for this property, SetInitialModification
            // below replaces this mode.
            if (prop.PropertyPatternItemInfo != null &&
                prop.PropertyPatternItemInfo.DefaultValueInfo != null)
            {
                prop.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode =
                    PropertyPatternGenerateDefaultValueMode.
                    EnforceOnLoadGeneration;
            }

            SetInitialModification(prop);
            propEditor.DataBind(TargetObjectInfo.Properties);

            // The new editor now covers the property, so its invisible editor is dropped and the
            // lists stop offering it.
            AdjustInvisibleAffectedProperties();
            LoadAddPropertyDropDownListProperties();

        }


        /// <summary>
        /// Clears the property's values, then restores the view's initial modification if there is
        /// one, or else sets its pattern default to EnforceOnLoadGeneration. The adjustment
        /// afterwards may recreate an invisible editor for it and list it for adding again.
        /// </summary>
        private void AdditionalPropertiesSection_RemoveEditor(object sender, DirectoryPropertyEventArgs e)
        {
            PropertyInfo prop;
            if (!TargetObjectInfo.Properties.TryGetValue(e.PropertyName, out prop))
            {
                return;
            }
            prop.Values.Clear();
            if (View.InitialModifications.ContainsKey(prop.Name))
            {
                SetInitialModification(prop);
            }
            else if (prop.PropertyPatternItemInfo != null && 
                prop.PropertyPatternItemInfo.DefaultValueInfo != null)
            {
                prop.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode =
                    PropertyPatternGenerateDefaultValueMode.EnforceOnLoadGeneration;
            }

            AdjustInvisibleAffectedProperties();
            LoadAddPropertyDropDownListProperties();
        }

        #endregion // Event handlers
    }
}
