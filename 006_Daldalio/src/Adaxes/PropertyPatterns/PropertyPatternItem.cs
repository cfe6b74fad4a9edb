/*
 * Builds, for one directory object, a merged view of every property pattern item that applies to
 * it, keyed case-insensitively by property name. LoadFor queries the effective patterns, binds
 * each one and passes its items to LoadPropertyPatternItems. That method builds an item per entry,
 * optionally drops properties the schema does not allow, and either stores the item or merges it
 * into the one already stored under that name. Merging combines required flags, default values,
 * constraints, hint and help settings and username domain options, so for hints and same-type
 * constraints the first pattern processed wins. Item state is read once in the constructor and
 * afterwards changes only through merging, the settable flags and ResetDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.PropertyPatterns
{
    /// <summary>
    /// Holds one property's pattern settings as read from a single pattern item, later widened by
    /// merging in items for the same property from other patterns.
    /// </summary>
    internal class PropertyPatternItem
    {
        private readonly string propertyName;

        /// <summary>
        /// Null means no default, whether none was configured, ResetDefaultValue was called or two
        /// merged patterns disagreed.
        /// </summary>
        private object defaultValue;
        /// <summary>
        /// Set only by a conflicting merge; once true, MergeDefaultValue ignores every later
        /// default, so a third pattern cannot bring a default back after a conflict.
        /// </summary>
        private bool isDefaultValueReset;
        /// <summary>
        /// Pattern that supplied the current default value; stays null when there is no default.
        /// </summary>
        private IAdmPropertyPattern defaultValuePropertyPattern;
        private bool generateDefaultValueDuringCreating;
        private bool generateDefaultValueDuringEditing;
        private bool isPropertyRequired;
        private readonly List<IAdmPropertyPatternConstraint> constraints;
        private string hint;
        private ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode;
        private string customHelpText;

        /// <summary>
        /// Fixed at construction from the item's interface; domain options are only read and merged
        /// for such items.
        /// </summary>
        private readonly bool isUsernameItem;
        private string[] usernameDomainOptions;

        private PropertyPatternItem(IAdmPropertyPatternItem admItem, IAdmPropertyPattern propertyPattern, IAdmObject obj)
        {
            // All listed attributes are fetched in one GetInfoEx call so the IsPropertyEmpty
            // checks and property reads below work from the loaded property cache.
            IADsPropertyList propertyList = (IADsPropertyList)admItem;
            ((IADs)admItem).GetInfoEx(new object[] {
                                            AdmPropertyList.Names.ADM_AttributeName,
                                            AdmPropertyList.Names.ADM_PropertyDefaultValue,
                                            AdmPropertyList.Names.ADM_PropertyDefaultValueType,
                                            AdmPropertyList.Names.ADM_IsPropertyRequired,
                                            AdmPropertyList.Names.ADM_PropertyConstraints,
                                            AdmPropertyList.Names.ADM_GenerateDefaultValueDuringCreating,
                                            AdmPropertyList.Names.ADM_GenerateDefaultValueDuringEditing,
                                            AdmPropertyList.Names.ADM_HintText,
                                            AdmPropertyList.Names.ADM_PropertyInfoMode,
                                            AdmPropertyList.Names.ADM_HelpText,
                                            // Username item props
                                            AdmPropertyList.Names.ADM_UsernameDomainSelectionOptions},
                0);

            propertyName = admItem.PropertyName;

            // Process Default Value
            if (!AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_PropertyDefaultValue))
            {
                // The default is read only when its attribute holds a value, so defaultValue stays
                // null otherwise.
                defaultValue = admItem.DefaultValue;
            }
            if (defaultValue != null)
            {
                defaultValuePropertyPattern = propertyPattern;
                // An unset creation flag counts as true, while an unset editing flag leaves false;
                // for example, an item with a default and neither flag yields creating true and
                // editing false.
                generateDefaultValueDuringCreating = AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_GenerateDefaultValueDuringCreating) || admItem.GenerateDefaultValueDuringCreating;
                if (!AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_GenerateDefaultValueDuringEditing))
                {
                    generateDefaultValueDuringEditing = admItem.GenerateDefaultValueDuringEditing;
                }

                // Hardcoded change of mailNickname values - #6999
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "mailNickname"))
                {
                    // For mailNickname the flags above are overridden: creation-time generation is
                    // enabled only for on-premise objects or the two listed mailbox classes, and
                    // editing-time generation is always on, but only when a default value exists.
                    string objClassName = AdsiHelper.GetObjectClassName(obj);
                    generateDefaultValueDuringCreating = (obj.DirectoryType == DirectoryType.OnPremise) ||
                            StringComparer.OrdinalIgnoreCase.Equals("adm-RoomMailbox", objClassName) ||
                            StringComparer.OrdinalIgnoreCase.Equals("adm-EquipmentMailbox", objClassName);
                    generateDefaultValueDuringEditing = true;
                }
            }

            // Process IsPropertyRequired
            if (!AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_IsPropertyRequired))
            {
                isPropertyRequired = admItem.IsPropertyRequired;
            }

            // An empty constraints attribute leaves the list empty rather than null.
            constraints = new List<IAdmPropertyPatternConstraint>();
            if (!AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_PropertyConstraints))
            {
                // An XmlException while reading constraints is swallowed, so the item still loads
                // with whatever constraints were added before the failure, possibly none.
                try
                {
                    foreach (IAdmPropertyPatternConstraint currentConstraint in (IAdmPropertyPatternConstraints)admItem.GetConstraints())
                    {
                        constraints.Add(currentConstraint);
                    }
                }
                catch (XmlException)
                { }
            }
            //Process helpmode stuff
            hint = AdsiHelper.GetAttributeValue(propertyList, AdmPropertyList.Names.ADM_HintText, (string)null);
            // A missing info mode falls back to NONE; custom help text is read only in HELP mode
            // and stays null for every other mode.
            propertyInfoMode = (ADM_PROPERTYPATTERNINFOMODE_ENUM)AdsiHelper.GetAttributeValue(propertyList, AdmPropertyList.Names.ADM_PropertyInfoMode, (int)ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE);
            if (propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP)
            {
                customHelpText = AdsiHelper.GetAttributeValue(propertyList, AdmPropertyList.Names.ADM_HelpText, (string)null);
            }

            // Process username-related props
            isUsernameItem = admItem is IAdmUsernamePropertyPatternItem;
            if (isUsernameItem && !AdmPropertyList.IsPropertyEmpty(propertyList, AdmPropertyList.Names.ADM_UsernameDomainSelectionOptions))
            {
                // Stays null unless the item is a username item with domain selection options set.
                usernameDomainOptions = AdsPropertyEntry.ExtractRawValues<string>((IADsPropertyEntry)propertyList.Item(AdmPropertyList.Names.ADM_UsernameDomainSelectionOptions), false);
            }
        }

        public string PropertyName
        {
            get
            {
                return propertyName;
            }
        }

        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        public IAdmPropertyPattern DefaultValuePropertyPattern
        {
            get
            {
                return defaultValuePropertyPattern;
            }
        }

        public bool GenerateDefaultValueDuringCreating
        {
            get
            {
                return generateDefaultValueDuringCreating;
            }
            set
            {
                generateDefaultValueDuringCreating = value;
            }
        }

        public bool GenerateDefaultValueDuringEditing
        {
            get
            {
                return generateDefaultValueDuringEditing;
            }
            set
            {
                generateDefaultValueDuringEditing = value;
            }
        }

        public bool IsPropertyRequired
        {
            get
            {
                return isPropertyRequired;
            }
            set
            {
                isPropertyRequired = value;
            }
        }

        /// <summary>
        /// The field itself is returned, so changes made by callers to this list change the item.
        /// </summary>
        public List<IAdmPropertyPatternConstraint> Constraints
        {
            get
            {
                return constraints;
            }
        }

        public string Hint
        {
            get
            {
                return hint;
            }
        }

        public ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode
        {
            get
            {
                return propertyInfoMode;
            }
        }
        public string CustomHelpText
        {
            get
            {
                return customHelpText;
            }
        }

        public string[] UsernameDomainOptions
        {
            get
            {
                return usernameDomainOptions;
            }
        }

        /// <summary>
        /// Setting allowNonSuitableProperties to true skips all schema checks and keeps every item
        /// with a name; the result dictionary ignores case, so "mail" and "Mail" items are merged.
        /// </summary>
        public static Dictionary<string, PropertyPatternItem> LoadFor(IAdmObject admObject, bool allowNonSuitableProperties = false)
        {
            // Only the class, GUID and item-list attributes are requested, enough to bind each
            // pattern and enumerate its items.
            var patterns = PropertyPatternsQueries.GetEffectivePropertyPatterns(admObject, new string[] { AdmPropertyList.Names.ObjectClass, AdmPropertyList.Names.ObjectGuid,  AdmPropertyList.Names.ADM_PropertyPatternItems });
            var result = new Dictionary<string, PropertyPatternItem>(StringComparer.OrdinalIgnoreCase);

            foreach (AdmSearchResult resultItem in patterns)
            {
                LoadPropertyPatternItems((IAdmPropertyPattern)AdmObjectBinder.BindToObject(resultItem, null, false), admObject, result, allowNonSuitableProperties);
            }

            return result;
        }

        private static void LoadPropertyPatternItems(IAdmPropertyPattern propertyPattern, IAdmObject admObject, Dictionary<string, PropertyPatternItem> container, bool allowNonSuitableProperties)
        {
            IServiceDirectorySchema schema = ServiceDirectorySchemaProvider.Schema;
            ISet<string> directorySchemaAttributes = null;
            // The allowed attribute set is built only when filtering, from the schema of the
            // object's forest for its object class.
            if (!allowNonSuitableProperties)
            {
                string forestName = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server).ForestName;
                string objectClass = AdsiHelper.GetObjectClassName(admObject);
                directorySchemaAttributes = schema.GetQueries(forestName).CollectAttributes(objectClass, QueryAttributeOptions.GetEverything);
            }

            var directoryType = admObject.DirectoryType;
            // An empty GUID marks an object not yet created, which switches the writability check
            // below from CanWrite to CanWriteOnCreate.
            bool isNew = admObject.ObjectInfo.ObjectGuid == Guid.Empty;

            foreach (IAdmPropertyPatternItem admItem in propertyPattern.Items)
            {
                PropertyPatternItem item;
                try
                {
                    item = new PropertyPatternItem(admItem, propertyPattern, admObject);
                }
                catch (COMException)
                {
                    // A COM failure while reading one item skips just that item; the remaining
                    // items of the pattern still load.
                    continue;
                }

                if (item.PropertyName == null)
                    continue;

                if (!allowNonSuitableProperties)
                {
                    // Check if the property is enabled in the schema.
                    AttributeType attribute = schema.TryGetAttributeType(item.PropertyName);
                    if (attribute == null)
                        continue; // There's no property with this name in the schema at all, skip it

                    AttributeTypeOptions attributeOptions = attribute.GetOptionsFor(directoryType);
                    // For a new user, an attribute whose options for this directory type lack
                    // CanWriteOnCreate is dropped even if it is writable later.
                    bool mayExist = isNew
                        ? (attributeOptions & AttributeTypeOptions.CanWriteOnCreate) != 0
                        : (attributeOptions & AttributeTypeOptions.CanWrite) != 0;
                    // Both tests must pass: writable in this context and present among the
                    // attributes collected for the object's class.
                    if (!mayExist || !directorySchemaAttributes.Contains(item.PropertyName))
                        continue;
                }

                if (container.TryGetValue(item.PropertyName, out var existingItem))
                {
                    // A later pattern's item is folded into the stored one and then discarded, so
                    // the stored instance accumulates every matching pattern.
                    existingItem.MergeWith(item);
                }
                else
                {
                    container.Add(item.PropertyName, item);
                }
            }
        }

        /// <summary>
        /// Merges another item for the same property into this one; required flags are ORed, so the
        /// property is required if any pattern requires it.
        /// </summary>
        private void MergeWith(PropertyPatternItem otherItem)
        {
            if (otherItem.DefaultValue != null)
            {
                MergeDefaultValue(otherItem);
            }
            isPropertyRequired |= otherItem.isPropertyRequired;

            foreach (IAdmPropertyPatternConstraint constraint in otherItem.constraints)
            {
                MergeConstraint(constraint);
            }

            MergeHintHelp(otherItem);

            {
                string[] newOptions;
                // Domain options change only when both items are username items and
                // MergeDomainOptions reports a merged result; otherwise the current options are
                // kept.
                if (isUsernameItem && otherItem.isUsernameItem && AdmUsernamePropertyPatternItemInfo.MergeDomainOptions(usernameDomainOptions, otherItem.usernameDomainOptions, out newOptions))
                {
                    usernameDomainOptions = newOptions;
                }
            }
        }

        /// <summary>
        /// Clears only the value; the source pattern, generation flags and isDefaultValueReset are
        /// left as they are, so a later merge can still supply a new default.
        /// </summary>
        public void ResetDefaultValue()
        {
            defaultValue = null;
        }

        /// <summary>
        /// With pattern A default "x": merging B with "x" ORs the generation flags; merging B with
        /// "y" clears everything and sets isDefaultValueReset, so a pattern C with "x" merged
        /// afterwards is ignored.
        /// </summary>
        private void MergeDefaultValue(PropertyPatternItem otherItem)
        {
            if (isDefaultValueReset)
            {
                return;
            }
            if (defaultValue == null)
            {
                defaultValue = otherItem.DefaultValue;
                defaultValuePropertyPattern = otherItem.DefaultValuePropertyPattern;
                generateDefaultValueDuringCreating = otherItem.GenerateDefaultValueDuringCreating;
                generateDefaultValueDuringEditing = otherItem.GenerateDefaultValueDuringEditing;
            }
            else if (AdsType.GetAdsType(defaultValue).EqualityComparer.Equals(defaultValue, otherItem.DefaultValue))
            {
                generateDefaultValueDuringCreating |= otherItem.GenerateDefaultValueDuringCreating;
                generateDefaultValueDuringEditing |= otherItem.GenerateDefaultValueDuringEditing;
            }
            else
            {
                defaultValue = null;
                defaultValuePropertyPattern = null;
                generateDefaultValueDuringCreating = false;
                generateDefaultValueDuringEditing = false;
                isDefaultValueReset = true;
            }
        }

        /// <summary>
        /// Keeps at most one constraint per type: a constraint from a later pattern is dropped when
        /// one of the same type is already present, so the first processed wins.
        /// </summary>
        private void MergeConstraint(IAdmPropertyPatternConstraint otherConstraint)
        {
            foreach (IAdmPropertyPatternConstraint current in constraints)
            {
                if (current.Type == otherConstraint.Type)
                    return;
            }
            constraints.Add(otherConstraint);
        }

        private void MergeHintHelp(PropertyPatternItem otherItem)
        {
            // The first non-empty hint wins; later hints fill in only when this item has none.
            if (String.IsNullOrEmpty(hint) && !String.IsNullOrEmpty(otherItem.Hint))
            {
                hint = otherItem.Hint;
            }
            //setting help type
            if (propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE && otherItem.PropertyInfoMode != ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE)
            {
                // The info mode is adopted only while this item's mode is NONE, and help text
                // comes along only with HELP mode; an item already in HELP mode keeps its own
                // text.
                propertyInfoMode = otherItem.PropertyInfoMode;
                if (propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP)
                {
                    customHelpText = otherItem.CustomHelpText;
                }
            }
        }
    }
}
