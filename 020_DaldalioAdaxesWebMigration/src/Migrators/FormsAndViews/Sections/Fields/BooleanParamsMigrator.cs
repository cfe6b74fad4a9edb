/*
 * Fills the boolean editor parameters of a directory properties item from the legacy field's
 * key/value settings. The boolParameters key picks the editor mode, and customTrueText and
 * customFalseText supply the labels.
 */
using System;
using System.Configuration;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using som = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields
{
    internal class BooleanParamsMigrator : BaseParamsMigrator
    {
        readonly sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemBoolParams target;

        public BooleanParamsMigrator(sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemBoolParams target)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            var paramsCollection = (KeyValueConfigurationCollection)source;

            // Each getter receives a default value: DropDown for the mode and null for both texts.
            using (var mark = new SectionMark("EditorMode"))
            {
                som.BooleanEditorMode sourceEditorMode = GetEnumValue<som.BooleanEditorMode>("boolParameters", paramsCollection, som.BooleanEditorMode.DropDown);
                // The legacy enum value is mapped to the web UI enum by EnumsConverter rather than
                // by a numeric cast.
                target.EditorMode = EnumsConverter.ConvertBooleanEditorMode(sourceEditorMode);
            }
            using (var mark = new SectionMark("CustomTextForTrue"))
            {
                target.CustomTextForTrue = GetStringValue("customTrueText", paramsCollection, null);
            }
            using (var mark = new SectionMark("CustomTextForFalse"))
            {
                target.CustomTextForFalse = GetStringValue("customFalseText", paramsCollection, null);
            }
        }

        protected override void SetDefaultsCore()
        {
            using (var mark = new SectionMark("EditorMode"))
            {
                // The defaults use the enum's zero value for the mode and null for both texts, not
                // the DropDown value passed during migration.
                target.EditorMode = default(sami.Sections.ADM_WEBUI_BOOL_EDITOR_MODE_ENUM);
            }
            using (var mark = new SectionMark("CustomTextForTrue"))
            {
                target.CustomTextForTrue = null;
            }
            using (var mark = new SectionMark("CustomTextForFalse"))
            {
                target.CustomTextForFalse = null;
            }
        }
    }
}
