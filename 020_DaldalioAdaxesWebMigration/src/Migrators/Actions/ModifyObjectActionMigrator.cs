/*
 * Migrates a legacy home-page modify-object action together with its form. After the base class's
 * MigrateCore, it copies the object type and migrates the optional target selection. It then fills
 * the action's FormCustomization with three things: whether the custom form overrides defaults,
 * the custom form view (through a DirectoryObjectFormViewMigrator), and predefined field values
 * built from the legacy key/value collection.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using Interop.Adsi.Management.WebUI.Actions;
    using Interop.Adsi.Management.WebUI.Base;
    using LegacyConfiguration.Home;
    using Migrators.FormsAndViews;
    using Daldalio.Adaxes.Management.WebUI.Base;
    using Utils;

    internal class ModifyObjectActionMigrator : ActionMigrator
    {
        private IAdmWebUIModifyObjectAction target;

        public ModifyObjectActionMigrator(IAdmWebUIModifyObjectAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            ModifyObjectHomeActionElement legacyObject = (ModifyObjectHomeActionElement)source;
            base.MigrateCore(legacyObject);
            using (new SectionMark("ObjectType"))
            {
                // The object type is copied as it is, with no conversion.
                this.target.ObjectType = legacyObject.ObjectType;
            }

            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            using (new SectionMark("FormCustomization"))
            {
                IAdmWebUIFormCustomization formCustomization = this.target.FormCustomization;
                using (new SectionMark("OverrideDefaults"))
                {
                    // The override flag comes only from UseCustomFormView, while the view below is
                    // migrated whenever CustomFormView exists. A view can therefore be migrated
                    // even when OverrideDefaults is false.
                    formCustomization.OverrideDefaults = legacyObject.UseCustomFormView;
                }

                if (legacyObject.CustomFormView != null)
                {
                    using (new SectionMark("CustomizedView"))
                    {
                        var directoryObjectFormViewMigrator =
                            new DirectoryObjectFormViewMigrator(formCustomization.CustomizedView);
                        directoryObjectFormViewMigrator.Migrate(legacyObject.CustomFormView);
                    }
                }

                using (new SectionMark("PredefinedFields"))
                {
                    var predefinedValues = new List<IAdmWebUIKeyStringItem>();
                    // Each legacy entry becomes a key/string item whose key goes through
                    // NormalizeAttributeName and whose value is kept unchanged. An empty
                    // collection yields an empty list, and duplicate keys are not filtered here.
                    foreach (KeyValueConfigurationElement i in legacyObject.Values)
                    {
                        IAdmWebUIKeyStringItem item = new AdmWebUIKeyStringItem()
                        {
                            Key = NamesFormatHelper.NormalizeAttributeName(i.Key),
                            Value = i.Value
                        };
                        predefinedValues.Add(item);
                    }

                    // The whole list is converted in one call and replaces PredefinedFields, so
                    // this step runs even when there are no legacy values.
                    formCustomization.PredefinedFields =
                        AppConfigSection.ConvertPredefinedFieldValues(predefinedValues);
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
