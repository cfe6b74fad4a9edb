/*
 * Holds an override flag and a DirectoryObjectView for an operation's view, serialized to XML and
 * converted to and from ViewCustomizationDto. The view is never null: it starts as a new instance,
 * and the XML setter replaces null with one. The view is always reported as a child container.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class ViewCustomization
        : ConfigurationSettingsContainer
    {
        #region Fields
        private bool overrideDefaults;
        /// <summary>
        /// Initialized here so that CustomizedView and AddChildContainers never see null, even
        /// before any XML is read.
        /// </summary>
        private DirectoryObjectView customizedView = new DirectoryObjectView();
        #endregion
        #region Properties

        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            get
            {
                return overrideDefaults;
            }
            set
            {
                overrideDefaults = value;
            }
        }

        /// <summary>
        /// Read-only for callers. XML reads and writes go through CustomizedViewInternal instead.
        /// </summary>
        [XmlIgnore]
        public DirectoryObjectView CustomizedView
        {
            get
            {
                return customizedView;
            }
        }

        [XmlElement("customizedView", Namespace = "http://daldalio.com/adaxes")]
        public DirectoryObjectView CustomizedViewInternal
        {
            get
            {
                return customizedView;
            }
            set
            {
                customizedView = value ?? new DirectoryObjectView();
            }
        }
        #endregion

        public ViewCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // The view is sent only when OverrideDefaults is true. Otherwise the DTO carries null
            // even if a view is configured.
            return new ViewCustomizationDto
            {
                OverrideDefaults = this.OverrideDefaults,
                CustomizedView = this.OverrideDefaults ? this.CustomizedView.ToDto(options) : null
            };
        }

        public void FromDto(ViewCustomizationDto dto)
        {
            this.OverrideDefaults = dto.OverrideDefaults;

            // The flag is applied first. If it is false or the DTO has no view, the stored view is
            // kept; otherwise the stored view is updated in place.
            if (this.OverrideDefaults && dto.CustomizedView != null)
            {
                this.CustomizedView.FromDto(dto.CustomizedView);
            }
        }

        #region ConfigurationSettingsContainer
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            // Adds the view unconditionally, which is possible because it is never null.
            children.Add(customizedView);
        }
        #endregion
    }
}
