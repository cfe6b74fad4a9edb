/*
 * Migrates the legacy Exchange tasks operation once the base class has set the shared operation
 * properties and filled operationInfo. It copies eight on/off switches for the individual Exchange
 * tasks. It passes the create mailbox, move mailbox and Exchange properties sub-settings to their
 * own migrators. Each sub-settings object is read from the target, filled by its migrator and
 * assigned back. SetDefaultsCore turns all eight tasks on and asks the same three migrators for
 * their defaults.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;
using Daldalio.Adaxes.Web.Migration.Migrators.Exchange;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
	class ExchangeTasksOperationMigrator : OperationMigrator
	{
		private readonly IAdmWebUIExchangeTasksOperation target;

		public ExchangeTasksOperationMigrator(IAdmWebUIExchangeTasksOperation target, string operationName)
			: base(target, operationName)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			var webInterface = (WebInterfaceSection)source;
			base.MigrateCore(source);

			ExchangeTaskOperationParametersElement operationParameters = null;
			// When the operation is in both the grid view and the general object view, the second
			// assignment wins, so the general object view parameters are used.
			if (operationInfo.GridViewElement != null)
				operationParameters = (ExchangeTaskOperationParametersElement)operationInfo.GridViewElement.Parameters;
			if (operationInfo.GeneralObjectViewElement != null)
				operationParameters =
					(ExchangeTaskOperationParametersElement)operationInfo.GeneralObjectViewElement.Parameters;

			// Without parameters from either place, none of the switches or sub-settings below are
			// touched.
			if (operationParameters != null)
			{

				using (new SectionMark("CreateMailboxEnabled"))
				{
					target.CreateMailboxEnabled = operationParameters.CreateMailbox;
				}

				using (new SectionMark("DeleteMailboxEnabled"))
				{
					target.DeleteMailboxEnabled = operationParameters.DeleteMailbox;
				}

				using (new SectionMark("EstablishEMailAddressEnabled"))
				{
					target.EstablishEMailAddressEnabled = operationParameters.EstablishEmailAddress;
				}

				using (new SectionMark("EstablishEMailAddressOnGroupEnabled"))
				{
					target.EstablishEMailAddressOnGroupEnabled = operationParameters.EstablishEmailAddressOnGroup;
				}

				using (new SectionMark("MoveMailboxEnabled"))
				{
					target.MoveMailboxEnabled = operationParameters.MoveMailbox;
				}

				using (new SectionMark("DeleteEMailAddressEnabled"))
				{
					target.DeleteEMailAddressEnabled = operationParameters.DeleteEmailAddresses;
				}

				using (new SectionMark("RemoveExchangeAttributesEnabled"))
				{
					target.RemoveExchangeAttributesEnabled = operationParameters.RemoveExchangeAttributes;
				}

				using (new SectionMark("EditExchangePropertiesEnabled"))
				{
					target.EditExchangePropertiesEnabled = operationParameters.EditExchangeProperties;
				}

				using (new SectionMark("CreateMailboxSettings"))
				{
					CreateMailboxParametersElement createMailboxProperties =
						operationParameters.CreateMailboxProperties;
					// A missing legacy sub-element leaves the target's current create mailbox
					// settings as they are rather than resetting them, and the two sections below
					// follow the same rule.
					if (createMailboxProperties != null)
					{
						// The migrator writes into the object read from the target, and the block
						// then assigns that object back to the property; each sub-settings object
						// in this file follows the same order.
						var createExchangeMailboxSettings = target.CreateMailboxSettings;
						new CreateExchangeMailboxSettingsMigrator(createExchangeMailboxSettings).
							Migrate(createMailboxProperties);
						target.CreateMailboxSettings = createExchangeMailboxSettings;
					}
				}

				using (new SectionMark("MoveMailboxSettings"))
				{
					MoveMailboxParametersElement moveMailboxProperties = operationParameters.MoveMailboxProperties;
					if (moveMailboxProperties != null)
					{
						var moveExchangeMailboxSettings = target.MoveMailboxSettings;
						new MoveExchangeMailboxSettingsMigrator(moveExchangeMailboxSettings).Migrate(
							moveMailboxProperties);
						target.MoveMailboxSettings = moveExchangeMailboxSettings;
					}
				}

				using (new SectionMark("EditExchangePropertiesSettings"))
				{
					ExchangePropertiesElement exchangeProperties = operationParameters.ExchangeProperties;
					if (exchangeProperties != null)
					{
						var exchangePropertiesSettings = target.EditExchangePropertiesSettings;
						new ExchangePropertiesSettingsMigrator(exchangePropertiesSettings).
							Migrate(exchangeProperties);
						target.EditExchangePropertiesSettings = exchangePropertiesSettings;
					}
				}

			}
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			// Unlike the add-members defaults, which switch everything off, every Exchange task
			// starts enabled here.
			target.CreateMailboxEnabled = true;
			target.DeleteMailboxEnabled = true;
			target.EstablishEMailAddressEnabled = true;
			target.EstablishEMailAddressOnGroupEnabled = true;
			target.MoveMailboxEnabled = true;
			target.DeleteEMailAddressEnabled = true;
			target.RemoveExchangeAttributesEnabled = true;
			target.EditExchangePropertiesEnabled = true;

			using (new SectionMark("CreateMailboxSettings"))
			{
				// Unlike MigrateCore, the defaults path runs all three sub-settings migrators
				// unconditionally, since there is no legacy element to check.
				var createExchangeMailboxSettings = target.CreateMailboxSettings;
				new CreateExchangeMailboxSettingsMigrator(createExchangeMailboxSettings).SetDefaults();
				target.CreateMailboxSettings = createExchangeMailboxSettings;
			}

			using (new SectionMark("MoveMailboxSettings"))
			{
				var moveExchangeMailboxSettings = target.MoveMailboxSettings;
				new MoveExchangeMailboxSettingsMigrator(moveExchangeMailboxSettings).SetDefaults();
				target.MoveMailboxSettings = moveExchangeMailboxSettings;
			}

			using (new SectionMark("EditExchangePropertiesSettings"))
			{
				var exchangePropertiesSettings = target.EditExchangePropertiesSettings;
				new ExchangePropertiesSettingsMigrator(exchangePropertiesSettings).SetDefaults();
				target.EditExchangePropertiesSettings = exchangePropertiesSettings;
			}
		}
	}
}
