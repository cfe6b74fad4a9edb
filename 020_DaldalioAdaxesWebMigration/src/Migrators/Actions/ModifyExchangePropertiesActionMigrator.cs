/*
 * Migrates a legacy home-page Exchange properties action. The base class's MigrateCore runs first.
 * Then three things move onto the Web UI action: the target object selection when present, the
 * recipient type converted through EnumsConverter, and the legacy Exchange property settings when
 * present. Those settings are filled into the action's Parameters object by an
 * ExchangePropertiesSettingsMigrator.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;
    using Migrators.Exchange;

    internal class ModifyExchangePropertiesActionMigrator : ActionMigrator
    {
        private IAdmWebUIModifyExchangePropertiesAction target;

        public ModifyExchangePropertiesActionMigrator(IAdmWebUIModifyExchangePropertiesAction target,
            bool homePageDisabled)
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
            ModifyExchangePropertiesHomeActionElement legacyObject = (ModifyExchangePropertiesHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // Unlike the two guarded blocks, the recipient type is converted on every run and does
            // not depend on any null check.
            using (new SectionMark("RecipeintType"))
            {
                this.target.RecipeintType = EnumsConverter.ConvertRecipientType(legacyObject.RecipientType);
            }

            if (legacyObject.ExchangeProperties != null)
            {
                using (new SectionMark("Parameters"))
                {
                    var parameters = this.target.Parameters;
                    var exchangePropertiesSettingsMigrator =
                        new ExchangePropertiesSettingsMigrator(parameters);
                    exchangePropertiesSettingsMigrator.Migrate(legacyObject.ExchangeProperties);
                    // Parameters is read, filled by the settings migrator, then assigned back, so
                    // the action holds the result whether the getter handed out a live object or a
                    // copy.
                    this.target.Parameters = parameters;
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
