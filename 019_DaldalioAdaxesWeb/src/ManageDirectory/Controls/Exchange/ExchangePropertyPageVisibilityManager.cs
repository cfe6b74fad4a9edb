/*
 * Decides, for one mail-enabled directory object, whether an Exchange property page has anything
 * to show and whether the current user can change anything on it. GetManager picks a private
 * nested subclass for the requested page and hands it the object's mail parameters. Callers then
 * ask ContainsVisibleParameters with the page's configuration element and an edit-mode flag, and
 * ContainsEditableParameters with the set of operations the user may perform. Each answer combines
 * three inputs: the flags the configuration enables, the runtime interface the parameters object
 * implements (mailbox, group or contact), and the ExchangeVersion it reports. Some checks also
 * read live state from the mailbox, such as archive or feature status, and any exception there
 * counts as false.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Abstract base for the per-page rules. The constructor is private, so only the classes nested
	/// inside this one can derive from it, and code outside reaches a manager only through
	/// GetManager.
	/// </summary>
	internal abstract class ExchangePropertyPageVisibilityManager
	{
		/// <summary>
		/// The parameters of the object the page would edit. Subclasses test which interface it
		/// implements (mailbox, group or contact) and read its ExchangeVersion to choose which
		/// rules apply. It is set once in the constructor and not reassigned in the code shown.
		/// </summary>
		private IAdmExchangeMailParameters mailParameters;

		/// <summary>
		/// Returns true when at least one setting on the page is enabled in configElement and
		/// applies to this object's type and version. forEditMode lets a page leave out settings
		/// that are only displayed; the General and MailboxUsage managers use it that way.
		/// </summary>
		abstract public bool ContainsVisibleParameters(
			Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
			);

		/// <summary>
		/// Returns true when at least one setting enabled in configElement also has its change
		/// operation in allowedOperations. Because of short-circuit evaluation, the set is
		/// consulted only for settings whose config flag is on.
		/// </summary>
		abstract public bool ContainsEditableParameters(
			Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
			HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
			);

		/// <summary>
		/// Stores the parameters without a null check. With null, the `is` tests below evaluate to
		/// false, but any direct read such as MailParameters.ExchangeVersion throws
		/// NullReferenceException.
		/// </summary>
		private ExchangePropertyPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
		{
			this.mailParameters = mailParameters;
		}

		/// <summary>
		/// Read-only accessor that the nested managers use in place of the field.
		/// </summary>
		private IAdmExchangeMailParameters MailParameters
		{
			get { return this.mailParameters; }
		}

		// Factory method
		public static ExchangePropertyPageVisibilityManager GetManager(IAdmExchangeMailParameters mailParameters,
			ExchangePropertyPage propertyPage)
		{
			// Maps each of the eleven listed pages to its manager, and every manager receives the
			// same mailParameters. Any ExchangePropertyPage value not listed here throws
			// ArgumentOutOfRangeException naming the propertyPage argument.
			switch (propertyPage)
			{
				case ExchangePropertyPage.General:
					return new GeneralPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.DeliveryManagement:
					return new DeliveryManagementPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.MessageApproval:
					return new MessageApprovalPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.MailboxUsage:
					return new MailboxUsagePageVisibilityManager(mailParameters);

				case ExchangePropertyPage.EmailAddresses:
					return new EmailAddressesPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.MailFlowSettings:
					return new MailFlowSettingsPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.MailboxFeatures:
					return new MailboxFeaturesPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.CalendarSettings:
					return new CalendarSettingsPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.MailTip:
					return new MailTipPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.Delegation:
					return new DelegationPageVisibilityManager(mailParameters);

				case ExchangePropertyPage.AutomaticReplies:
					return new AutomaticRepliesPageVisibilityManager(mailParameters);

				default:
					throw new ArgumentOutOfRangeException("propertyPage");
			}
		}

		/// <summary>
		/// Plain set membership. In this class, every true result from ContainsEditableParameters
		/// requires some operation to be in the set, so an empty set makes all pages non-editable.
		/// </summary>
		private static bool IsOperationAllowed(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations,
			ADM_EXCHANGEOPS_ENUM operationToCheck)
		{
			return allowedOperations.Contains(operationToCheck);
		}

		/// <summary>
		/// Rules for the General page. Some items apply to all recipient types, and others depend
		/// on whether the object is a mailbox, a contact or a group.
		/// </summary>
		private class GeneralPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public GeneralPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// Alias, hide-from-address-list and custom attributes are not tied to a recipient
				// type or version, so any one of them makes the page visible before the
				// type-specific checks run.
				ExchangePropertyGeneralSettingsElement generalParams = configElement.General;

				if (generalParams.CustomAttributesEnabled || generalParams.AliasEnabled || generalParams.HideFromExAddressListEnabled)
					return true;

				// MailboxParameters specific

				IAdmExchangeMailboxParameters mailboxParameters = MailParameters as IAdmExchangeMailboxParameters;
				// Mailbox database, archive database and administrative group are display-only
				// items, so they are considered only when forEditMode is false. In edit mode a
				// mailbox whose config enables only these items falls through and can end up
				// hidden.
				if (null != mailboxParameters && !forEditMode)
				{
					if (generalParams.MailboxDatabaseEnabled)
						return true;

					// The archive database counts only when the mailbox really has an archive with
					// a database name and the version is not ADM_EXCHANGE_ONLINE. Example:
					// ArchiveDatabase on, version ADM_EXCHANGE_2010, archive DatabaseName empty,
					// so ContainsArchive returns false and evaluation continues with the next
					// check.
					if (generalParams.ArchiveDatabase)
					{
						bool containsArchive = ContainsArchive(mailboxParameters);
						if (containsArchive && mailboxParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
							return true;
					}

					// The administrative group is considered only for mailboxes that report
					// ADM_EXCHANGE_2003.
					if (mailboxParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
						if (generalParams.AdministrativeGroupEnabled)
							return true;
				}

				// non-Contact

				if (MailParameters is IAdmExchangeMailboxParameters && generalParams.SimpleDisplayNameEnabled)
					return true;

				// Contact

				if (MailParameters is IAdmExchangeMailContactParameters && generalParams.MapiRichTextFormatEnabled)
					return true;

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
					if (generalParams.SimpleDisplayNameEnabled || generalParams.ExpansionServerEnabled ||
						generalParams.SendOofMsgToOriginatorEnabled || generalParams.SendDeliveryReportsEnabled)
						return true;

				// Reached when no enabled flag matched the object's type. Example: a group whose
				// config enables only MapiRichTextFormatEnabled returns false here, because that
				// flag is tested only for contacts.
				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// This method has no checks for the mailbox database, archive or
				// administrative-group items, so those display-only items cannot make the page
				// editable.
				ExchangePropertyGeneralSettingsElement generalParams = configElement.General;

				// Each type-independent flag needs its own operation. Custom attributes pass when
				// any one of the fifteen per-attribute operations is allowed, because && binds
				// tighter than || in this condition.
				if (generalParams.AliasEnabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ALIAS) ||

					generalParams.HideFromExAddressListEnabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_HIDDEN_FROM_EXCHANGE_ADDRESS_LIST) ||

					generalParams.CustomAttributesEnabled && IsAnyCustomAttributeAllowedToModify(allowedOperations))
				{
					return true;
				}

				// non-Contact

				if (MailParameters is IAdmExchangeMailboxParameters && generalParams.SimpleDisplayNameEnabled &&
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SIMPLE_DISPLAY_NAME))
				{
					return true;
				}

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					// For groups, delivery reports count when either the report-to-originator or
					// the report-to-manager operation is allowed. Each of the other three flags
					// needs its own single operation.
					if (generalParams.SimpleDisplayNameEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SIMPLE_DISPLAY_NAME) ||

						generalParams.SendOofMsgToOriginatorEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_OOF_MESSAGE_TO_ORIGINATOR) ||

						generalParams.ExpansionServerEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_EXPANSION_SERVER) ||

						generalParams.SendDeliveryReportsEnabled && (IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_ORIGINATOR) || IsOperationAllowed(
						allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_MANAGER))
						)
					{
						return true;
					}
				}

				// Contact

				if (MailParameters is IAdmExchangeMailContactParameters && generalParams.MapiRichTextFormatEnabled &&
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILUSER_USE_MAPI_RICHTEXT_FORMAT))
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Tests the fifteen custom-attribute operations in order and stops at the first one
			/// found in the set.
			/// </summary>
			private static bool IsAnyCustomAttributeAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR1) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR2) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR3) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR4) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR5) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR6) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR7) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR8) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR9) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR10) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR11) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR12) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR13) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR14) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR15);
			}

			/// <summary>
			/// Reads the live archive state. Versions that rank below ADM_EXCHANGE_2010 in the
			/// enum's numeric order report no archive without a query. For later versions, any
			/// exception while fetching the feature, casting it or reading it counts as no archive,
			/// and so does a null or empty DatabaseName.
			/// </summary>
			private static bool ContainsArchive(IAdmExchangeMailboxParameters mailboxParameters)
			{
				if (mailboxParameters.ExchangeVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
					return false;

				try
				{
					// The item is looked up by feature type and cast to the archive interface; an
					// item of any other type makes the cast throw, and the catch below turns that
					// into false.
					IAdmExchangeMailboxArchiveFeature archive = (IAdmExchangeMailboxArchiveFeature)mailboxParameters.MailboxFeatures.GetItemByType(
						ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE
						);

					return !string.IsNullOrEmpty(archive.DatabaseName);
				}
				catch (Exception)
				{ }

				return false;
			}
		}

		/// <summary>
		/// Rules for the E-mail Addresses page. Visibility depends only on the configuration;
		/// editability also checks operations and the version.
		/// </summary>
		private class EmailAddressesPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public EmailAddressesPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				ExchangePropertyEmailAddressesElement emailAddrssesParams = configElement.EmailAddresses;

				// Neither the recipient type nor the version is checked for visibility; either
				// flag is enough.
				if (emailAddrssesParams.EmailAddressesEnabled || emailAddrssesParams.AutoUpdateBasedOnPolicyEnabled)
					return true;

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				ExchangePropertyEmailAddressesElement emailAddrssesParams = configElement.EmailAddresses;

				// Precedence groups this as (addresses flag && proxy-addresses operation) ||
				// (policy flag && policy operation && not ADM_EXCHANGE_ONLINE). On
				// ADM_EXCHANGE_ONLINE the policy toggle therefore cannot make the page editable,
				// while proxy addresses still can.
				if (emailAddrssesParams.EmailAddressesEnabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_PROXY_ADDRESSES) ||

					emailAddrssesParams.AutoUpdateBasedOnPolicyEnabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_EMAIL_ADDRESS_POLICY_ENABLED) &&
					MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Delegation page. The checks differ between mailboxes and groups, and
		/// contacts have no delegation settings here.
		/// </summary>
		private class DelegationPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public DelegationPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// Mailboxes offer send-as, send-on-behalf and full access. Groups offer only the
				// first two, so a group whose config enables just FullAccessEnabled is hidden.
				// Contacts match neither branch and get false.
				ExchangePropertyDelegationElement delegationParams = configElement.Delegation;

				// MailboxParameters specific

				if (MailParameters is IAdmExchangeMailboxParameters)
					if (delegationParams.SendAsEnabled || delegationParams.SendOnBehalfOfEnabled ||
						delegationParams.FullAccessEnabled)
						return true;

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
					if (delegationParams.SendAsEnabled || delegationParams.SendOnBehalfOfEnabled)
						return true;

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// Mirrors the visibility split, pairing each flag with one operation; full access
				// maps to the mailbox-rights operation and is considered for mailboxes only.
				ExchangePropertyDelegationElement delegationParams = configElement.Delegation;

				// MailboxParameters specific

				if (MailParameters is IAdmExchangeMailboxParameters)
					if (delegationParams.SendAsEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_AS) ||

						delegationParams.SendOnBehalfOfEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_GRANT_SEND_ON_BEHALF_TO) ||

						delegationParams.FullAccessEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RIGHTS))
					{
						return true;
					}

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
					if (delegationParams.SendAsEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_AS) ||
						delegationParams.SendOnBehalfOfEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_GRANT_SEND_ON_BEHALF_TO))
					{
						return true;
					}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Mailbox Usage page, which only mailboxes can show.
		/// </summary>
		private class MailboxUsagePageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public MailboxUsagePageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// MailboxParameters specific

				if (MailParameters is IAdmExchangeMailboxParameters)
				{
					// Deleted-item retention never counts for ADM_EXCHANGE_ONLINE in either mode,
					// because in the else branch && binds tighter than ||.
					ExchangePropertyMailboxUsageElement mailboxUsageParams = configElement.MailboxUsage;

					// In edit mode only storage quotas and deleted-item retention are considered;
					// usage info and last logon are display-only. Example: edit mode with only
					// UsageInfoEnabled returns false, while the same config outside edit mode
					// returns true.
					if (forEditMode)
					{
						if (mailboxUsageParams.StorageQuotasEnabled)
							return true;

						if (mailboxUsageParams.DeletedItemsRetentionEnabled && MailParameters.ExchangeVersion !=
							ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
						{
							return true;
						}
					}
					else if (mailboxUsageParams.UsageInfoEnabled || mailboxUsageParams.LastLogonEnabled ||
						mailboxUsageParams.StorageQuotasEnabled || mailboxUsageParams.DeletedItemsRetentionEnabled &&
						MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
					{
						return true;
					}
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				if (MailParameters is IAdmExchangeMailboxParameters)
				{
					ExchangePropertyMailboxUsageElement mailboxUsageParams = configElement.MailboxUsage;

					// Storage quotas are editable when any of the three quota operations (prohibit
					// send, issue warning, prohibit send and receive) is allowed.
					if (mailboxUsageParams.StorageQuotasEnabled)
					{
						if (IsOperationAllowed(allowedOperations,
							ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_QUOTA) ||

							IsOperationAllowed(allowedOperations,
							ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ISSUE_WARNING_QUOTA) ||

							IsOperationAllowed(allowedOperations,
							ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_RECEIVE_QUOTA))
						{
							return true;
						}
					}

					// Deleted-item retention needs either retention operation and a version other
					// than ADM_EXCHANGE_ONLINE, which matches the visibility rule above.
					if (mailboxUsageParams.DeletedItemsRetentionEnabled)
					{
						if ((IsOperationAllowed(allowedOperations,
							ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETAIN_DELETED_ITEMS_FOR) ||

							IsOperationAllowed(allowedOperations,
							ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_DELETED_ITEM_RETENTION))

							&& MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the MailTip page, with a single config flag and a single operation.
		/// </summary>
		private class MailTipPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public MailTipPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// Visible only when the version equals ADM_EXCHANGE_2010, ADM_EXCHANGE_2013 or
				// ADM_EXCHANGE_ONLINE. This is tested by equality, not by ordering, so any other
				// enum value is excluded. The recipient type is not checked.
				return (MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
					MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013 ||
					MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE) &&
					configElement.MailTip.Enabled;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// Editability does not look at the version or the recipient type; the config flag
				// and the mail tip operation decide alone.
				ExchangePropertyGroupElement mailTipParams = configElement.MailTip;

				if (mailTipParams.Enabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAIL_TIP))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Delivery Management page, which applies to groups.
		/// </summary>
		private class DeliveryManagementPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public DeliveryManagementPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				ExchangePropertyDeliveryManagementElement deliveryManagementParams = configElement.DeliveryManagement;

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					if (deliveryManagementParams.AcceptMessagesFromEnabled || deliveryManagementParams.RejectMessagesFromEnabled)
						return true;
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					// Accept-from and reject-from each need their matching operation for the group
					// to be editable.
					ExchangePropertyDeliveryManagementElement deliveryManagementParams = configElement.DeliveryManagement;

					if (deliveryManagementParams.AcceptMessagesFromEnabled && (
						IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM) ||
						IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM)) ||

						deliveryManagementParams.RejectMessagesFromEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM))
					{
						return true;
					}
				}

				return false;
			}
		}

		private class MessageApprovalPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public MessageApprovalPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			/// <summary>
			/// Visible only for groups whose version equals ADM_EXCHANGE_2010, ADM_EXCHANGE_2013 or
			/// ADM_EXCHANGE_ONLINE, and then only when moderators, bypass-approval or notifications
			/// is enabled in the config.
			/// </summary>
			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// Since 2010
				if (MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
					MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013 ||
					MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					ExchangePropertyMessageApprovalElement messageApprovalParams = configElement.MessageApproval;

					// Group

					if (MailParameters is IAdmExchangeMailGroupParameters)
						if (messageApprovalParams.ModeratorsEnabled || messageApprovalParams.DontRequireMsgApprovalEnabled ||
							messageApprovalParams.NotificationsEnabled)
							return true;
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					// Reads the live moderation state from the object's mail flow settings. No
					// version check appears in this method.
					IAdmExchangeMailFlowSettings mailFlowParameters = MailParameters.MailFlowSettings;

					// If moderation is currently off and the user may not turn it on, nothing on
					// the page is editable, so the method returns false before reading the
					// configuration. Example: ModerationEnabled false, SET_MODERATION_ENABLED
					// absent, SET_MODERATED_BY present gives false.
					if (!mailFlowParameters.MessageModeration.ModerationEnabled && !IsOperationAllowed(
						allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATION_ENABLED))
					{
						return false;
					}

					ExchangePropertyMessageApprovalElement messageApprovalParams = configElement.MessageApproval;

					// Each flag is paired with its own operation. The bypass-approval flag uses
					// the moderation-enabled operation.
					if (messageApprovalParams.ModeratorsEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATED_BY) ||

						messageApprovalParams.DontRequireMsgApprovalEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATION_ENABLED) ||

						messageApprovalParams.NotificationsEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_MODERATION_NOTIFICATION_TYPE))
					{
						return true;
					}

					// The moderation-enabled operation by itself also makes the page editable when
					// any of the three flags is on. Example: ModeratorsEnabled true and only
					// SET_MODERATION_ENABLED allowed: the test above fails because
					// SET_MODERATED_BY is missing, and this one returns true.
					if (IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATION_ENABLED))
					{
						if (messageApprovalParams.ModeratorsEnabled || messageApprovalParams.DontRequireMsgApprovalEnabled ||
							messageApprovalParams.NotificationsEnabled)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Mail Flow Settings page for groups and contacts. Mailboxes match neither
		/// branch; their mail-flow flags are read by MailboxFeaturesPageVisibilityManager from a
		/// separate config element.
		/// </summary>
		private class MailFlowSettingsPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public MailFlowSettingsPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				ExchangePropertyMailFlowSettingsElement mailFlowParams = configElement.MailFlowSettings;

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					// Groups show message-size limits except on ADM_EXCHANGE_ONLINE. Delivery
					// restrictions are not checked for groups in this method.
					if (mailFlowParams.MessageSizeRestrictions.MaxSendingMessageSizeEnabled ||
						mailFlowParams.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled)
					{
						if (MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
							return true;
					}
				}

				// Contact

				if (MailParameters is IAdmExchangeMailContactParameters)
				{
					// For contacts, the size limits depend on the version but the accept and
					// reject restrictions do not. Example: version ADM_EXCHANGE_ONLINE with only
					// AcceptMessagesFromEnabled set; the left operand is false, the right is true,
					// so the page is visible.
					if (((mailFlowParams.MessageSizeRestrictions.MaxSendingMessageSizeEnabled ||
						mailFlowParams.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled)

						&& MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)

						|| (mailFlowParams.MessageDeliveryRestrictions.AcceptMessagesFromEnabled ||
						mailFlowParams.MessageDeliveryRestrictions.RejectMessagesFromEnabled))
					{
						return true;
					}
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				ExchangePropertyMailFlowSettingsElement mailFlowParams = configElement.MailFlowSettings;

				// Group

				if (MailParameters is IAdmExchangeMailGroupParameters)
				{
					// A group is editable when a size limit is enabled with its matching
					// operation. A match on ADM_EXCHANGE_ONLINE does not return true here and
					// falls through to false.
					if (mailFlowParams.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled &&
						IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE) ||

						mailFlowParams.MessageSizeRestrictions.MaxSendingMessageSizeEnabled && IsOperationAllowed(
						allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE))
					{
						if (MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
							return true;
					}
				}

				// Contact

				if (MailParameters is IAdmExchangeMailContactParameters)
				{
					// Precedence reads as ((receive-size allowed || send-size allowed) && not
					// ADM_EXCHANGE_ONLINE) || (accept allowed || reject allowed), which mirrors
					// the contact visibility rule.
					if ((mailFlowParams.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled &&
						IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE) ||

						mailFlowParams.MessageSizeRestrictions.MaxSendingMessageSizeEnabled && IsOperationAllowed(
						allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE))

						&& MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE

						|| (mailFlowParams.MessageDeliveryRestrictions.AcceptMessagesFromEnabled &&
						IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM) ||

						mailFlowParams.MessageDeliveryRestrictions.RejectMessagesFromEnabled && IsOperationAllowed(
						allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM)))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Calendar Settings page, with a single config flag.
		/// </summary>
		private class CalendarSettingsPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public CalendarSettingsPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// MailboxParameters specific since 2007

				if (MailParameters is IAdmExchangeMailboxParameters)
				{
					ExchangePropertyGroupElement calendarSettingsParams = configElement.CalendarSettings;

					// Requires a mailbox whose version ranks at or above ADM_EXCHANGE_2007 in the
					// enum's numeric order.
					if (MailParameters.ExchangeVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007 &&
						calendarSettingsParams.Enabled)
					{
						return true;
					}
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				ExchangePropertyGroupElement calendarSettingsParams = configElement.CalendarSettings;

				// Editability does not repeat the type and version tests made for visibility; the
				// config flag and the calendar-settings operation decide.
				if (calendarSettingsParams.Enabled && IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_SETTINGS))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Automatic Replies page, whose three settings share one operation.
		/// </summary>
		private class AutomaticRepliesPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public AutomaticRepliesPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				// MailboxParameters specific since 2007

				if (MailParameters is IAdmExchangeMailboxParameters &&
					MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
				{
					// Any mailbox version other than ADM_EXCHANGE_2003 qualifies, and any one of
					// the three flags makes the page visible.
					ExchangePropertyAutomaticRepliesElement autoRepliesParams = configElement.AutomaticRepliesSettings;

					if (autoRepliesParams.TimePeriodEnabled ||
						autoRepliesParams.InsideMyOrganisationEnabled ||
						autoRepliesParams.OutsideMyOrganisationEnabled)
					{
						return true;
					}
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				ExchangePropertyAutomaticRepliesElement autoRepliesParams = configElement.AutomaticRepliesSettings;

				// A single auto-reply operation covers all three settings, so it is tested first,
				// followed by whether any flag is on. Neither the type nor the version is tested
				// here.
				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_AUTOREPLY_CONFIG))
				{
					if (autoRepliesParams.TimePeriodEnabled ||
						autoRepliesParams.InsideMyOrganisationEnabled ||
						autoRepliesParams.OutsideMyOrganisationEnabled)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Rules for the Mailbox Features page. It combines mailbox mail-flow items, policies and
		/// per-protocol features, and many of these depend on the version.
		/// </summary>
		private class MailboxFeaturesPageVisibilityManager : ExchangePropertyPageVisibilityManager
		{
			public MailboxFeaturesPageVisibilityManager(IAdmExchangeMailParameters mailParameters)
				: base(mailParameters)
			{ }

			override public bool ContainsVisibleParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement, bool forEditMode
				)
			{
				IAdmExchangeMailboxParameters mailboxParameters = MailParameters as IAdmExchangeMailboxParameters;

				// Non-mailbox recipients have nothing on this page.
				if (null == mailboxParameters)
					return false;

				// Mailbox Features

				ExchangePropertyMailboxFeaturesSettingsElement mailboxFeaturesParams = configElement.MailboxFeaturesSettings;
				ExchangePropertyPoliciesSettingsElement policiesParams = mailboxFeaturesParams.Policies;
				ExchangePropertyFeaturesSettingsElement featuresParams = mailboxFeaturesParams.Features;

				// Mail Flow Settings

				ExchangePropertyDeliveryOptionsElement deliveryOptionsParams = mailboxFeaturesParams.MailFlowSettings.DeliveryOptions;
				// The mail-flow flags come from the config element under MailboxFeaturesSettings,
				// not from the page-level MailFlowSettings element used by the Mail Flow Settings
				// page.
				ExchangePropertyMessageSizeRestrictionsElement messageSizeParams = mailboxFeaturesParams.MailFlowSettings.MessageSizeRestrictions;
				ExchangePropertyDeliveryManagementElement messageDeliveryParams =
					mailboxFeaturesParams.MailFlowSettings.MessageDeliveryRestrictions;

				// The mail-flow items are checked before the version switch. Only the message-size
				// limits are excluded for ADM_EXCHANGE_ONLINE. Example: ONLINE with only
				// MaxSendingMessageSizeEnabled set fails this test and leaves the decision to the
				// switch.
				if (deliveryOptionsParams.ForwardingAddressEnabled || deliveryOptionsParams.RecipientsLimitsEnabled ||

					(messageSizeParams.MaxReceivingMessageSizeEnabled || messageSizeParams.MaxSendingMessageSizeEnabled) &&
					MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE ||

					messageDeliveryParams.AcceptMessagesFromEnabled || messageDeliveryParams.RejectMessagesFromEnabled)
				{
					return true;
				}

				// Each version has its own policy and feature flags, and a version value without a
				// case returns false. Example: ADM_EXCHANGE_2007 with only SharingPolicyEnabled
				// returns false, because no 2007 check reads that flag.
				switch (MailParameters.ExchangeVersion)
				{
					// The 2003 case has no policy flags; its list includes mobile access,
					// user-initiated sync and up-to-date notifications along with OWA, IMAP and
					// POP3.
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003:
						if (featuresParams.OutlookMobileAccessEnabled || featuresParams.UserInitiatedSynchEnabled ||
							featuresParams.UpToDateNotificationsEnabled || featuresParams.OutlookWebAppEnabled ||
							featuresParams.ImapEnabled || featuresParams.Pop3Enabled)
						{
							return true;
						}
						break;

					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
						if (policiesParams.ManagedFolderPolicyEnabled)
							return true;

						if (featuresParams.UnifiedMessagingEnabled || featuresParams.ExchangeActiveSyncEnabled ||
							featuresParams.OutlookWebAppEnabled || featuresParams.ImapEnabled || featuresParams.Pop3Enabled ||
							featuresParams.MapiEnabled || featuresParams.RetentionHoldEnabled)
						{
							return true;
						}
						break;

					// The 2010 case adds the sharing, role-assignment, retention and address-book
					// policies, and also litigation hold and archiving.
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
						if (policiesParams.SharingPolicyEnabled || policiesParams.RoleAssignmentPolicyEnabled ||
							policiesParams.RetentionPolicyEnabled || policiesParams.AddressBookPolicyEnabled)
							return true;

						if (featuresParams.UnifiedMessagingEnabled || featuresParams.ExchangeActiveSyncEnabled ||
							featuresParams.OutlookWebAppEnabled || featuresParams.ImapEnabled || featuresParams.Pop3Enabled ||
							featuresParams.MapiEnabled || featuresParams.RetentionHoldEnabled ||
							featuresParams.LitigationHoldEnabled || featuresParams.ArchivingEnabled)
						{
							return true;
						}
						break;

					// 2013 and ONLINE share one case, which adds OWA for devices to the 2010
					// feature list.
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE:
						if (policiesParams.SharingPolicyEnabled || policiesParams.RoleAssignmentPolicyEnabled ||
							policiesParams.RetentionPolicyEnabled || policiesParams.AddressBookPolicyEnabled)
							return true;

						if (featuresParams.UnifiedMessagingEnabled || featuresParams.ExchangeActiveSyncEnabled ||
							featuresParams.OutlookWebAppEnabled || featuresParams.ImapEnabled || featuresParams.Pop3Enabled ||
							featuresParams.MapiEnabled || featuresParams.RetentionHoldEnabled ||
							featuresParams.LitigationHoldEnabled || featuresParams.ArchivingEnabled ||
							featuresParams.OwaForDevicesEnabled)
						{
							return true;
						}
						break;
				}

				return false;
			}

			override public bool ContainsEditableParameters(
				Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertiesElement configElement,
				HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations
				)
			{
				// MailboxParameters specific

				if (MailParameters is IAdmExchangeMailboxParameters)
				{
					// Mailbox Features

					ExchangePropertyMailboxFeaturesSettingsElement mailboxFeaturesParams = configElement.MailboxFeaturesSettings;

					ExchangePropertyPoliciesSettingsElement policiesParams = mailboxFeaturesParams.Policies;
					ExchangePropertyFeaturesSettingsElement featuresParams = mailboxFeaturesParams.Features;

					// Mail Flow Settings

					ExchangePropertyDeliveryOptionsElement deliveryOptionsParams = mailboxFeaturesParams.MailFlowSettings.DeliveryOptions;
					ExchangePropertyMessageSizeRestrictionsElement messageSizeParams = mailboxFeaturesParams.MailFlowSettings.MessageSizeRestrictions;
					ExchangePropertyDeliveryManagementElement messageDeliveryParams =
						mailboxFeaturesParams.MailFlowSettings.MessageDeliveryRestrictions;

					// Precedence: (forwarding flag && (forwarding operation || deliver-and-forward
					// operation)) || (recipient-limits flag && limits operation && not
					// ADM_EXCHANGE_ONLINE). Forwarding therefore stays editable on ONLINE.
					if (deliveryOptionsParams.ForwardingAddressEnabled &&
						(IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_FORWARDING_ADDRESS) ||

						IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELIVER_TO_MAILBOX_AND_FORWARD)) ||

						deliveryOptionsParams.RecipientsLimitsEnabled &&
						IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_RECIPIENT_LIMITS) &&
						MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
					{
						return true;
					}

					if (messageSizeParams.MaxReceivingMessageSizeEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE) ||

						messageSizeParams.MaxSendingMessageSizeEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE))
					{
						// On ADM_EXCHANGE_ONLINE a size-limit match does not return here, and
						// control moves on to the delivery-restriction test.
						if (MailParameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
							return true;
					}

					if (messageDeliveryParams.AcceptMessagesFromEnabled && IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM) || messageDeliveryParams.RejectMessagesFromEnabled &&
						IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM))
					{
						return true;
					}

					// Policies by version: managed-folder for 2007, and four policies for 2010,
					// 2013 and ONLINE. 2003 and unlisted values skip this switch.
					switch (MailParameters.ExchangeVersion)
					{
						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
							if (policiesParams.ManagedFolderPolicyEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_MANAGED_FOLDER_POLICY))
							{
								return true;
							}
							break;

						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE:
							if (policiesParams.SharingPolicyEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_SHARING_POLICY) ||

								policiesParams.RoleAssignmentPolicyEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ROLE_ASSIGNMENT_POLICY) ||

								policiesParams.RetentionPolicyEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETENTION_POLICY) ||

								policiesParams.AddressBookPolicyEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ADDRESS_BOOK_POLICY))
							{
								return true;
							}
							break;
					}

					// OWA, IMAP and POP3 are checked here without a version test. Each helper
					// accepts the feature's enable operation first and then, if the live feature
					// is on, its settings operations.
					if (featuresParams.OutlookWebAppEnabled && IsOwaFeatureAllowedToModify(allowedOperations) ||
						featuresParams.ImapEnabled && IsImapFeatureAllowedToModify(allowedOperations) ||
						featuresParams.Pop3Enabled && IsPop3FeatureAllowedToModify(allowedOperations))
					{
						return true;
					}

					// The 2003 features use plain enable operations. Later versions go through
					// helpers that may read live feature state. The litigation-hold helper
					// receives the version so that it can gate the URL operation.
					switch (MailParameters.ExchangeVersion)
					{
						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003:
							if (featuresParams.OutlookMobileAccessEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OMA) ||

								featuresParams.UserInitiatedSynchEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UIS) ||

								featuresParams.UpToDateNotificationsEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UDN))
							{
								return true;
							}
							break;

						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
							if (featuresParams.UnifiedMessagingEnabled && IsUMFeatureAllowedToModify(allowedOperations) ||
								featuresParams.ExchangeActiveSyncEnabled && IsActiveSyncFeatureAllowedToModify(allowedOperations) ||
								featuresParams.MapiEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI) ||
								featuresParams.RetentionHoldEnabled && IsRetentionHoldFeatureAllowedToModify(allowedOperations))
							{
								return true;
							}
							break;

						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
							if (featuresParams.UnifiedMessagingEnabled && IsUMFeatureAllowedToModify(allowedOperations) ||
								featuresParams.ExchangeActiveSyncEnabled && IsActiveSyncFeatureAllowedToModify(allowedOperations) ||
								featuresParams.MapiEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI) ||
								featuresParams.RetentionHoldEnabled && IsRetentionHoldFeatureAllowedToModify(allowedOperations) ||
								featuresParams.LitigationHoldEnabled &&
								IsLitigationHoldFeatureAllowedToModify(allowedOperations, MailParameters.ExchangeVersion) ||
								featuresParams.ArchivingEnabled && IsArchiveFeatureAllowedToModify(allowedOperations))
							{
								return true;
							}
							break;

						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
						case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE:
							if (featuresParams.UnifiedMessagingEnabled && IsUMFeatureAllowedToModify(allowedOperations) ||
								featuresParams.ExchangeActiveSyncEnabled && IsActiveSyncFeatureAllowedToModify(allowedOperations) ||
								featuresParams.OwaForDevicesEnabled && IsOwaForDevicesFatureAllowedToModify(allowedOperations) ||
								featuresParams.MapiEnabled && IsOperationAllowed(allowedOperations,
								ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI) ||
								featuresParams.RetentionHoldEnabled && IsRetentionHoldFeatureAllowedToModify(allowedOperations) ||
								featuresParams.LitigationHoldEnabled &&
								IsLitigationHoldFeatureAllowedToModify(allowedOperations, MailParameters.ExchangeVersion) ||
								featuresParams.ArchivingEnabled && IsArchiveFeatureAllowedToModify(allowedOperations))
							{
								return true;
							}
							break;
					}
				}

				return false;
			}

			/// <summary>
			/// The enable operation alone is enough. Otherwise the settings operation counts only
			/// while the feature is currently enabled on the mailbox. Example: OWA disabled with
			/// only SET_MAILBOX_FEATURE_OWA_POLICY allowed gives false.
			/// </summary>
			private bool IsOwaFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWA))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_OWA_POLICY);
			}

			/// <summary>
			/// Same enable-then-state pattern as the OWA check: with IMAP enabled on the mailbox,
			/// the legacy-parameters operation decides.
			/// </summary>
			private bool IsImapFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_IMAP))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_LEGACYPARAMS) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_LEGACYPARAMS);
			}

			/// <summary>
			/// Same enable-then-state pattern for POP3: with POP3 enabled on the mailbox, the
			/// legacy-parameters operation decides.
			/// </summary>
			private bool IsPop3FeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_POP3))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_LEGACYPARAMS) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_LEGACYPARAMS);
			}

			/// <summary>
			/// Same pattern for unified messaging: with UM enabled on the mailbox, the policy,
			/// extensions or operator-number operation is enough.
			/// </summary>
			private bool IsUMFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UM))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_EXTENTIONS) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY) ||
					IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_OPERATORNUMBER);
			}

			/// <summary>
			/// Same pattern for ActiveSync: with the feature enabled on the mailbox, the ActiveSync
			/// policy operation decides.
			/// </summary>
			private bool IsActiveSyncFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ACTIVESYNC))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY);
			}

			/// <summary>
			/// Uses the OWA-for-devices enable operation and feature state; the settings operation
			/// it tests is SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY.
			/// </summary>
			private bool IsOwaForDevicesFatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWAFORDEVICES))
					return true;

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY);
			}

			/// <summary>
			/// Same pattern for retention hold: with the hold enabled on the mailbox, either the
			/// start-date or the end-date operation is enough.
			/// </summary>
			private bool IsRetentionHoldFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_RETENTIONHOLD))
				{
					return true;
				}

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD))
					return false;

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_STARTDATE) ||
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_ENDDATE);
			}

			/// <summary>
			/// The version comes from the caller. The URL operation counts only at or above
			/// ADM_EXCHANGE_2013, while comments and duration count for any version. Example: a
			/// 2010 mailbox with the hold enabled and only the URL operation allowed returns false.
			/// </summary>
			private bool IsLitigationHoldFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations,
				ADM_EXCHANGE_VERSION exchangeVersion)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_LITIGATIONHOLD))
				{
					return true;
				}

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD))
					return false;

				if (exchangeVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013 &&
					IsOperationAllowed(allowedOperations,
						ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_URL))
				{
					return true;
				}

				return IsOperationAllowed(allowedOperations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_COMMENTS) ||
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_DURATION);
			}

			/// <summary>
			/// Returns true as soon as the archive enable operation is allowed. A mailbox whose
			/// archive feature is off or unreadable returns false at the next step.
			/// </summary>
			private bool IsArchiveFeatureAllowedToModify(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				// Global operations to check

				if (IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE))
				{
					return true;
				}

				if (!IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE))
					return false;

				return IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE) ||
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE) ||
					IsOperationAllowed(allowedOperations,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE);
			}

			/// <summary>
			/// Looks up the live feature by type. A non-mailbox object, or any exception from the
			/// lookup or from reading Enabled, including one caused by a null item, yields false,
			/// so unreadable state is treated the same as disabled.
			/// </summary>
			private bool IsFeatureEnabled(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType)
			{
				IAdmExchangeMailboxParameters mailboxParameters = MailParameters as IAdmExchangeMailboxParameters;

				if (null == mailboxParameters)
					return false;

				try
				{
					IAdmExchangeMailboxFeature mailboxFeature = mailboxParameters.MailboxFeatures.GetItemByType(featureType);
					return mailboxFeature.Enabled;
				}
				catch (Exception)
				{ }

				return false;
			}
		}
	}
}
