/*
 * Converts the management-form view settings for each directory object type between the Adaxes
 * interop configuration and the web-core settings model. On read, each interop object type entry
 * becomes an ObjectTypeConfiguration whose details, create, modify and rename views are read by
 * the base class helper. On write, the existing interop entries are first indexed by object type,
 * the collection is cleared and then rebuilt from the model. A rebuilt entry whose type matched an
 * earlier entry also gets that earlier entry's views when its own views are written.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI {


    /// <summary>
    /// Конвертер настроек представлений форм управления.
    /// </summary>
    [ServiceRegistration(typeof(IManagementFormsViewsSettingsConverter))]
    [ServiceRegistration(typeof(IConfigurationConverter))]
    public class ManagementFormsViewsSettingsConverter : WebUITypeConfigurationConverter, IManagementFormsViewsSettingsConverter {


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="context">Контекст конвертера конфигурации Adaxes.</param>
        public ManagementFormsViewsSettingsConverter(ConfigurationConverterContext context) : base(context) { }


        /// <summary>
        /// Прочитать настройки представлений форм управления.
        /// </summary>
        /// <param name="admSettings">Объект, содержащий настройки представлений форм управления.</param>
        /// <returns>Настройки представлений форм управления.</returns>
        public ManagementFormsViewsSettings ConvertFromAdmConfiguration(IAdmWebUIManagementFormsViewsSettings admSettings) {
            // A null source is rejected before CreateManagementFormsViewsSettings, which reads its
            // ObjectTypes without checking.
            if (admSettings == null) {
                throw new ArgumentNullException(nameof(admSettings));
            }

            return CreateManagementFormsViewsSettings(admSettings);
        }


        /// <summary>
        /// Override called through the base converter for a whole type configuration; it fills only
        /// the ManagementFormsViewsSettings part of the target parameters from the nested interop
        /// settings.
        /// </summary>
        protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null) {
                throw new ArgumentNullException(nameof(target));
            }

            // The nested settings are passed on without a null check, so a null
            // source.ManagementFormsViewsSettings would fail inside
            // CreateManagementFormsViewsSettings.
            target.ManagementFormsViewsSettings = CreateManagementFormsViewsSettings(source.ManagementFormsViewsSettings);
        }


        /// <summary>
        /// Writing direction of the override; after both arguments are checked, the work is done by
        /// WriteManagementFormsViewsSettings.
        /// </summary>
        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null) {
                throw new ArgumentNullException(nameof(target));
            }

            WriteManagementFormsViewsSettings(target, source);
        }


        /// <summary>
        /// The array is sized from Count and filled by index, so the model keeps the interop order;
        /// with three entries, GetItem(0..2) fill objectTypes[0..2].
        /// </summary>
        private ManagementFormsViewsSettings CreateManagementFormsViewsSettings(IAdmWebUIManagementFormsViewsSettings admSettings) {
            IAdmWebUIObjectTypeConfigurationsCollection admObjectTypes = admSettings.ObjectTypes;
            int objectTypesCount = admObjectTypes.Count;
            var objectTypes = new ObjectTypeConfiguration[objectTypesCount];
            for (int i = 0; i < objectTypesCount; i++) {
                IAdmWebUIObjectTypeConfiguration admObjectType = admObjectTypes.GetItem(i);
                DirectoryObjectView detailsView = ReadDirectoryObjectView(admObjectType.DetailsView);
                DirectoryObjectView createView = ReadDirectoryObjectView(admObjectType.CreateView);
                DirectoryObjectView modifyView = ReadDirectoryObjectView(admObjectType.ModifyView);
                DirectoryObjectView renameView = ReadDirectoryObjectView(admObjectType.RenameView);
                objectTypes[i] = new ObjectTypeConfiguration(admObjectType.ObjectType, detailsView, createView, modifyView, renameView);
            }

            return new ManagementFormsViewsSettings(objectTypes);
        }


        /// <summary>
        /// Replaces the target's object type entries with those in the model, passing along views
        /// from matching earlier entries.
        /// </summary>
        private void WriteManagementFormsViewsSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters) {
            ManagementFormsViewsSettings settings = parameters.ManagementFormsViewsSettings;
            // With no settings in the model, the interop configuration is left exactly as it was,
            // rather than cleared.
            if (settings == null) {
                return;
            }

            IAdmWebUIManagementFormsViewsSettings admSettings = admConfiguration.ManagementFormsViewsSettings;
            IAdmWebUIObjectTypeConfigurationsCollection admFormsViews = admSettings.ObjectTypes;

            // The index of earlier entries must be built before the Clear call below, since after
            // it the collection no longer yields those entries.
            var admObjectTypes = GetAllObjectTypeConfigurations(admFormsViews);

            admSettings.ObjectTypes.Clear();
            foreach (ObjectTypeConfiguration objectType in settings.ObjectTypes) {
                // Create produces a fresh entry with empty views; it becomes part of the
                // collection only through the Add call in either branch.
                IAdmWebUIObjectTypeConfiguration admObjectType = admFormsViews.Create();

                admObjectType.ObjectType = objectType.ObjectType;
                IAdmWebUIObjectTypeConfiguration admObjectTypeConfigOriginal;
                // A null ObjectType cannot be a dictionary key, so such entries, like types that
                // had no earlier entry, take the branch without original views.
                if (objectType.ObjectType != null && admObjectTypes.TryGetValue(objectType.ObjectType, out admObjectTypeConfigOriginal)) {
                    WriteDirectoryObjectView(admObjectType.DetailsView, objectType.DetailsView, admObjectTypeConfigOriginal.DetailsView);
                    WriteDirectoryObjectView(admObjectType.CreateView, objectType.CreateView, admObjectTypeConfigOriginal.CreateView);
                    WriteDirectoryObjectView(admObjectType.ModifyView, objectType.ModifyView, admObjectTypeConfigOriginal.ModifyView);
                    WriteDirectoryObjectView(admObjectType.RenameView, objectType.RenameView, admObjectTypeConfigOriginal.RenameView);
                    admSettings.ObjectTypes.Add(admObjectType);
                } else {
                    WriteDirectoryObjectView(admObjectType.DetailsView, objectType.DetailsView);
                    WriteDirectoryObjectView(admObjectType.CreateView, objectType.CreateView);
                    WriteDirectoryObjectView(admObjectType.ModifyView, objectType.ModifyView);
                    WriteDirectoryObjectView(admObjectType.RenameView, objectType.RenameView);
                    admSettings.ObjectTypes.Add(admObjectType);
                }
            }
            // The settings object is assigned back to the configuration after its collection has
            // been rebuilt.
            admConfiguration.ManagementFormsViewsSettings = admSettings;
        }


        /// <summary>
        /// Builds a lookup from object type to entry; entries with a null type are skipped, and for
        /// a repeated type the first entry wins, so "user", "user", "group" give two keys with the
        /// first "user" entry kept. The default string comparer makes keys case-sensitive.
        /// </summary>
        private static Dictionary<string, IAdmWebUIObjectTypeConfiguration> GetAllObjectTypeConfigurations(IAdmWebUIObjectTypeConfigurationsCollection admObjectTypes) {
            var objectTypeConfigurations = new Dictionary<string, IAdmWebUIObjectTypeConfiguration>();
            foreach (IAdmWebUIObjectTypeConfiguration objectType in admObjectTypes) {
                if (objectType.ObjectType != null && !objectTypeConfigurations.ContainsKey(objectType.ObjectType)) {
                    objectTypeConfigurations.Add(objectType.ObjectType, objectType);
                }
            }

            return objectTypeConfigurations;
        }
    }
}
