/*
 * Base for an operation setting that may override defaults: a flag plus an optional TSettings
 * value, both XML-serialized. Derived classes supply the DTO conversion. Their ToDto
 * implementations pass the flag to GetCustomizedValue so that overriding with nothing stored
 * yields default settings. The value is also reported as a child container when it is one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public abstract class SettingsOverride<TSettings, TDto>
        : ConfigurationSettingsContainer
        where TSettings : new()
    {
        #region Fields
        private bool overrideDefaults;
        private TSettings customizedValue;
        #endregion
        #region Properties
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            get
            {
                return this.overrideDefaults;
            }
            set
            {
                this.overrideDefaults = value;
            }
        }

        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public TSettings CustomizedValue
        {
            get
            {
                return this.customizedValue;
            }
            set
            {
                this.customizedValue = value;
            }
        }

        /// <summary>
        /// Reads older XML that stored the value under customizedView. It shares the same field as
        /// CustomizedValue.
        /// </summary>
        [XmlElement("customizedView", Namespace = "http://daldalio.com/adaxes")]
        public TSettings CustomizedViewCompatibility
        {
            get
            {
                return customizedValue;
            }

            set
            {
                customizedValue = value;
            }
        }
        #endregion

        /// <summary>
        /// XmlSerializer consults this method, so the older element is read on input but never
        /// written.
        /// </summary>
        public bool ShouldSerializeCustomizedViewCompatibility()
        {
            return false;
        }

        public abstract TDto ToDto(WebInterfaceConvertToDtoOptions options);
        public abstract void FromDto(TDto dto);
        #region ConfigurationSettingsContainer
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            // Base children are added first. The value is added only when it is itself a
            // container, so a null value adds nothing.
            base.AddChildContainers(children);

            if (this.customizedValue is ConfigurationSettingsContainer container)
            {
                children.Add(container);
            }
        }

        /// <summary>
        /// The instance created when createIfNull is true is not stored, so the field stays null.
        /// For example, with no stored value, true returns a new default TSettings on each call,
        /// while false returns default, which is null for reference types.
        /// </summary>
        protected TSettings GetCustomizedValue(bool createIfNull)
        {
            var customizedValue = this.customizedValue;
            if (customizedValue != null)
            {
                return customizedValue;
            }

            if (createIfNull)
            {
                return new TSettings();
            }
            return default(TSettings);
        }
        #endregion
    }
}
