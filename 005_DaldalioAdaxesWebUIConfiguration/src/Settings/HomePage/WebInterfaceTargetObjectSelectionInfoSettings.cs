/*
 * Holds an editable copy of a target-object selection configuration element: the allowed object
 * types, the multiple-selection flag, the base container DN, the LDAP filter, the auto-start flag,
 * the selection type and the specific object DN. A caller assigns the element through
 * ConfigurationObject. Load then copies the element's values into the fields and properties, the
 * caller edits them, IsModified compares them back against the element, and Save writes them into
 * it. Save creates a fresh element when none was assigned, but Load requires one. CopyTo passes
 * the editable values, not the element, to another instance of the same class.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceTargetObjectSelectionInfoSettings : WebInterfaceSettingsImpl
    {

        public WebInterfaceTargetObjectSelectionInfoSettings(string configurationType)
            : base(configurationType)
        {
            // The list is created only here. Load and CopyTo clear and refill it rather than
            // replacing it, so the reference returned by AllowedObjectTypes stays valid for the
            // life of the object.
            allowedObjectsTypes = new List<string>();
            // A new instance reports auto-start as true until Load overwrites it from the element.
            AutoStartSearch = true;
        }

        public bool AllowMultipleSelection
        {
            get { return allowMultipleSelection; }
            set { allowMultipleSelection = value; }
        }

        public string BaseContainerDn
        {
            get { return baseContainerDN; }
            set { baseContainerDN = value; }
        }

        /// <summary>
        /// There is no setter, so callers change the allowed types by editing the returned list in
        /// place.
        /// </summary>
        public List<string> AllowedObjectTypes
        {
            get { return allowedObjectsTypes; }
        }

        public string LdapFilter
        {
            get { return ldapFilter; }
            set { ldapFilter = value; }
        }

        public bool AutoStartSearch { get; set; }
        public TargetObjectSelectionType SelectionType { get; set; }
        public string SelectSpecificObjectDN { get; set; }

        /// <summary>
        /// The two type lists count as equal when their counts match and each local entry is found
        /// in the element's list, so order is ignored: ["user","group"] matches ["group","user"].
        /// </summary>
        private bool ObjectTypesEquals()
        {
            if (targetObjectSelectionInfoElement.AllowedObjectTypes.Count != allowedObjectsTypes.Count)
            {
                return false;
            }

            foreach (string type in allowedObjectsTypes)
            {
                if (targetObjectSelectionInfoElement.AllowedObjectTypes.IndexOf(type) == -1)
                {
                    return false;
                }
            }

            return true;
        }

        #region IWebInterfaceSettings Members

        public override object ConfigurationObject
        {
            get
            {
                return targetObjectSelectionInfoElement;
            }
            set
            {
                // The field is assigned before the check, so a value of the wrong type, or null,
                // leaves it null when the exception is thrown.
                targetObjectSelectionInfoElement = value as TargetObjectSelectionInfoElement;
                if (targetObjectSelectionInfoElement == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof (TargetObjectSelectionInfoElement));
                }
            }
        }

        public override bool IsModified()
        {
            if (targetObjectSelectionInfoElement == null)
            {
                // With no element assigned there is nothing to compare against, so the settings
                // count as changed, and a later Save will create an element.
                return true;
            }

            // The DN, filter and specific object DN compare ignoring case, so "OU=Sales" equals
            // "ou=sales", but null does not equal an empty string.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            return !ObjectTypesEquals()
                   || allowMultipleSelection != targetObjectSelectionInfoElement.AllowMultipleSelection
                   || !comparer.Equals(baseContainerDN, targetObjectSelectionInfoElement.BaseContainerDN)
                   || !comparer.Equals(ldapFilter, targetObjectSelectionInfoElement.LdapFilter)
                   || AutoStartSearch != targetObjectSelectionInfoElement.AutoStartSearch
                   || SelectionType != targetObjectSelectionInfoElement.SelectionType
                   || !comparer.Equals(SelectSpecificObjectDN, targetObjectSelectionInfoElement.SelectSpecificObjectDN);
        }

        public override void Load()
        {
            // ConfigurationObject must be set before Load; without it this throws
            // InvalidOperationException and no field changes.
            Utils.ExceptionThrowHelper.ThrowIfConfigElementIsNull(targetObjectSelectionInfoElement);
            allowedObjectsTypes.Clear();
            allowedObjectsTypes.AddRange(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<string>(targetObjectSelectionInfoElement.AllowedObjectTypes)));
            allowMultipleSelection = targetObjectSelectionInfoElement.AllowMultipleSelection;
            baseContainerDN = targetObjectSelectionInfoElement.BaseContainerDN;
            ldapFilter = targetObjectSelectionInfoElement.LdapFilter;
            AutoStartSearch = targetObjectSelectionInfoElement.AutoStartSearch;
            SelectionType = targetObjectSelectionInfoElement.SelectionType;
            SelectSpecificObjectDN = targetObjectSelectionInfoElement.SelectSpecificObjectDN;
        }

        public override void Save()
        {
            if (targetObjectSelectionInfoElement == null)
            {
                targetObjectSelectionInfoElement = new TargetObjectSelectionInfoElement();
            }
            // The element's list is cleared first so that it ends up holding exactly the local
            // types, not a merge with its earlier entries.
            targetObjectSelectionInfoElement.AllowedObjectTypes.Clear();
            targetObjectSelectionInfoElement.AllowedObjectTypes.AddRange(allowedObjectsTypes.ToArray());
            targetObjectSelectionInfoElement.AllowMultipleSelection = allowMultipleSelection;
            targetObjectSelectionInfoElement.BaseContainerDN = baseContainerDN;
            targetObjectSelectionInfoElement.LdapFilter = ldapFilter;
            targetObjectSelectionInfoElement.AutoStartSearch = AutoStartSearch;
            targetObjectSelectionInfoElement.SelectionType = SelectionType;
            targetObjectSelectionInfoElement.SelectSpecificObjectDN = SelectSpecificObjectDN;
        }

        public override void CopyTo(object copy)
        {
            // A copy target of any other type, or null, is ignored without an error.
            WebInterfaceTargetObjectSelectionInfoSettings targetObjectSelectionInfo = copy as WebInterfaceTargetObjectSelectionInfoSettings;
            if (targetObjectSelectionInfo == null)
            {
                return;
            }

            // Entries are copied into the target's own list, so the two instances stay
            // independent; the target's element reference is left as it was.
            targetObjectSelectionInfo.allowedObjectsTypes.Clear();
            targetObjectSelectionInfo.allowedObjectsTypes.AddRange(allowedObjectsTypes.ToArray());
            targetObjectSelectionInfo.allowMultipleSelection = allowMultipleSelection;
            targetObjectSelectionInfo.baseContainerDN = baseContainerDN;
            targetObjectSelectionInfo.ldapFilter = ldapFilter;
            targetObjectSelectionInfo.AutoStartSearch = AutoStartSearch;
            targetObjectSelectionInfo.SelectionType = SelectionType;
            targetObjectSelectionInfo.SelectSpecificObjectDN = SelectSpecificObjectDN;
        }

        #endregion

        
        #region Private member fields

        private TargetObjectSelectionInfoElement targetObjectSelectionInfoElement;
        private List<string> allowedObjectsTypes;
        private bool allowMultipleSelection;
        private string baseContainerDN;
        private string ldapFilter;

        #endregion

    }
}
