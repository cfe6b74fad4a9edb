using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using LegacyConfiguration = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIActionGroupCollection"/> interface.
    /// </summary>
    internal class ActionGroupCollectionMigrator : MigratorBase
    {
        /// <summary>
        /// Specifies an object to migrate the action groups to.
        /// </summary>
        private IAdmWebUIActionGroupCollection target;

        /// <summary>
        /// Specifies whether all the home page actions must be disabled or not.
        /// </summary>
        private bool homePageDisabled = false;

        /// <summary>
        /// Specifies whether the actions must be disabled or not.
        /// </summary>
        private bool actionsDisabled;

        /// <summary>
        /// Some actions need to get values from the password managent section so the section is passesd here.
        /// </summary>
        private LegacyConfiguration.PasswordManagementElement passwordManagementElement;

        /// <summary>
        /// Creates a new instance of the <see cref="ActionGroupCollectionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action groups to.</param>
        public ActionGroupCollectionMigrator(
                        IAdmWebUIActionGroupCollection target,
                        LegacyConfiguration.PasswordManagementElement passwordManagementElement,
                        bool homePageDisabled, bool actionsDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
            this.passwordManagementElement = passwordManagementElement;
            this.homePageDisabled = homePageDisabled;
            this.actionsDisabled = actionsDisabled;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            LegacyConfiguration.Home.HomeActionGroupElementCollection actionGroups = (
                                        LegacyConfiguration.Home.HomeActionGroupElementCollection)source;
            if (actionGroups != null)
            {
                foreach (LegacyConfiguration.Home.HomeActionGroupElement elem in actionGroups)
                {
                    // The converted title is used both as the section name and as the group's
                    // display name.
                    string title = ResourceStringElementConverter.ConvertToNewString(elem.Title);
                    using (new SectionMark(title))
                    {
                        IAdmWebUIActionGroup newElement = target.Create();
                        using (new SectionMark("DisplayName"))
                        {
                            newElement.DisplayName = title;
                        }
                        using (new SectionMark("Actions"))
                        {
                            // The group's flags and password section are passed on so each action
                            // inside gets the same enabled rules.
                            ActionCollectionMigrator migrator = new ActionCollectionMigrator(newElement.Actions
                                , passwordManagementElement, homePageDisabled, actionsDisabled);
                            migrator.Migrate(elem.Actions);
                        }
                        using (new SectionMark("Enabled"))
                        {
                            // This is set after the actions are migrated; with actions disabled,
                            // the group is off whatever the legacy element says, while the home
                            // page flag affects only the actions.
                            newElement.Enabled = elem.Enabled && !actionsDisabled;
                        }
                        // A group is added only after its actions are migrated; a failure leaves
                        // it out of the collection.
                        target.Add(newElement);
                    }
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            target.Clear();
        }
    }
}
