/*
 * Keeps per-object-type configurations of the details view and the create, modify and rename
 * forms, and converts them to and from a DTO. XmlSerializer reads and writes the collection
 * through ObjectTypesInternal as an objectTypes array of add items, while code uses the read-only
 * ObjectTypes view of the same field. FromDto rebuilds the collection in the DTO's order and
 * reuses existing entries whose object type matches. AddChildContainers reports the collection to
 * the base container as a child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
	/// <summary>
	/// Forms and views support settings.
	/// </summary>
	[XmlRootAttribute("managementFormsViewsSettings", Namespace="http://configuration.example/adaxes")]
    public class FormsAndViewsSettings: ConfigurationSettingsContainer
	{
        #region Public properties

        /// <summary>
        /// Object creation form configurations keyed by object type, without taking into account Windows permissions.
        /// </summary>
        /// <seealso cref="ObjectTypeConfigurationsCollection" />
        /// <seealso cref="ObjectTypeConfiguration" />
        [XmlIgnore]
        public ObjectTypeConfigurationsCollection ObjectTypes {
            // Get-only, so code can edit the collection but not replace it. Only the XML property
            // can swap in a new instance.
            get {
                return objectTypes;
            }
        }

        #endregion

        #region XML serialization for delayed values initializing

        /// <summary>
        /// Object creation form configurations keyed by object type, without taking into account Windows permissions.
        /// </summary>
        /// <seealso cref="ObjectTypeConfigurationsCollection" />
        /// <seealso cref="ObjectTypeConfiguration" />
        [XmlArray ("objectTypes", Namespace="http://configuration.example/adaxes")]
        [XmlArrayItem ("add", typeof (ObjectTypeConfiguration))]
        public ObjectTypeConfigurationsCollection ObjectTypesInternal {
            get {
                return objectTypes;
            }
            set {
                // A null from deserialization becomes an empty collection, so ObjectTypes, ToDto
                // and AddChildContainers do not see null.
                objectTypes = value ?? new ObjectTypeConfigurationsCollection();
            }
        }

        #endregion

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <param name="options">Conversion options.</param>
        /// <returns>DTO representation of current settings.</returns>
        public FormsAndViewsSettingsDto ToDto (WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
        {
            // Builds an array with the same length and order as the collection, so an empty
            // collection gives an empty array. options is passed unchanged to each of the four
            // view conversions.
            int count = ObjectTypes.Count;
            ObjectTypeConfigurationDto[] objectTypesDtos = new ObjectTypeConfigurationDto[count];
            for (int i = 0; i < count; i++) {
                ObjectTypeConfiguration objectType = ObjectTypes.GetItem(i);
                objectTypesDtos[i] = new ObjectTypeConfigurationDto {
                    ObjectType = objectType.ObjectType,
                    ObjectView = objectType.DetailsView.ToDto(options),
                    CreateForm = objectType.CreateView.ToDto(options),
                    ModifyForm = objectType.ModifyView.ToDto(options),
                    RenameForm = objectType.RenameView.ToDto(options)
                };
            }
            return new FormsAndViewsSettingsDto {
                ObjectTypes = objectTypesDtos
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (FormsAndViewsSettingsDto dto)
        {
            if (dto.ObjectTypes != null) {
                // Existing configurations are indexed by object type before the collection is
                // cleared, so matching entries can be reused. If two existing entries share a
                // type, the later one is kept.
                Dictionary<string, ObjectTypeConfiguration> objectTypeSettings = new Dictionary<string, ObjectTypeConfiguration>();
                foreach (ObjectTypeConfiguration objectType in ObjectTypes) {
                    objectTypeSettings[objectType.ObjectType] = objectType;
                }
                // After this point the collection holds only the types listed in the DTO, in DTO
                // order. For example, existing [user, group] with DTO [group, computer] ends as
                // [group, computer]: group is the same instance updated in place, and user is
                // dropped.
                ObjectTypes.Clear();
                foreach (ObjectTypeConfigurationDto objectType in dto.ObjectTypes) {
                    // Null entries in the DTO array are skipped.
                    if (objectType != null) {
                        ObjectTypeConfiguration settings = ObjectTypes.Create();
                        settings.ObjectType = objectType.ObjectType;
                        ObjectTypeConfiguration ss;
                        // A matching existing configuration is updated and added back, which keeps
                        // its identity and any state the DTO does not cover. Otherwise the newly
                        // created configuration is filled and added.
                        if (objectTypeSettings.TryGetValue(objectType.ObjectType, out ss)) {
                            ss.DetailsView.FromDto(objectType.ObjectView);
                            ss.CreateView.FromDto(objectType.CreateForm);
                            ss.ModifyView.FromDto(objectType.ModifyForm);
                            ss.RenameView.FromDto(objectType.RenameForm);
                            ObjectTypes.Add(ss);
                        } else {
                            settings.DetailsView.FromDto(objectType.ObjectView);
                            settings.CreateView.FromDto(objectType.CreateForm);
                            settings.ModifyView.FromDto(objectType.ModifyForm);
                            settings.RenameView.FromDto(objectType.RenameForm);
                            ObjectTypes.Add(settings);
                        }
                    }
                }
            }
        }

        #endregion

        #region Base implementation

        /// <summary>
        /// Gets child configuration sections.
        /// </summary>
        /// <param name="children">A <see cref="Daldalio.Adaxes.Management.WebInterface.Common.ConfigurationSettingsContainer">ConfigurationSettingsContainer</see> instances collection
        /// that should be filled with child configuration entities.</param>
        /// <exception cref="ArgumentNullException"><em>children</em> is a null reference.</exception>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null) {
                throw new ArgumentNullException("children");
            }
            base.AddChildContainers(children);
            // Added after whatever the base class contributes. This is the current collection,
            // including one assigned through ObjectTypesInternal during deserialization.
            children.Add(objectTypes);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts as an empty collection, so a settings object built in code is usable before any
        /// XML is read.
        /// </summary>
        private ObjectTypeConfigurationsCollection objectTypes = new ObjectTypeConfigurationsCollection();

        #endregion
	}
}
