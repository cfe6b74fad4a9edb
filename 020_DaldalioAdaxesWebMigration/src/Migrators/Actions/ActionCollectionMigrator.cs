/*
 * Builds the new action list from a legacy home-page action collection. SetDefaultsCore clears the
 * target. MigrateCore walks each legacy element, creates a new action whose type comes from the
 * element's name, and hands that action to a type-specific ActionMigrator chosen by
 * GetActionMigrator. It then adds the action to the target. The home-page flag is passed on to
 * every per-action migrator, the password management section supplies custom messages only to the
 * change and reset password migrators, and the actions flag forces each created action off after
 * its own migration.
 */
using System;
using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews;


namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIActionCollection"/> interface.
    /// </summary>
    internal class ActionCollectionMigrator : MigratorBase
    {
        /// <summary>
        /// Specifies an object to migrate the actions to.
        /// </summary>
        private IAdmWebUIActionCollection target;

        /// <summary>
        /// Specifies whether all home page actions must be disabled or not.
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
        /// Creates a new instance of the <see cref="ActionCollectionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the actions to.</param>
        public ActionCollectionMigrator(
                        IAdmWebUIActionCollection target,
                        LegacyConfiguration.PasswordManagementElement passwordManagementElement,
                        bool homePageDisabled, bool actionsDisabled)
        {
            // Only the target is required. A null password management section is accepted and
            // leaves the password custom messages null in GetActionMigrator.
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
            // The cast accepts a null source, which the check below turns into a no-op that adds
            // nothing. A source of any other type throws InvalidCastException.
            LegacyConfiguration.Home.HomeActionElementCollection actions =
                    (LegacyConfiguration.Home.HomeActionElementCollection)source;

            if (actions != null)
            {
                foreach (LegacyConfiguration.Home.HomeActionElement elem in actions)
                {
                    // Each action's work runs inside a SectionMark scope named after the legacy
                    // element name, and the same name is converted to the new action's type on the
                    // next line.
                    using (new SectionMark(elem.ElementName))
                    {
                        // The action is created from the target collection but is not yet part of
                        // it. It is migrated first and added only at the end of this block, so an
                        // exception during migration leaves it out of the collection.
                        IAdmWebUIAction newElement = target.Create(EnumsConverter.ConvertActionName(elem.ElementName));
                        // The migrator is picked from the ActionType of the freshly created
                        // object, not from the legacy element.
                        ActionMigrator migrator = GetActionMigrator(newElement);
                        migrator.Migrate(elem);
                        // This runs after Migrate, so it replaces whatever Enabled value migration
                        // assigned. With actionsDisabled true, the action ends up disabled
                        // regardless of its legacy Enabled flag and the home-page flag.
                        if (actionsDisabled)
                        {
                            // Turn off all the actions if actions tab is turned off.
                            newElement.Enabled = false;
                        }
                        target.Add(newElement);
                    }
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            // Clearing removes any actions already in the target, so the migrated list is not
            // merged with earlier content.
            target.Clear();
        }

        /// <summary>
        /// Create an appropriate migrator to migrate the action properly.
        /// </summary>
        /// <param name="actionElement">Specifies an action to get a value from and set new ones.</param>
        /// <returns>Returns a new instance of <see cref="ActionMigrator"/> class.</returns>
        private ActionMigrator GetActionMigrator(IAdmWebUIAction actionElement)
        {
            // Both messages stay null when no password management section was supplied. Only the
            // reset and change password migrators receive them; every other action type ignores
            // the section.
            LegacyConfiguration.TextElement changePasswordCustomMessageElement = null;
            LegacyConfiguration.TextElement resetPasswordCustomMessageElement = null;
            if (passwordManagementElement != null)
            {
                changePasswordCustomMessageElement = passwordManagementElement.ChangePasswordCustomMessage;
                resetPasswordCustomMessageElement = passwordManagementElement.ResetPasswordCustomMessage;
            }

            // The switch dispatches on the new action's type and casts the action to the matching
            // specific interface, so each migrator gets the typed object it works with. Every case
            // also forwards homePageDisabled, which each migrator combines with the action's own
            // Enabled value.
            switch (actionElement.ActionType)
            {
                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT :
                    return new CreateObjectActionMigrator((IAdmWebUICreateObjectAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT :
                    return new ModifyObjectActionMigrator((IAdmWebUIModifyObjectAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT :
                    return new CopyObjectActionMigrator((IAdmWebUICopyObjectAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT :
                    return new ViewObjectActionMigrator((IAdmWebUIViewObjectAction)actionElement, homePageDisabled);

                // Reset password receives the reset message and change password below receives the
                // change message. Swapping them would attach the wrong custom text.
                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD :
                    return new ResetPasswordActionMigrator((IAdmWebUIResetPasswordAction)actionElement,
                                                        resetPasswordCustomMessageElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD :
                    return new ChangePasswordActionMigrator((IAdmWebUIChangePasswordAction)actionElement,
                                                         changePasswordCustomMessageElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT :
                    return new EnableAccountActionMigrator((IAdmWebUIEnableAccountAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT :
                    return new DisableAccountActionMigrator((IAdmWebUIDisableAccountAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT :
                    return new UnlockAccountActionMigrator((IAdmWebUIUnlockAccountAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT :
                    return new MoveObjectActionMigrator((IAdmWebUIMoveObjectAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER :
                    return new AddGroupMemberActionMigrator((IAdmWebUIAddGroupMemberAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER :
                    return new RemoveGroupMemberActionMigrator((IAdmWebUIRemoveGroupMemberAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS :
                    return new ManageGroupMembersActionMigrator((IAdmWebUIManageGroupMembersAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT :
                    return new DeleteObjectActionMigrator((IAdmWebUIDeleteObjectAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX :
                    return new CreateExchangeMailboxActionMigrator((IAdmWebUICreateExchangeMailboxAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES :
                    return new ModifyExchangePropertiesActionMigrator((IAdmWebUIModifyExchangePropertiesAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX :
                    return new MoveExchangeMailboxActionMigrator((IAdmWebUIMoveExchangeMailboxAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES :
                    return new ModifyO365PropertiesActionMigrator((IAdmWebUIModifyO365PropertiesAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS :
                    return new SendSmsActionMigrator((IAdmWebUISendSmsAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND :
                    return new CustomCommandActionMigrator((IAdmWebUICustomCommandAction)actionElement, homePageDisabled);

                case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK :
                    return new ExternalLinkActionMigrator((IAdmWebUIExternalLinkAction)actionElement, homePageDisabled);

                // A type with no case here throws InvalidEnumArgumentException, and MigrateCore
                // does not catch it. Adding an action type therefore requires adding its migrator
                // case.
                default :
                    throw new InvalidEnumArgumentException("Unknown action type");
            }
        }
    }
}
