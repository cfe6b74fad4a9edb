/*
 * Copies the web-side settings objects into the matching Adm interop configuration objects. Most
 * writers follow a get, fill, set-back pattern: read a nested settings object from the Adm side,
 * copy the web values into it, then assign it back to its owning property. Each operation-specific
 * WriteOperation overload first calls the general IAdmWebUIOperation overload through explicit
 * casts, then writes its own nested settings. Newer interface versions (the "2" interfaces) are
 * detected with an "as" cast plus a Ping call inside try/catch, and their settings are written
 * only when that call succeeds. Custom commands are reconciled against the known command info:
 * stale entries are removed and missing ones are created before their settings are written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.Mvc;
using Autofac;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// A class that wraps IAdmWebUITypeConfiguration and works with web-oriented settings classes
	/// </summary>
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
	{
		/// <summary>
		/// Copies the general Exchange property toggles in two groups: first the base-interface
		/// flags, then the flags that exist only on the Settings2 interface.
		/// </summary>
		private void WriteExchangePropertiesSettings(IAdmWebUIExchangeGeneralPropertiesSettings adm, ExchangeGeneralPropertiesSettings data)
		{
			adm.AliasEnabled = data.AliasEnabled;
			adm.SimpleDisplayNameEnabled = data.SimpleDisplayNameEnabled;
			adm.HideFromExAddressListEnabled = data.HideFromExAddressListEnabled;
			adm.MailboxDatabaseEnabled = data.MailboxDatabaseEnabled;
			adm.ExpansionServerEnabled = data.ExpansionServerEnabled;
			adm.SendOofMsgToOriginatorEnabled = data.SendOofMsgToOriginatorEnabled;
			adm.SendDeliveryReportsEnabled = data.SendDeliveryReportsEnabled;
			adm.MapiRichTextFormatEnabled = data.MapiRichTextFormatEnabled;
			adm.ArchiveDatabaseEnabled = data.ArchiveDatabaseEnabled;
			adm.CustomAttributesEnabled = data.CustomAttributesEnabled;

			// A direct cast, not "as": an Adm object that does not implement
			// IAdmWebUIExchangeGeneralPropertiesSettings2 raises InvalidCastException here, after
			// the first ten flags have already been written.
			IAdmWebUIExchangeGeneralPropertiesSettings2 ex = (IAdmWebUIExchangeGeneralPropertiesSettings2)adm;

			ex.CapacityEnabled = data.CapacityEnabled;
			ex.AddressBookPolicyEnabled = data.AddressBookPolicyEnabled;
			ex.LinkedMasterAccountEnabled = data.LinkedMasterAccountEnabled;
			ex.LinkedMailboxEnabled = data.LinkedMailboxEnabled;
		}

		/// <summary>
		/// When adm is null, nothing is written. A recipient type that has no booking-delegates
		/// section is therefore left unchanged rather than failing.
		/// </summary>
		private void WriteExchangePropertiesSettings(IAdmWebUIExchangeBookingDelegatesSettings adm, ExchangeBookingDelegatesSettings data)
		{
			if (adm != null)
			{
				adm.DelegatesEnabled = data.DelegatesEnabled;
				adm.BookingRequestsEnabled = data.BookingRequestsEnabled;
				adm.OutOfPolicyRequestsEnabled = data.OutOfPolicyRequestsEnabled;
			}
		}

		/// <summary>
		/// Same null guard as the other section writers: only a present Adm section receives the
		/// single Enabled flag.
		/// </summary>
		private void WriteExchangePropertiesSettings(IAdmWebUIExchangeBookingPoliciesSettings adm, ExchangeBookingPoliciesSettings data)
		{
			if (adm != null)
			{
				adm.Enabled = data.Enabled;
			}
		}

		private void WriteExchangePropertiesSettings(IAdmWebUIExchangeCalendarPermissionsSettings adm, ExchangeCalendarPermissionsSettings data)
		{
			if (adm != null)
			{
				adm.Enabled = data.Enabled;
			}
		}

		private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMembersSettings adm, ExchangeMembersSettings data)
		{
			if (adm != null)
			{
				adm.Enabled = data.Enabled;
			}
		}

		/// <summary>
		/// Sets OverrideDefaults, then fills the customized value in place and assigns it back to
		/// CustomizedValue. The final assignment is what hands the filled object back to the owner.
		/// </summary>
		private void WriteMoveExchangeMailboxParametersCustomization(Interop.Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxSettingsCustomization admParameters, MoveExchangeMailboxSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admSettings = admParameters.CustomizedValue;
			WriteMoveExchangeMailboxParameters(admSettings, parameters.CustomizedValue);
			admParameters.CustomizedValue = admSettings;
		}

		/// <summary>
		/// Plain field copy. Each value (mode, target databases, bad and large item limits) travels
		/// with its own Hidden flag, and both halves of each pair are written together.
		/// </summary>
		private void WriteMoveExchangeMailboxParameters(IAdmWebUIMoveExchangeMailboxSettings admParameters, MoveExchangeMailboxSettings parameters)
		{
			admParameters.MoveMailboxMode = parameters.MoveMailboxMode;
			admParameters.MoveMailboxModeHidden = parameters.MoveMailboxModeHidden;
			admParameters.TargetMailboxDBId = parameters.TargetMailboxDBId;
			admParameters.TargetMailboxDBHidden = parameters.TargetMailboxDBHidden;
			admParameters.TargetArchiveDBId = parameters.TargetArchiveDBId;
			admParameters.TargetArchiveDBHidden = parameters.TargetArchiveDBHidden;
			admParameters.BadItemLimit = parameters.BadItemLimit;
			admParameters.BadItemLimitHidden = parameters.BadItemLimitHidden;
			admParameters.LargeItemLimit = parameters.LargeItemLimit;
			admParameters.LargeItemLimitHidden = parameters.LargeItemLimitHidden;
		}

		/// <summary>
		/// Same pattern as the move-mailbox customization. WriteResetPasswordParameters skips a
		/// null CustomizedValue, so OverrideDefaults can change while the customized values stay as
		/// they were.
		/// </summary>
		private void WriteResetPasswordSettingsCustomization(Interop.Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordSettingsCustomization admParameters, ResetPasswordSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admSettings = admParameters.CustomizedValue;
			WriteResetPasswordParameters(admSettings, parameters.CustomizedValue);
			admParameters.CustomizedValue = admSettings;
		}

		/// <summary>
		/// Same get, fill, set-back pattern, applied to the change-password customization.
		/// </summary>
		private void WriteChangePasswordSettingsCustomization(Interop.Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordSettingsCustomization admParameters, ChangePasswordSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admSettings = admParameters.CustomizedValue;
			WriteChangePasswordParameters(admSettings, parameters.CustomizedValue);
			admParameters.CustomizedValue = admSettings;
		}

		/// <summary>
		/// A null parameters object leaves every Adm value untouched. The two nested option objects
		/// are filled in place through their getters and are not assigned back.
		/// </summary>
		private void WriteResetPasswordParameters(Interop.Adsi.Management.WebUI.Base.IAdmWebUIResetPasswordSettings admParameters, ResetPasswordSettings parameters)
		{
			if (parameters != null)
			{
				admParameters.DefaultTemplate = parameters.DefaultTemplate;
				admParameters.IsPasswordReadOnly = parameters.IsPasswordReadOnly;
				admParameters.IsGenerateLinkVisible = parameters.IsGenerateLinkVisible;
				admParameters.IsSpelloutLinkVisible = parameters.IsSpelloutLinkVisible;
				admParameters.IsViewPasswordPolicyLinkVisible = parameters.IsViewPasswordPolicyLinkVisible;
				admParameters.IsUnlockAccountEnabled = parameters.IsUnlockAccountEnabled;
				admParameters.IsSendSmsVerificationEnabled = parameters.IsSendSmsVerificationEnabled;
				admParameters.IsModifyAccountOptionsEnabled = parameters.IsModifyAccountOptionsEnabled;
				admParameters.Mode = parameters.Mode;
				WriteMustChangePasswordOptions(admParameters.MustChangePasswordOptions, parameters.MustChangePasswordOptions);
				WriteAllPasswordOptions(admParameters.AllPasswordOptions, parameters.AllPasswordOptions);
			}
		}

		/// <summary>
		/// Writes only the five fields shared with reset password. Mode, unlock, SMS verification
		/// and account-option settings have no counterpart here.
		/// </summary>
		private void WriteChangePasswordParameters(Interop.Adsi.Management.WebUI.Base.IAdmWebUIChangePasswordSettings admParameters, ChangePasswordSettings parameters)
		{
			if (parameters != null)
			{
				admParameters.DefaultTemplate = parameters.DefaultTemplate;
				admParameters.IsPasswordReadOnly = parameters.IsPasswordReadOnly;
				admParameters.IsGenerateLinkVisible = parameters.IsGenerateLinkVisible;
				admParameters.IsSpelloutLinkVisible = parameters.IsSpelloutLinkVisible;
				admParameters.IsViewPasswordPolicyLinkVisible = parameters.IsViewPasswordPolicyLinkVisible;
			}
		}

		/// <summary>
		/// The two "always" flags are copied directly. Target container selection uses the get,
		/// fill, set-back pattern so the nested object is reassigned after
		/// WriteTargetContainerSelection fills it.
		/// </summary>
		private void WriteRestoreObjectParameters(Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings admParameters, RestoreObjectSettings parameters)
		{
			if (parameters != null)
			{
				admParameters.AlwaysUseOriginalName = parameters.AlwaysUseOriginalName;
				admParameters.AlwaysRestoreToLastKnownLocation = parameters.AlwaysRestoreToLastKnownLocation;
				var admSettings = admParameters.TargetContainerSelection;
				WriteTargetContainerSelection(admSettings, parameters.TargetContainerSelection);
				admParameters.TargetContainerSelection = admSettings;
			}
		}

		/// <summary>
		/// No null checks: callers pass the Adm object taken from a getter, and the web object must
		/// be present.
		/// </summary>
		private void WriteMustChangePasswordOptions(IAdmWebUIMustChangePasswordOptions admParameters, MustChangePasswordOptions parameters)
		{
			admParameters.IsVisible = parameters.IsVisible;
			admParameters.IsReadOnly = parameters.IsReadOnly;
			admParameters.MustChangePasswordAtNextLogonDefaultValue = parameters.MustChangePasswordAtNextLogonDefaultValue;
		}

		/// <summary>
		/// Superset of the must-change-password options: it adds the cannot-change and
		/// never-expires defaults and LoadAccountOptionsForSingleUser.
		/// </summary>
		private void WriteAllPasswordOptions(IAdmWebUIAllPasswordOptions admParameters, AllPasswordOptions parameters)
		{
			admParameters.IsVisible = parameters.IsVisible;
			admParameters.IsReadOnly = parameters.IsReadOnly;
			admParameters.MustChangePasswordAtNextLogonDefaultValue = parameters.MustChangePasswordAtNextLogonDefaultValue;
			admParameters.CannotChangePasswordDefaultValue = parameters.CannotChangePasswordDefaultValue;
			admParameters.PasswordNeverExpiresDefaultValue = parameters.PasswordNeverExpiresDefaultValue;
			admParameters.LoadAccountOptionsForSingleUser = parameters.LoadAccountOptionsForSingleUser;
		}

		/// <summary>
		/// A null message keeps the previous Enabled flag and Text. An empty Text is written as
		/// given.
		/// </summary>
		private void WriteCustomMessage(IAdmWebUICustomMessage admParameters, CustomMessage parameters)
		{
			if (parameters != null)
			{
				admParameters.Enabled = parameters.Enabled;
				admParameters.Text = parameters.Text;
			}
		}

		/// <summary>
		/// Common operation settings are written first. Mailbox creation settings are touched only
		/// when the web configuration supplies them, so a null keeps the stored values.
		/// </summary>
		private void WriteOperation(IAdmWebUICreateMailboxOperation admOperation, CreateMailboxOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);

			if (operation.CreateMailboxSettings != null)
			{
				var admParameters = admOperation.CreateMailboxSettings;
				WriteCreateExchangeMailboxParameters(admParameters, operation.CreateMailboxSettings);
				admOperation.CreateMailboxSettings = admParameters;
			}
		}

		private void WriteOperation(IAdmWebUIMoveMailboxOperation admOperation, MoveMailboxOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);

			if (operation.MoveMailboxSettings != null)
			{
				var admParameters = admOperation.MoveMailboxSettings;
				WriteMoveExchangeMailboxParameters(admParameters, operation.MoveMailboxSettings);
				admOperation.MoveMailboxSettings = admParameters;
			}
		}

		/// <summary>
		/// Rebuilds the recipient-type list in the order of
		/// editExchangePropertiesAllowedRecipientType. For each allowed type, incoming data
		/// replaces the stored entry and otherwise the existing Adm entry is kept. Types not in the
		/// allowed list are dropped from the result.
		/// </summary>
		private void WriteOperation(IAdmWebUIEditExchangePropertiesOperation admOperation, EditExchangePropertiesOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);
			if (operation.RecipientTypeSettings != null)
			{
				// Indexes incoming entries by recipient type. Dictionary.Add throws
				// ArgumentException if two entries share a recipient type.
				var dataTypes = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, ExchangePropertiesSettingsRecipientType>(operation.RecipientTypeSettings.Length);
				foreach (var dataType in operation.RecipientTypeSettings)
				{
					dataTypes.Add(dataType.RecipientType, dataType);
				}

				// Indexes the stored Adm entries the same way. Admission of a duplicate type
				// throws here as well.
				var admTypes = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, IAdmWebUIExchangePropertiesSettingsRecipientType>(admOperation.RecipientTypeSettings.Length);
				foreach (var admType in admOperation.RecipientTypeSettings)
				{
					admTypes.Add(admType.RecipientType, admType);
				}

				List<IAdmWebUIExchangePropertiesSettingsRecipientType> recipientTypeSettings = new List<IAdmWebUIExchangePropertiesSettingsRecipientType>(admOperation.RecipientTypeSettings.Length);
				// Example: allowed {A, B, C}, data holds B, Adm holds A, C and D. The result is [A
				// (kept), B (newly built), C (kept)], and D is discarded because it is not
				// allowed.
				foreach (var recipientType in editExchangePropertiesAllowedRecipientType)
				{
					ExchangePropertiesSettingsRecipientType dataType;
					IAdmWebUIExchangePropertiesSettingsRecipientType admType;
					if (dataTypes.TryGetValue(recipientType, out dataType))
					{
						// A fresh settings object is built instead of editing the stored one, so
						// no flag from the old entry survives for a type that has new data.
						IAdmWebUIExchangePropertiesSettings admess = new AdmWebUIExchangePropertiesSettings();
						WriteExchangePropertiesSettings(admess, dataType.ExchangePropertiesSettings);
						recipientTypeSettings.Add(new AdmWebUIExchangePropertiesSettingsRecipientType(
							dataType.Enabled,
							dataType.RecipientType,
							admess)
							);
					}
					else if (admTypes.TryGetValue(recipientType, out admType))
					{
						recipientTypeSettings.Add(admType);
					}
				}

				admOperation.RecipientTypeSettings = recipientTypeSettings.ToArray();
			}
		}

		/// <summary>
		/// Two phases. First, Adm commands whose id has no entry in customCommandInfoWrappers are
		/// deleted. Then each web command with a known id is created if missing, and its settings
		/// and common operation values are written. Web commands with unknown ids are ignored.
		/// </summary>
		private void WriteCustomCommands(IAdmWebUICustomCommandOperationCollection admCustomCommands, ReadOnlyCollection<CustomCommandOperationConfiguration> customCommands, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
		{
			// clean up adm
			var commandsToDelete = new List<Guid>();
			// Reused as the out target for both lookups and later reassigned from
			// GetCustomCommandInfoWrapper.
			AdmCustomCommandInfoWrapper customCommandInfoWrapper;
			foreach (IAdmWebUICustomCommandOperation admCustomCommand in admCustomCommands)
			{
				// The Adm id is stored as a string. new Guid throws FormatException if it is not a
				// valid GUID.
				var customCommandId = new Guid(admCustomCommand.CustomCommandId);
				if (!customCommandInfoWrappers.TryGetValue(customCommandId, out customCommandInfoWrapper))
				{
					commandsToDelete.Add(customCommandId);
				}
			}
			// Removal happens after the enumeration loop so that the collection is not modified
			// while it is being iterated.
			foreach (var customCommandId in commandsToDelete)
			{
				admCustomCommands.Remove(customCommandId.ToString());
			}

			// write down settings
			foreach (var customCommand in customCommands)
			{
				if (customCommandInfoWrappers.TryGetValue(customCommand.CustomCommandId, out customCommandInfoWrapper))
				{
					String customCommandIdStr = customCommand.CustomCommandId.ToString();
					// GetItem returns null for an absent id. The new command gets its id before it
					// is added to the collection.
					IAdmWebUICustomCommandOperation admCustomCommand = admCustomCommands.GetItem(customCommandIdStr);
					if (admCustomCommand == null)
					{
						admCustomCommand = admCustomCommands.Create();
						admCustomCommand.CustomCommandId = customCommandIdStr;
						admCustomCommands.Add(admCustomCommand);
					}

					// Command objects without the second interface still get their common
					// operation values at the end; only their Settings are skipped.
					IAdmWebUICustomCommandOperation2 admCustomCommand2 = admCustomCommand as IAdmWebUICustomCommandOperation2;
					if (admCustomCommand2 != null)
					{
						bool isSettingsObjectLoaded = false;
						// The Ping call serves as a probe: any exception means the Settings object
						// cannot be used, and the flag stays false.
						try
						{
							admCustomCommand2.PingIAdmWebUICustomCommandOperation2();
							isSettingsObjectLoaded = true;
						}
						catch (Exception) { }

						if (isSettingsObjectLoaded)
						{
							// Looks the wrapper up again through GetCustomCommandInfoWrapper by
							// string id. A null result skips the settings write but not the common
							// operation write.
							customCommandInfoWrapper = GetCustomCommandInfoWrapper(customCommand.CustomCommandId.ToString(), customCommandInfoWrappers);

							if (customCommandInfoWrapper != null)
							{
								var admSettings = admCustomCommand2.Settings;
								WriteCustomCommandSettings(admSettings, customCommand.Settings, customCommandInfoWrapper);
								admCustomCommand2.Settings = admSettings;
							}
						}
					}

					// Runs for every matched command, whatever happened with its Settings.
					WriteOperation((IAdmWebUIOperation)admCustomCommand, (OperationConfiguration)customCommand);
				}
			}
		}

		/// <summary>
		/// A null FilterEnabled leaves both the flag and the filter settings unchanged. When it has
		/// a value, the flag and the filter are written together. AutoStartSearchEnabled is handled
		/// independently.
		/// </summary>
		private void WriteOperation(IAdmWebUIAddMembersOperation admOperation, AddMembersOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);
			if (operation.FilterEnabled != null)
			{
				admOperation.FilterEnabled = operation.FilterEnabled.Value;
				var admFilter = admOperation.FilterSettings;
				WriteMembersFilterParameters(admFilter, operation.FilterSettings);
				admOperation.FilterSettings = admFilter;
			}
			if (operation.AutoStartSearchEnabled != null)
			{
				admOperation.AutoStartSearchEnabled = operation.AutoStartSearchEnabled.Value;
			}
		}

		/// <summary>
		/// Mirrors the add-members writer but uses the group filter writer.
		/// </summary>
		private void WriteOperation(IAdmWebUIAddToGroupOperation admOperation, AddToGroupOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);
			if (operation.FilterEnabled != null)
			{
				admOperation.FilterEnabled = operation.FilterEnabled.Value;
				var admFilter = admOperation.FilterSettings;
				WriteGroupFilterParameters(admFilter, operation.FilterSettings);
				admOperation.FilterSettings = admFilter;
			}
			if (operation.AutoStartSearchEnabled != null)
			{
				admOperation.AutoStartSearchEnabled = operation.AutoStartSearchEnabled.Value;
			}
		}

		/// <summary>
		/// SpecificObjectTypes is replaced only alongside AllObjectTypesEnabled. A null
		/// AllObjectTypesEnabled keeps both stored values.
		/// </summary>
		private void WriteOperation(IAdmWebUICreateOperation admOperation, CreateOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);
			if (operation.AllObjectTypesEnabled != null)
			{
				admOperation.AllObjectTypesEnabled = operation.AllObjectTypesEnabled.Value;
				admOperation.SpecificObjectTypes = operation.SpecificObjectTypes.ToArray<String>();
			}
		}

		/// <summary>
		/// Both nested objects are read before either is written. Each is then filled and assigned
		/// back. A null web Parameters or CustomMessage leaves its counterpart unchanged, but it is
		/// still reassigned.
		/// </summary>
		private void WriteOperation(IAdmWebUIResetPasswordOperation admOperation, ResetPasswordOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);

			IAdmWebUIResetPasswordSettings admParameters = admOperation.Parameters;
			IAdmWebUICustomMessage admCustomMessage = admOperation.CustomMessage;

			WriteResetPasswordParameters(admParameters, operation.Parameters);
			WriteCustomMessage(admCustomMessage, operation.CustomMessage);

			admOperation.CustomMessage = admCustomMessage;
			admOperation.Parameters = admParameters;
		}

		private void WriteOperation(IAdmWebUIRestoreObjectOperation admOperation, RestoreObjectOperationConfiguration operation)
		{
			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);
			IAdmWebUIRestoreObjectSettings admParameters = admOperation.Parameters;

			WriteRestoreObjectParameters(admParameters, operation.Parameters);

			admOperation.Parameters = admParameters;
		}

		/// <summary>
		/// Takes the base interface and writes restore parameters only when the object also
		/// implements the restore interface. The common values are written in either case.
		/// </summary>
		private void WriteRestoreObjectOperation(IAdmWebUIOperation admOperation, RestoreObjectOperationConfiguration operation)
		{
			// The cast selects the general IAdmWebUIOperation overload, so this call writes only
			// the common operation values.
			this.WriteOperation(admOperation, (OperationConfiguration)operation);

			IAdmWebUIRestoreObjectOperation admOperationRestore = admOperation as IAdmWebUIRestoreObjectOperation;
			if (admOperationRestore != null)
			{
				IAdmWebUIRestoreObjectSettings admParameters = admOperationRestore.Parameters;

				WriteRestoreObjectParameters(admParameters, operation.Parameters);

				admOperationRestore.Parameters = admParameters;
			}
		}

		/// <summary>
		/// Order of steps: second-interface parameters (only if the Ping succeeds), then common
		/// operation values, then the custom message. An older object without the second interface
		/// still receives the common values and the message.
		/// </summary>
		private void WriteOperation(IAdmWebUIChangePasswordOperation admOperation, ChangePasswordOperationConfiguration operation)
		{
			IAdmWebUIChangePasswordOperation2 admOperation2 = admOperation as IAdmWebUIChangePasswordOperation2;

			bool isAdmOperation2SettingsLoaded = false;
			try
			{
				if (admOperation2 != null)
				{
					// Any exception from the probe is swallowed. isAdmOperation2SettingsLoaded
					// stays false and the parameters are skipped.
					admOperation2.PingAdmWebUIChangePasswordOperation2();
					isAdmOperation2SettingsLoaded = true;
				}
			}
			catch (Exception) { }

			if (isAdmOperation2SettingsLoaded)
			{
				IAdmWebUIChangePasswordSettings admParameters = admOperation2.Parameters;
				WriteChangePasswordParameters(admParameters, operation.Parameters);
				admOperation2.Parameters = admParameters;
			}

			WriteOperation((IAdmWebUIOperation)admOperation, (OperationConfiguration)operation);

			// Same get, fill, set-back pattern. A null web message keeps the stored text and
			// Enabled flag.
			IAdmWebUICustomMessage admCustomMessage = admOperation.CustomMessage;
			WriteCustomMessage(admCustomMessage, operation.CustomMessage);
			admOperation.CustomMessage = admCustomMessage;
		}
	}
}
