/*
 * Works out which Exchange operations the requesting client may perform on one directory object,
 * based on that client's rights over it. GetAllowedExchangeOperations fetches the object's access
 * info for the client's access token, then builds a set of operation codes in passes. First come
 * granted extended rights, then removals for denied mailbox-conversion rights, then write-property
 * grants looked up through PropertyNames2OperationsMap, then the all-Exchange-properties check in
 * IsAllExchangePropertiesAllowedToModify, and last one derived operation. The passes share only
 * the local result set, and their order matters because later passes read or remove what earlier
 * ones added. The static map is only read here, and no result is kept between calls.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// This class aggregates all the logic needed for IAdmExchange::get_AllowedOperations.
/// </summary>
internal class AdmExchangeAllowedOperationsInfoHelper
{
	#region Public methods

	/// <summary>
	/// Returns the distinct operation codes allowed for admObject's client, or an empty array when
	/// no access info comes back for the object's DN. The array holds no duplicates because it is
	/// copied from a HashSet. No sorting is applied, so callers should not rely on any particular
	/// order of the codes.
	/// </summary>
	public static ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations(IAdmObject admObject)
	{
		// The server part of the object's path picks the directory server info used for the rights
		// check, so the check runs against the server that the object was reached through.
		IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server);
		// The same DN is passed as the only object to fetch and is then used as the key to read
		// the result back, so both uses must be the same value for the lookup to succeed.
		DN objDn = admObject.ObjectInfo.DN;

		// Write-property and control-access rights are requested together in one call, because the
		// later passes read both WritePropertiesInfo and ExtendedRightsInfo from the same
		// ObjectAccessInfo. Rights are evaluated for the access token in the object's client
		// context.
		if (!ObjectAccessInfoFetcher.GetAccessInfo(
				serverInfo,
				new[] { objDn },
				admObject.ObjectInfo.ClientContext.AccessToken,
				ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS)
				.TryGetValue(objDn, out ObjectAccessInfo objAccessInfo))
		{
			// No entry for the DN means nothing can be evaluated, so the method reports no allowed
			// operations instead of throwing.
			return Array.Empty<ADM_EXCHANGEOPS_ENUM>();
		}

		// A set, so repeated Add calls for the same code are harmless and a Remove of a code that
		// was never added does nothing; the deny pass below relies on that.
		HashSet<ADM_EXCHANGEOPS_ENUM> result = new HashSet<ADM_EXCHANGEOPS_ENUM>();

		// Check extended rights.
		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.CreateMailbox))
		{
			// Each extended right in this run maps to exactly one operation, and the checks are
			// independent, so any combination of these operations can end up in the result.
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX);
		}

		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.DeleteMailbox))
		{
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
		}

		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.MoveMailbox))
		{
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
		}

		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.EstablishEmailAddress))
		{
			// EstablishEmailAddress and DeleteEmailAddress are checked separately, so a client can
			// be allowed to mail-enable without being allowed to mail-disable, or the reverse.
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE);
		}

		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.DeleteEmailAddress))
		{
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE);
		}

		// A grant of ConvertToAnyMailboxType adds all four conversion operations and skips the
		// per-type checks; otherwise each per-type right adds only its own operation.
		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToAnyMailboxType))
		{
			// The four conversion codes are added together here, but the deny pass below may still
			// take some or all of them away.
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
		}
		else
		{
			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToRegularMailbox))
			{
				// Per-type grants are only looked at when the combined right is not granted; with
				// the combined right they could add nothing the set does not already hold.
				result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToSharedMailbox))
			{
				result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToRoomMailbox))
			{
				result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToEquipmentMailbox))
			{
				result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
		}

		// Check deny to convert mailbox rights:
		if (objAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToAnyMailboxType))
		{
			// The deny pass runs after the grant pass and can only remove conversion operations. A
			// deny on ConvertToAnyMailboxType removes all four, even if a per-type right was
			// granted above.
			result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
			result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
			result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
			result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
		}
		else
		{
			// Example: ConvertToAnyMailboxType granted, ConvertToRoomMailbox denied,
			// ConvertToAnyMailboxType not denied. The grant pass adds all four codes, the branch
			// above is skipped, and this branch removes only the room code, leaving regular,
			// shared and equipment.
			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToRegularMailbox))
			{
				result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToSharedMailbox))
			{
				result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToRoomMailbox))
			{
				result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
			}

			if (objAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToEquipmentMailbox))
			{
				result.Remove(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
		}

		// Check write props rights.
		foreach (KeyValuePair<Guid, ADM_EXCHANGEOPS_ENUM> pair in PropertyNames2OperationsMap)
		{
			// Every attribute GUID in the map whose write right is granted adds its mapped
			// operation. The map holds no conversion codes, so this pass cannot bring back
			// anything the deny pass removed.
			if (objAccessInfo.WritePropertiesInfo.IsObjectRightGranted(pair.Key))
			{
				result.Add(pair.Value);
			}
		}

		// This operation is separate from the per-attribute map: it needs write access to every
		// attribute in the Exchange property set, not just one.
		if (IsAllExchangePropertiesAllowedToModify(objAccessInfo))
		{
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOD_EXCHANGE_PROPERTIES);
		}

		// Setting the mailbox template also provides the related operation.
		if ((result.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_MANAGED_FOLDER_POLICY)))
		{
			// Must follow the map loop, because the managed folder policy code is only added
			// there, from the mailbox template link attribute. Moving this check earlier would
			// mean the retention policy code is never added.
			result.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETENTION_POLICY);
		}

		// Sized from the final count, so CopyTo fills the array exactly with the set's elements
		// and leaves no unused slots.
		ADM_EXCHANGEOPS_ENUM[] resultAr = new ADM_EXCHANGEOPS_ENUM[result.Count];
		result.CopyTo(resultAr);
		// A fresh array is built on every call, so a caller can change it without affecting later
		// results.
		return resultAr;
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Returns true only when the write right is granted for each attribute GUID listed under
	/// PropertySets.ExchangeProperties in AccessControlQueries.PropertySetsMap. If that list is
	/// empty, the loop never runs and the result is true.
	/// </summary>
	private static bool IsAllExchangePropertiesAllowedToModify(ObjectAccessInfo objAccessInfo)
	{
		// The attribute list is read from the property-set map on every call; nothing is cached
		// here, so a change to that map affects the next evaluation.
		foreach (var attributeGuid in AccessControlQueries.PropertySetsMap[PropertySets.ExchangeProperties])
		{
			if (!objAccessInfo.WritePropertiesInfo.IsObjectRightGranted(attributeGuid))
			{
				// One attribute without a write grant is enough to withhold the combined
				// operation, so the loop stops at the first miss instead of checking the rest.
				return false;
			}
		}

		return true;
	}
	#endregion

	#region Mappings from attribute set guid to operation enum
	/// <summary>
	/// Maps attribute GUIDs to the operation that a write right on that attribute enables. Only the
	/// write right on the key is checked, through WritePropertiesInfo.IsObjectRightGranted. Each
	/// key may appear only once: the collection initializer calls Add, and a repeated key throws
	/// while the static field is being initialized, which surfaces as a TypeInitializationException
	/// on first use of the class. To allow a new operation from an attribute's write right, add an
	/// entry here; the loop in GetAllowedExchangeOperations picks it up with no other change. The
	/// mailbox template link entry also leads to the retention policy operation through the derived
	/// step in that method.
	/// </summary>
	public static readonly Dictionary<Guid, ADM_EXCHANGEOPS_ENUM> PropertyNames2OperationsMap = new Dictionary<Guid, ADM_EXCHANGEOPS_ENUM>()
	{
				// 6 operations names
				{ AttributeGuids.MailNickname, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ALIAS},
				// 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21 operations names
				{ AttributeGuids.ExtensionAttribute1, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR1 },
				{ AttributeGuids.ExtensionAttribute2, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR2 },
				{ AttributeGuids.ExtensionAttribute3, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR3 },
				{ AttributeGuids.ExtensionAttribute4, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR4 },
				{ AttributeGuids.ExtensionAttribute5, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR5 },
				{ AttributeGuids.ExtensionAttribute6, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR6 },
				{ AttributeGuids.ExtensionAttribute7, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR7 },
				{ AttributeGuids.ExtensionAttribute8, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR8 },
				{ AttributeGuids.ExtensionAttribute9, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR9 },
				{ AttributeGuids.ExtensionAttribute10, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR10 },
				{ AttributeGuids.ExtensionAttribute11, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR11 },
				{ AttributeGuids.ExtensionAttribute12, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR12 },
				{ AttributeGuids.ExtensionAttribute13, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR13 },
				{ AttributeGuids.ExtensionAttribute14, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR14 },
				{ AttributeGuids.ExtensionAttribute15, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_CUSTOMATTR15 },
				// 22 operations names
				{ AttributeGuids.ProxyAddresses, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_PROXY_ADDRESSES },
				// 23 operations names
				{ AttributeGuids.AdmMsExchSendAs, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_AS },
				// 24 operations names
				{ AttributeGuids.MsExchSenderHintTranslations, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAIL_TIP },
				// 25 operations names
				{ AttributeGuids.PublicDelegates, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_GRANT_SEND_ON_BEHALF_TO },
				// 26 operations names
				{ AttributeGuids.AltRecipient, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_FORWARDING_ADDRESS },
				// 27 operations names
				{ AttributeGuids.DeliverAndRedirect, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELIVER_TO_MAILBOX_AND_FORWARD },
				// 28 operations names
				{ AttributeGuids.MsExchRecipLimit, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_RECIPIENT_LIMITS },
				// 29 operations names
				{ AttributeGuids.AuthOrig, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM },
				// 30 operations names
				{ AttributeGuids.UnauthOrig, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM },
				// 31 operations names
				{ AttributeGuids.MsExchRequireAuthToSendTo, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REQUIRE_SENDER_AUTHENTICATION},
				// 32 operations names
				{ AttributeGuids.MsExchBypassModerationLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_BYPASS_MODERATION_FROM},
				// 33 operations names
				{ AttributeGuids.MsExchEnableModeration, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATION_ENABLED},
				// 34 operations names
				{ AttributeGuids.MsExchModeratedByLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATED_BY},
				// 35 operations names
				{ AttributeGuids.MsExchModerationFlags, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_MODERATION_NOTIFICATION_TYPE},
				// 36 operations names
				{ AttributeGuids.DelivContLength, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE },
				// 37 operations names
				{ AttributeGuids.SubmissionContLength, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE},
				// 38, 39 operations names
				{ AttributeGuids.AdmMsExchEmailAddressPolicyEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_EMAIL_ADDRESS_POLICY_ENABLED},
				{ AttributeGuids.MsExchHideFromAddressLists, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_HIDDEN_FROM_EXCHANGE_ADDRESS_LIST },
				// 40 operations names
				{ AttributeGuids.DisplayNamePrintable, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SIMPLE_DISPLAY_NAME},
				// 41, 42 operations names
				{ AttributeGuids.MsExchArchiveQuota, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_QUOTA},
				{ AttributeGuids.MsExchArchiveWarnQuota, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_WARNING_QUOTA},

				//43 operations names
				{ AttributeGuids.MsExchSharingPolicyLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_SHARING_POLICY},
				//44 operations names
				{ AttributeGuids.MsExchMailboxTemplateLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_MANAGED_FOLDER_POLICY},
				//45 operations names
				{ AttributeGuids.MDBUseDefaults, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_USE_DATABASE_QUOTA_DEFAULTS},
				//46 operations names
				{ AttributeGuids.MDBStorageQuota, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ISSUE_WARNING_QUOTA},
				//47 operations names
				{ AttributeGuids.MDBOverQuotaLimit, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_QUOTA},
				//48 operations names
				{ AttributeGuids.MDBOverHardQuotaLimit, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_RECEIVE_QUOTA },
				//49 operations names
				{ AttributeGuids.GarbageCollPeriod, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETAIN_DELETED_ITEMS_FOR},
				//50 operations names
				{ AttributeGuids.DeletedItemFlags, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_DELETED_ITEM_RETENTION},
				//51 operations names
				{ AttributeGuids.MsExchRBACPolicyLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ROLE_ASSIGNMENT_POLICY},
				//52 operations names
				{ AttributeGuids.MsExchAddressBookPolicyLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ADDRESS_BOOK_POLICY},
				//54 operations names
				{ AttributeGuids.AdmMsExchUMEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UM},
				//55 operations names
				{ AttributeGuids.AdmMsExchUMResetPinParams, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILBOX_FEATURE_UM_RESETPIN},
				//56 operations names
				{ AttributeGuids.MsExchUMTemplateLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY},
				//57 operations names
				{ AttributeGuids.MsExchUMOperatorNumber, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_OPERATORNUMBER},
				//58 operations names
				{ AttributeGuids.AdmMsExchUMExtentions, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_EXTENTIONS},
				//59 operations names
				{ AttributeGuids.AdmMsExchUMAutoSpeechRecognitionEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_AUTOSPEECH},
				//60 operations names
				{ AttributeGuids.MsExchUMListInDirectorySearch, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ALLOWUMCALLSFROMNONUSERS},
				//61 operations names
				{ AttributeGuids.AdmMsExchUMFaxEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_FAXENABLE},
				//62 operations names
				{ AttributeGuids.AdmMsExchUMAnonymousCanLeaveMessages, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ANONYMOUSCANLEAVEMESSAGES},
				//63 operations names
				{ AttributeGuids.AdmMsExchUMCallAnswerRulesEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_CALLANSWERRULESENABLE},
				//64 operations names
				{ AttributeGuids.AdmMsExchActiveSyncEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ACTIVESYNC},
				//65 operations names
				{ AttributeGuids.MsExchMobileMailboxPolicyLink, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY},
				//66 operations names
				{ AttributeGuids.AdmMsExchArchiveEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE},
				//67 operations names
				{ AttributeGuids.MsExchArchiveName, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ARCHIVE_NAME },
				//68 operations names
				{ AttributeGuids.AdmMsExchMapiEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI},
				//69 operations names
				{ AttributeGuids.AdmMsExchOmaEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OMA},
				//70 operations names
				{ AttributeGuids.AdmMsExchOwaEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWA},
				//71 operations names
				{ AttributeGuids.MsExchOWAPolicy, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_OWA_POLICY},
				//72 operations names
				{ AttributeGuids.AdmMsExchUisEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UIS},
				//73 operations names
				{ AttributeGuids.AdmMsExchUdnEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UDN},
				//74 operations names
				{ AttributeGuids.AdmMsExchRetentionHoldEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_RETENTIONHOLD},
				//75 operations names
				{ AttributeGuids.MsExchELCExpirySuspensionStart, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_STARTDATE},
				//76 operations names
				{ AttributeGuids.MsExchELCExpirySuspensionEnd, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_ENDDATE},
				//77 operations names
				{ AttributeGuids.AdmMsExchLitigationHoldEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_LITIGATIONHOLD},
				//78 operations names
				{ AttributeGuids.MsExchRetentionComment, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_COMMENTS},
				//79 operations names
				{ AttributeGuids.MsExchRetentionURL, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_URL },
				//80 operations names
				{ AttributeGuids.AdmMsExchOutlookAppEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OUTLOOKAPP },
				//81 operations names
				{ AttributeGuids.AdmMsExchPop3Enabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_POP3 },
				//82 operations names
				{ AttributeGuids.AdmMsExchPop3UseProtocolDefaults, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_USEDEFAULTS },
				//83 operations names
				{ AttributeGuids.AdmMsExchPop3MsgRetrievalMimeFormat, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_RETMSGMIMEFORMAT},
				//84 operations names
				{ AttributeGuids.AdmMsExchPop3LegacyParameters, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_LEGACYPARAMS },
				//85 operations names
				{ AttributeGuids.AdmMsExchImapEnabled, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_IMAP },
				//86 operations names
				{ AttributeGuids.AdmMsExchImapUseProtocolDefaults, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_USEDEFAULTS },
				//87 operations names
				{ AttributeGuids.AdmMsExchImapMsgRetrievalMimeFormat, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_RETMSGMIMEFORMAT},
				//88 operations names
				{ AttributeGuids.AdmMsExchImapLegacyParameters, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_LEGACYPARAMS },
				//89 operations names
				{ AttributeGuids.AdmMsExchMailboxAutoReplyConfiguration, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_AUTOREPLY_CONFIG},
				//90 operations names
				{ AttributeGuids.AdmMsExchMailboxCalendarSettings, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_SETTINGS},
				//91 operations names
				{ AttributeGuids.MsExchMailboxSecurityDescriptor, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RIGHTS},
				//92 operations names
				{ AttributeGuids.MAPIRecipient, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILUSER_USE_MAPI_RICHTEXT_FORMAT},
				//93 operations names
				{ AttributeGuids.TargetAddress, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILUSER_EXTERNAL_ADDRESS},
				//94 operations names
				{ AttributeGuids.MsExchGroupDepartRestriction, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_MEMBER_DEPART_RESTRICTION},
				//95 operations names
				{ AttributeGuids.MsExchGroupJoinRestriction, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_MEMBER_JOIN_RESTRICTION},
				//96 operations names
				{ AttributeGuids.ReportToOwner, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_MANAGER},
				//97 operations names
				{ AttributeGuids.ReportToOriginator, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_ORIGINATOR},
				//98 operations names
				{ AttributeGuids.OOFReplyToOriginator, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_OOF_MESSAGE_TO_ORIGINATOR},
				//99 operations names
				{ AttributeGuids.MsExchExpansionServerName, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_EXPANSION_SERVER},
				//100 operations names
				{ AttributeGuids.AdmMsExchLitigationHoldDuration, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_DURATION},
				//101 operations names
				{ AttributeGuids.MsExchResourceCapacity, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_RESOURCE_CAPACITY},
				//102 operations names
				{ AttributeGuids.AdmMsExchResourceDelegates, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_RESOURCE_DELEGATE},
				//103 operations names
				{ AttributeGuids.AdmMsExchForwardRequestsToDelegates, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_FORWARD_REQUESTS_DELEGATES},
				//104 operations names
				{ AttributeGuids.AdmMsExchInPolicyRequestsProcessingMode, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_INPOLICY_REQUESTS_PROCESSING_MODE},
				//105 operations names
				{ AttributeGuids.AdmMsExchInPolicyBookFromMode, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_INPOLICY_BOOK_FROM_MODE},
				//106 operations names
				{ AttributeGuids.AdmMsExchInPolicyBookFrom, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_INPOLICY_BOOK_FROM},
				//107 operations names
				{ AttributeGuids.AdmMsExchInPolicyRequestFromMode, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_INPOLICY_REQUEST_FROM_MODE},
				//108 operations names
				{ AttributeGuids.AdmMsExchInPolicyRequestFrom, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_INPOLICY_REQUEST_FROM},
				//109 operations names
				{ AttributeGuids.AdmMsExchOutPolicyRequestFromMode, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_OUTPOLICY_REQUEST_FROM_MODE},
				//110 operations names
				{ AttributeGuids.AdmMsExchOutPolicyRequestFrom, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_OUTPOLICY_REQUEST_FROM},
				//111 operations names
				{ AttributeGuids.AdmMsExchAllowRecurringMeetings, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ALLOW_RECURRING_MEETINGS},
				//112 operations names
				{ AttributeGuids.AdmMsExchAllowConflicts, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ALLOW_CONFLICTS},
				//113 operations names
				{ AttributeGuids.AdmMsExchScheduleOnlyDuringWorkHours, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SCHEDULE_ONLY_DURING_WORK_HOURS},
				//114 operations names
				{ AttributeGuids.AdmMsExchEnforceSchedulingHorizon, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ENFORCE_SCHEDULING_HORIZON},
				//115 operations names
				{ AttributeGuids.AdmMsExchBookingWindowInDays, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_BOOKING_WINDOW_IN_DAYS},
				//116 operations names
				{ AttributeGuids.AdmMsExchMaximumDurationInMinutes, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAXIMUM_DURATION_IN_MINUTES},
				//117 operations names
				{ AttributeGuids.AdmMsExchMeetingOrganizerReply, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MEETING_ORGANIZER_REPLY},
				//118 operations names
				{ AttributeGuids.AdmMsExchSendOrganizerInfoOnRequestDeclined, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_ORGANIZER_INFO_ON_REQUEST_DECLINED},
				//119 operations names
				{ AttributeGuids.AdmMsExchDeleteAttachments, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELETE_ATTACHMENTS},
				//120 operations names
				{ AttributeGuids.AdmMsExchDeleteComments, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELETE_COMMENTS},
				//121 operations names
				{ AttributeGuids.AdmMsExchDeleteSubject, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELETE_SUBJECT},
				//122 operations names
				{ AttributeGuids.AdmMsExchDeleteNonCalendarItems, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELETE_NON_CALENDAR_ITEMS},
				//123 operations names
				{ AttributeGuids.AdmMsExchAddOrganizerToSubject, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ADD_ORGANIZER_TO_SUBJECT},
				//124 operations names
				{ AttributeGuids.AdmMsExchRemovePrivateProperty, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REMOVE_PRIVATE_PROPERTY},
				//125 operations names
				{ AttributeGuids.AdmMsExchTentativePendingApproval, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_TENTATIVE_PENDING_APPROVAL},
				//126 operations names
				{ AttributeGuids.AdmMsExchMobileDevices, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MOBILE_DEVICES},
				//127 operations names
				{ AttributeGuids.AdmMsExchMailboxCalendarPermissions, ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_PERMISSIONS}
	};
	#endregion
}
