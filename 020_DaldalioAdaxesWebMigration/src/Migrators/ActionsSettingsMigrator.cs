/*
 * Moves the legacy home page action panel into Web UI action settings. Top-level actions and
 * action groups are handed to ActionCollectionMigrator and ActionGroupCollectionMigrator, which
 * share the password management settings, the homePageDisabled flag from the constructor and a
 * hidden-actions flag taken from HomeComponent.ActionsVisible. When a return-to-home-page flag is
 * set, IsDisplayNewObject is then cleared on every create- or copy-object action in target.Actions
 * and in each group. That is why the resets run after both collection migrations. Without a
 * HomeComponent or ActionPanel, MigrateCore writes nothing.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class ActionsSettingsMigrator: MigratorBase
	{
		private IAdmWebUIActionsSettings target;
		private bool homePageDisabled;


		public ActionsSettingsMigrator(
			IAdmWebUIActionsSettings target, bool homePageDisabled)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
			this.homePageDisabled = homePageDisabled;
		}


		protected override void MigrateCore(object source)
		{
			WebInterfaceSection webInterface =
				(WebInterfaceSection)source;

			PasswordManagementElement pwdSettings =
				webInterface.PasswordManagementSettings;

			// HomeComponent may be null; the flag is only used when it is present.
			bool disabledActionsAreHidden =
				webInterface.HomeComponent != null &&
				!webInterface.HomeComponent.ActionsVisible;

			// A null HomeComponent or ActionPanel skips every section below, including the
			// return-to-home-page resets.
			if (webInterface.HomeComponent != null &&
				webInterface.HomeComponent.ActionPanel != null)
			{
				if (webInterface.HomeComponent.ActionPanel.Actions != null)
				{
					using (new SectionMark("Actions"))
					{
						Migrators.Actions.ActionCollectionMigrator migrator;

						migrator = new Migrators.Actions.ActionCollectionMigrator(
							target.Actions,
							pwdSettings,
							homePageDisabled,
							disabledActionsAreHidden
							);

						// Actions and Groups are each migrated only when present, so a null
						// collection leaves that part of the target untouched.
						migrator.Migrate(
							webInterface.HomeComponent.ActionPanel.Actions
							);
					}
				}

				if (webInterface.HomeComponent.ActionPanel.Groups != null)
				{
					using (new SectionMark("Groups"))
					{
						Migrators.Actions.ActionGroupCollectionMigrator migrator;

						migrator =
							new Migrators.Actions.ActionGroupCollectionMigrator(
								target.Groups,
								pwdSettings,
								homePageDisabled,
								disabledActionsAreHidden
								);

						migrator.Migrate(
							webInterface.HomeComponent.ActionPanel.Groups
							);
					}
				}

				using (new SectionMark("MyApprovalsRequestsSettings"))
				{
				}

				using (new SectionMark("ReturnToHomePageAfterCreateObjectAction"))
				{
					// The reset walks the target collections, which by now hold the actions just
					// migrated, not the legacy elements.
					if (webInterface.HomeComponent.ActionPanel.
						ReturnToHomePageAfterCreateObjectAction)
					{
						ResetCreateObjectActionIsDisplayNewObject();
					}
				}

				using (new SectionMark("ReturnToHomePageAfterCopyObjectAction"))
				{
					if (webInterface.HomeComponent.ActionPanel.
						ReturnToHomePageAfterCopyObjectAction )
					{
						ResetCopyObjectActionIsDisplayNewObject();
					}
				}
			}
		}


		protected override void SetDefaultsCore()
		{
			// Defaults treat disabled actions as not hidden, unlike MigrateCore, which derives
			// this from ActionsVisible.
			bool disabledActionsAreHidden = false;

			using (new SectionMark("Actions"))
			{
				Migrators.Actions.ActionCollectionMigrator migrator;
				// Null is passed in place of the password management settings, since there is no
				// legacy source when setting defaults.
				migrator = new Migrators.Actions.ActionCollectionMigrator(
					target.Actions, 
					null,
					homePageDisabled,
					disabledActionsAreHidden
					);
				migrator.SetDefaults();
			}

			using (new SectionMark("Groups"))
			{
				Migrators.Actions.ActionGroupCollectionMigrator migrator;
				migrator = new Migrators.Actions.ActionGroupCollectionMigrator(
					target.Groups, 
					null,
					homePageDisabled,
					disabledActionsAreHidden
					);
				migrator.SetDefaults();
			}

			using (new SectionMark("MyApprovalsRequestsSettings"))
			{
				// The settings object is read, all four show and hide-empty switches are cleared,
				// and it is assigned back to the target.
				var approvalsRequestsSettings = target.MyApprovalsRequestsSettings;
				
				approvalsRequestsSettings.MyApprovalsHideEmptyEnabled = false;
				approvalsRequestsSettings.MyApprovalsShowEnabled = false;
				approvalsRequestsSettings.MyRequestsHideEmptyEnabled = false;
				approvalsRequestsSettings.MyRequestsShowEnabled = false;
				
				target.MyApprovalsRequestsSettings = approvalsRequestsSettings;
			}
		}


		/// <summary>
		/// Covers top-level actions and the actions of each group, one level deep.
		/// </summary>
		private void ResetCreateObjectActionIsDisplayNewObject()
		{
			ResetCreateObjectActionIsDisplayNewObject(target.Actions);

			foreach (IAdmWebUIActionGroup group in target.Groups)
			{
				ResetCreateObjectActionIsDisplayNewObject(group.Actions);
			}
		}

		private void ResetCreateObjectActionIsDisplayNewObject(IAdmWebUIActionCollection actions)
		{
			foreach (IAdmWebUIAction action in actions)
			{
				// The `as` cast skips every action that is not a create-object action.
				IAdmWebUICreateObjectAction createObjectAction = action as IAdmWebUICreateObjectAction;

				if (createObjectAction != null)
				{
					createObjectAction.IsDisplayNewObject = false;
				}
			}
		}
		
		private void ResetCopyObjectActionIsDisplayNewObject()
		{
			ResetCopyObjectActionIsDisplayNewObject(target.Actions);

			foreach (IAdmWebUIActionGroup group in target.Groups)
			{
				ResetCopyObjectActionIsDisplayNewObject(group.Actions);
			}
		}

		private void ResetCopyObjectActionIsDisplayNewObject(IAdmWebUIActionCollection actions)
		{
			foreach (IAdmWebUIAction action in actions)
			{
				// The `as` cast skips every action that is not a copy-object action.
				IAdmWebUICopyObjectAction copyObjectAction = action as IAdmWebUICopyObjectAction;

				if (copyObjectAction != null)
				{
					copyObjectAction.IsDisplayNewObject = false;
				}
			}
		}
	}
}
