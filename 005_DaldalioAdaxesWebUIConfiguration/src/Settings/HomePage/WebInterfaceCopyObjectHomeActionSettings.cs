/*
 * Holds the editable state of a copy-object home action: an object type, a set of predefined field
 * values and a custom-form-view flag, plus child settings for the custom form view and the target
 * container selection. Binding an element through ConfigurationObject also binds the children to
 * its sub-elements. Load copies element values into fields and then loads the children and the
 * base, and Save writes them back in the same order, creating a new element first when none is
 * bound. IsModified compares the fields with the bound element, and CopyTo moves the editable
 * state into another instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Configuration.Home;

using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceCopyObjectHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        /// <summary>
        /// The bound element. It is null until ConfigurationObject is set or Save creates one, and
        /// while it is null IsModified reports true.
        /// </summary>
        CopyObjectHomeActionElement copyObjectActionElement;
        WebInterfaceContainerSelectionSettings containerSelectionSettings;

        string objectType;

        bool useCustomFormView;
        WebInterfaceObjectFormViewSettings customFormView;

        /// <summary>
        /// Field name to value pairs, edited in place through PredefinedFields. Load refills it
        /// from the element's Values and Save rebuilds Values from it. The default comparer makes
        /// keys case-sensitive.
        /// </summary>
        Dictionary<string, string> predefinedFields;

        public WebInterfaceCopyObjectHomeActionSettings(string configurationType) 
            : base(configurationType)
        {
            this.containerSelectionSettings = new WebInterfaceContainerSelectionSettings(configurationType);
            this.customFormView = new WebInterfaceObjectFormViewSettings(configurationType);

            this.predefinedFields = new Dictionary<string,string>();
        }

        public override object ConfigurationObject
        {
            get
            {
                return this.copyObjectActionElement;
            }
            set
            {
                // `as` gives null both for a null value and for a value of another type, so both
                // cases reach the cast helper.
                this.copyObjectActionElement = value as CopyObjectHomeActionElement;
                if (this.copyObjectActionElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(CopyObjectHomeActionElement));
                    // Stops the setter from continuing with a null element if the helper returns.
                    throw new InvalidOperationException("internal");
                }
                // The children are pointed at sub-elements of this same element, so their Load and
                // Save read from and write into it.
                customFormView.ConfigurationObject = copyObjectActionElement.CustomFormView;
                this.containerSelectionSettings.ConfigurationObject = this.copyObjectActionElement.TargetContainerSelectionInfo;
                base.ConfigurationObject = value;
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                // Defaults go only to the children and the base; the bound element and the
                // editable fields stay as they are.
                CopyObjectHomeActionElement element = value as CopyObjectHomeActionElement;
                if (element == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(CopyObjectHomeActionElement));
                    throw new InvalidOperationException("internal");
                }

                this.customFormView.DefaultConfigurationObject = element.CustomFormView;
                this.containerSelectionSettings.DefaultConfigurationObject = element.TargetContainerSelectionInfo;
                base.DefaultConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            // With nothing bound, nothing has been saved yet, so the settings count as changed.
            if (this.copyObjectActionElement == null)
            {
                return true;
            }
            // The object type ignores case, so "User" against "user" is no change. Predefined
            // field values are compared case-sensitively.
            if (
                   !StringComparer.OrdinalIgnoreCase.Equals(this.objectType, this.copyObjectActionElement.ObjectType) ||
                   this.useCustomFormView != this.copyObjectActionElement.UseCustomFormView ||
                   this.CustomFormView.IsModified() ||
                   !this.PredefinedFieldsEqual()
            )
            {
                return true;
            }

            // The children and the base are checked only after every local field matches.
            if (this.containerSelectionSettings.IsModified() ||
                base.IsModified())
            {
                return true;
            }

            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.copyObjectActionElement);

            this.objectType = this.copyObjectActionElement.ObjectType;
            // Clearing first drops keys that are no longer in the element. If the same key appears
            // twice in Values, the later value wins through the indexer.
            this.predefinedFields.Clear();
            foreach (KeyValueConfigurationElement e in this.copyObjectActionElement.Values)
            {
                this.predefinedFields[e.Key] = e.Value;
            }
            this.useCustomFormView = this.copyObjectActionElement.UseCustomFormView;
            
            this.customFormView.Load();
            this.containerSelectionSettings.Load();
            base.Load();
        }

        public override void Save()
        {
            // Save on an unbound instance creates an element and wires the children and the base
            // to it, the same way the ConfigurationObject setter does. This lets their Save calls
            // write into the new element.
            if (this.copyObjectActionElement == null)
            {
                this.copyObjectActionElement = new CopyObjectHomeActionElement();
                this.containerSelectionSettings.ConfigurationObject = this.copyObjectActionElement.TargetContainerSelectionInfo;
                this.customFormView.ConfigurationObject = this.copyObjectActionElement.CustomFormView;
                base.ConfigurationObject = this.copyObjectActionElement;
            }
            this.copyObjectActionElement.ObjectType = this.objectType;
            // Values is rebuilt in full from the dictionary, in its enumeration order.
            this.copyObjectActionElement.Values.Clear();
            foreach (KeyValuePair<string, string> kvp in this.predefinedFields)
            {
                this.copyObjectActionElement.Values.Add(new KeyValueConfigurationElement(kvp.Key, kvp.Value));
            }
            this.copyObjectActionElement.UseCustomFormView = this.useCustomFormView;
            
            this.customFormView.Save();
            this.containerSelectionSettings.Save();
            base.Save();
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceCopyObjectHomeActionSettings settings = copy as WebInterfaceCopyObjectHomeActionSettings;
            // A target of any other type is left untouched.
            if (settings == null) return;

            settings.objectType = this.objectType;
            // Entries are copied into the target's own dictionary, so the two instances do not
            // share one.
            settings.predefinedFields.Clear();
            foreach (KeyValuePair<string, string> kvp in this.predefinedFields)
            {
                settings.predefinedFields[kvp.Key] = kvp.Value;
            }
            settings.useCustomFormView = this.useCustomFormView;
            // Each child copies into the target's matching child, not into a new object.
            this.customFormView.CopyTo(settings.customFormView);
            this.containerSelectionSettings.CopyTo(settings.containerSelectionSettings);

            base.CopyTo(copy);
        }

        public WebInterfaceContainerSelectionSettings TargetContainerSelectionInfoSettings
        {
            get { return this.containerSelectionSettings; }
        }

        public string ObjectType 
        {
            get { return this.objectType; } 
            set { this.objectType = value; } 
        }

        public bool UseCustomFormView
        {
            get { return this.useCustomFormView; }
            set { this.useCustomFormView = value; }
        }

        public WebInterfaceObjectFormViewSettings CustomFormView 
        {
            get { return this.customFormView; }
        }

        /// <summary>
        /// Returns the live dictionary. Changes made through it are what Save writes and what
        /// IsModified compares.
        /// </summary>
        public IDictionary<string, string> PredefinedFields 
        {
            get { return this.predefinedFields; }
        }

        /// <summary>
        /// Checks the counts first, then requires each element entry to exist in the dictionary
        /// with an ordinally equal value. For example, {a:1, b:2} against Values {a:1, b:3} has
        /// equal counts of 2, but b differs, so the result is false.
        /// </summary>
        bool PredefinedFieldsEqual()
        {
            if (this.predefinedFields.Count != this.copyObjectActionElement.Values.Count)
            {
                return false;
            }

            string str;
            foreach (KeyValueConfigurationElement e in this.copyObjectActionElement.Values)
            {   
                if (!this.predefinedFields.TryGetValue(e.Key, out str) || !StringComparer.Ordinal.Equals(e.Value, str))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
