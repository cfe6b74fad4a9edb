/*
 * Holds the editable state of a modify-object home action: an object type, a flag for using a
 * custom form view, the form view settings, and a key/value map of predefined fields. Load copies
 * these from the bound element, Save writes them back, IsModified compares them one by one, and
 * CopyTo duplicates them into another instance. The form view is a child settings object bound to
 * the element's CustomFormView, and the base class handles the rest of the action.
 * ConfigurationObject must be bound before Load, while Save can create and bind a new element
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using HomeConfiguration = Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    /// <summary>
    /// Represents the "Modify object" home action.
    /// </summary>
    internal class WebInterfaceModifyObjectHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        HomeConfiguration.ModifyObjectHomeActionElement modifyObjectActionElement;

        string objectType;
        bool useCustomFormView;
        WebInterfaceObjectFormViewSettings customFormView;
        /// <summary>
        /// Local copy of the element's Values collection, with keys compared by the dictionary's
        /// default ordinal, case-sensitive comparer.
        /// </summary>
        Dictionary<string, string> predefinedFields;

        public WebInterfaceModifyObjectHomeActionSettings(string configurationType)
            : base(configurationType)
        {
            customFormView = new WebInterfaceObjectFormViewSettings(configurationType);
            predefinedFields = new Dictionary<string, string>();
        }

        public string ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                objectType = value;
            }
        }

        public bool UseCustomFormView
        {
            get { return useCustomFormView; }
            set { useCustomFormView = value; }
        }

        public WebInterfaceObjectFormViewSettings CustomFormView
        {
            get { return customFormView; }
        }

        /// <summary>
        /// Returns the live dictionary, so callers' edits change this instance directly and count
        /// toward IsModified.
        /// </summary>
        public IDictionary<string, string> PredefinedFields
        {
            get { return predefinedFields; }
        }

        /// <summary>
        /// Needs a bound element. The counts must match, and every key in the element must be found
        /// locally with an ordinally equal value. For example, an element {a=1, b=2} against local
        /// {a=1, b=2} is equal, while local {a=1, b=X} or {a=1} is not.
        /// </summary>
        private bool PredefinedFieldsEqual()
        {
            if (predefinedFields.Count != modifyObjectActionElement.Values.Count)
            {
                return false;
            }

            foreach (KeyValueConfigurationElement element in modifyObjectActionElement.Values)
            {
                string value;

                if (!predefinedFields.TryGetValue(element.Key, out value))
                {
                    return false;
                }

                if (!StringComparer.Ordinal.Equals(element.Value, value))
                {
                    return false;
                }
            }

            return true;
        }
        public override object ConfigurationObject
        {
            get { return modifyObjectActionElement; }
            set
            {
                modifyObjectActionElement = value as HomeConfiguration.ModifyObjectHomeActionElement;
                if (modifyObjectActionElement == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(HomeConfiguration.ModifyObjectHomeActionElement));
                }

                // The form view is bound to its sub-element before the base receives the element.
                customFormView.ConfigurationObject = modifyObjectActionElement.CustomFormView;

                base.ConfigurationObject = value;
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                HomeConfiguration.ModifyObjectHomeActionElement defaultModifyObjectHomeActionElement =
                    value as HomeConfiguration.ModifyObjectHomeActionElement;

                if (defaultModifyObjectHomeActionElement == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(HomeConfiguration.ModifyObjectHomeActionElement));
                }

                customFormView.DefaultConfigurationObject = defaultModifyObjectHomeActionElement.CustomFormView;

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Checks if settings have been changed.
        /// </summary>
        public override bool IsModified()
        {
            if (modifyObjectActionElement == null)
            {
                return true;
            }

            // The object type is compared ignoring case, so a change in letter case alone is not a
            // modification.
            if (!StringComparer.OrdinalIgnoreCase.Equals(objectType, modifyObjectActionElement.ObjectType))
            {
                return true;
            }

            if (useCustomFormView != modifyObjectActionElement.UseCustomFormView)
            {
                return true;
            }

            // The form view is checked even when UseCustomFormView is false.
            if (CustomFormView.IsModified())
            {
                return true;
            }

            if (!PredefinedFieldsEqual())
            {
                return true;
            }

            return base.IsModified();
        }

        /// <summary>
        /// Loads settings from configuration element.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(modifyObjectActionElement);

            objectType = modifyObjectActionElement.ObjectType;
            // Cleared first so entries removed from the element do not survive a reload; a key
            // repeated in Values keeps its last value.
            predefinedFields.Clear();
            foreach (KeyValueConfigurationElement element in modifyObjectActionElement.Values)
            {
                predefinedFields[element.Key] = element.Value;
            }
            useCustomFormView = modifyObjectActionElement.UseCustomFormView;

            // The form view is loaded only after it has been bound to an element.
            if (customFormView.ConfigurationObject != null)
            {
                customFormView.Load();
            }

            base.Load();
        }

        /// <summary>
        /// Saves settings into configuration element.
        /// </summary>
        public override void Save()
        {
            if (modifyObjectActionElement == null)
            {
                // The new element is bound to the form view and the base directly, and the field
                // is already set, so this class's setter is bypassed.
                modifyObjectActionElement = new HomeConfiguration.ModifyObjectHomeActionElement();
                customFormView.ConfigurationObject = modifyObjectActionElement.CustomFormView;
                base.ConfigurationObject = modifyObjectActionElement;
            }

            modifyObjectActionElement.ObjectType = objectType;
            // Values is rebuilt from scratch in the dictionary's enumeration order, so keys
            // removed locally also disappear from the element.
            modifyObjectActionElement.Values.Clear();
            foreach (var keyValuePair in predefinedFields)
            {
                modifyObjectActionElement.Values.Add(new KeyValueConfigurationElement(keyValuePair.Key, keyValuePair.Value));
            }
            modifyObjectActionElement.UseCustomFormView = useCustomFormView;

            customFormView.Save();
            base.Save();
        }

        /// <summary>
        /// Provides copy of the current settings instance.
        /// </summary>
        public override void CopyTo(object copy)
        {
            WebInterfaceModifyObjectHomeActionSettings copySettings = copy as WebInterfaceModifyObjectHomeActionSettings;

            if (copySettings == null)
            {
                return;
            }

            copySettings.objectType = objectType;
            // Entries go into the destination's own dictionary instead of sharing this one, so
            // later edits on either side stay separate.
            copySettings.predefinedFields.Clear();
            foreach (var keyValuePair in predefinedFields)
            {
                copySettings.predefinedFields[keyValuePair.Key] = keyValuePair.Value;
            }
            copySettings.useCustomFormView = useCustomFormView;

            customFormView.CopyTo(copySettings.customFormView);

            base.CopyTo(copy);
        }
    }
}
