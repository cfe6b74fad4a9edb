/*
 * Reads a resource mailbox's current settings through Exchange PowerShell commands and fills a
 * resource-mailbox parameters object with them. The base class calls CreateEmptyMailParameters to
 * make that object and BuildMailParametersCore to fill it; the core step runs each part only for
 * the modes the operation requests. Mailbox properties supply the recipient, capacity, policy,
 * database and usage fields, and a calendar-processing query supplies the booking rules. Mailbox
 * rights and Send As come from separate calls. A failure while reading usage or mailbox rights is
 * stored on the parameters object instead of being thrown, so the other fields are still returned.
 */
using System;

using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class AdmExchangeResourceMailboxParametersBuilder : AdmExchangeMailboxParametersBuilderBase
	{
		public AdmExchangeResourceMailboxParametersBuilder(GetMailParametersOperation operation, IMailParametersExchangeApiAdapter apiAdapter)
			: base(operation, apiAdapter)
		{
		}

		/// <summary>
		/// Called by the base class to create the object that every method below casts
		/// MailParameters to; returning another type would make those casts throw.
		/// </summary>
		protected override AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion)
		{
			return new AdmExchangeResourceMailboxParameters(exchangeVersion);
		}

		protected override void BuildMailParametersCore()
		{
			// Shared by the two Initial blocks, so the mailbox properties are fetched once when
			// both blocks run and fetched on demand when only the second one runs.
			MailboxPropertySet mailboxPropertySet = null;

			if (IsModeAllOrSpecified(GetExchangeParameterMode.Initial))
			{
				mailboxPropertySet = GetMailboxPropertySet();
				BuildFromMailboxProperties(mailboxPropertySet);
				if (MailParameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					// This runs only for Exchange Online, after the mailbox properties are in
					// place, so that any value it sets is not overwritten.
					InitEmailAddressPolicyEnabledFromRemoteMailbox();
				}

				// The calendar settings come from a separate command run against the same
				// recipient, and its result feeds BuildFromCalendarProcessing.
				GetCalendarProcessingCommand cmdGetCalendarProcessing = new GetCalendarProcessingCommand();
				ApiAdapter.ExecuteIdentityPSCommand(cmdGetCalendarProcessing, Operation.PureRecipient);

				BuildFromCalendarProcessing(cmdGetCalendarProcessing.ResultPropertySet);
			}

			if (IsModeAllOrSpecified(GetExchangeParameterMode.Initial))
			{
				if (mailboxPropertySet == null)
				{
					mailboxPropertySet = GetMailboxPropertySet();
				}
				BuildMailboxUsageInfo(mailboxPropertySet);
			}

			if (IsModeAllOrSpecified(GetExchangeParameterMode.MailboxRightsOnly))
			{
				BuildMailboxRights();
			}

			if (IsModeAllOrSpecified(GetExchangeParameterMode.SendAsOnly))
			{
				BuildSendAsParameter();
			}
		}

		/// <summary>
		/// Fills the common recipient fields first and then the resource-specific ones. The address
		/// book policy is turned into an object reference of the address-book-policy type.
		/// </summary>
		private void BuildFromMailboxProperties(MailboxPropertySet mailboxPropertySet)
		{
			BuildFromMailRecipientProperties(mailboxPropertySet);
			AdmExchangeResourceMailboxParameters mailParams = (AdmExchangeResourceMailboxParameters)MailParameters;
			mailParams.ResourceCapacityInternal = mailboxPropertySet.ResourceCapacity;
			mailParams.AddressBookPolicyInternal = ConvertToObjectReference(mailboxPropertySet.AddressBookPolicy, ExchangeConfigurationObjectReferenceType.AddressBookPolicy);
			mailParams.StorageDatabaseInternal = mailboxPropertySet.Database;
		}

		private void BuildMailboxUsageInfo(MailboxPropertySet mailboxPropertySet)
		{
			AdmExchangeStorageQuotas storageQuotas = new AdmExchangeStorageQuotas();
			InitStorageQuotas(mailboxPropertySet, storageQuotas);

			AdmExchangeResourceMailboxParameters mailParams = (AdmExchangeResourceMailboxParameters)MailParameters;
			// A failure while computing usage is caught and kept on UsageInfoException, so
			// UsageInfoInternal stays unset while the rest of the parameters are still built.
			try
			{
				mailParams.UsageInfoInternal = BuildMailboxUsageInfo(storageQuotas, mailboxPropertySet);
			}
			catch (Exception e)
			{
				mailParams.UsageInfoException = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorGetMailboxUsage, e);
			}
		}

		private void BuildFromCalendarProcessing(CalendarConfigurationPropertySet calendarPropertySet)
		{
			// Every object id in the calendar result is registered with the shared converter and
			// converted in one batch, before any ConvertToObjectReferences call below reads them.
			calendarPropertySet.AddContainedObjectIdsToConverter(ApiAdapter.ObjectReferenceConverter);
			ApiAdapter.ObjectReferenceConverter.ConvertAllToObjectReferences();

			AdmExchangeResourceMailboxParameters mailParams = (AdmExchangeResourceMailboxParameters)MailParameters;

			mailParams.ResourceDelegatesInternal = ConvertToObjectReferences(calendarPropertySet.ResourceDelegates);
			mailParams.ForwardRequestsToDelegates = calendarPropertySet.ForwardRequestsToDelegates;

			// The three-way mode is derived from the flags. AllBookInPolicy gives all-accept, and
			// AllRequestInPolicy with an empty BookInPolicy gives all-request. Anything else is
			// custom and is broken down per list. Example: AllBookInPolicy false,
			// AllRequestInPolicy true and one entry in BookInPolicy gives custom, with book-from
			// set to specific and request-from set to all.
			if (calendarPropertySet.AllBookInPolicy)
			{
				mailParams.InPolicyRequestsProcessingMode = ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLACCEPT;
			}
			else if (calendarPropertySet.AllRequestInPolicy && calendarPropertySet.BookInPolicy.Length == 0)
			{
				mailParams.InPolicyRequestsProcessingMode = ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLREQUEST;
			}
			else
			{
				mailParams.InPolicyRequestsProcessingMode = ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_CUSTOM;

				if (calendarPropertySet.AllBookInPolicy)
				{
					mailParams.InPolicyBookFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL;
				}
				else if (calendarPropertySet.BookInPolicy.Length == 0)
				{
					mailParams.InPolicyBookFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE;
				}
				else
				{
					mailParams.InPolicyBookFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC;
					mailParams.InPolicyBookFromInternal = ConvertToObjectReferences(calendarPropertySet.BookInPolicy);
				}

				mailParams.SetLastKnownInPolicyBookFromMode(mailParams.InPolicyBookFromMode);

				if (calendarPropertySet.AllRequestInPolicy)
				{
					mailParams.InPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL;
				}
				else if (calendarPropertySet.RequestInPolicy.Length == 0)
				{
					mailParams.InPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE;
				}
				else
				{
					mailParams.InPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC;
					mailParams.InPolicyRequestFromInternal = ConvertToObjectReferences(calendarPropertySet.RequestInPolicy);
				}

				mailParams.SetLastKnownInPolicyRequestFromMode(mailParams.InPolicyRequestFromMode);
			}

			mailParams.SetLastKnownInPolicyRequestsProcessingMode(mailParams.InPolicyRequestsProcessingMode);

			// The out-of-policy mode is derived in every case, whichever in-policy branch ran. The
			// all flag wins, then an empty list means none, and otherwise the listed objects are
			// converted and the mode is specific.
			if (calendarPropertySet.AllRequestOutOfPolicy)
			{
				mailParams.OutPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL;
			}
			else if (calendarPropertySet.RequestOutOfPolicy.Length == 0)
			{
				mailParams.OutPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE;
			}
			else
			{
				mailParams.OutPolicyRequestFromMode = ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC;
				mailParams.OutPolicyRequestFromInternal = ConvertToObjectReferences(calendarPropertySet.RequestOutOfPolicy);
			}

			mailParams.SetLastKnownOutPolicyRequestFromMode(mailParams.OutPolicyRequestFromMode);


			mailParams.AllowRecurringMeetings = calendarPropertySet.AllowRecurringMeetings;
			mailParams.AllowConflicts = calendarPropertySet.AllowConflicts;
			mailParams.ScheduleOnlyDuringWorkHours = calendarPropertySet.ScheduleOnlyDuringWorkHours;
			mailParams.EnforceSchedulingHorizon = calendarPropertySet.EnforceSchedulingHorizon;
			mailParams.BookingWindowInDays = calendarPropertySet.BookingWindowInDays;
			mailParams.MaximumDurationInMinutes = calendarPropertySet.MaximumDurationInMinutes;
			// The organizer reply is copied only when the additional-response flag is set;
			// otherwise MeetingOrganizerReply keeps whatever value the new parameters object was
			// created with.
			if (calendarPropertySet.AddAdditionalResponse)
			mailParams.MeetingOrganizerReply = calendarPropertySet.AdditionalResponse;
			mailParams.SendOrganizerInfoOnRequestDeclined = calendarPropertySet.OrganizerInfo;

			mailParams.DeleteAttachments = calendarPropertySet.DeleteAttachments;
			mailParams.DeleteComments = calendarPropertySet.DeleteComments;
			mailParams.DeleteSubject = calendarPropertySet.DeleteSubject;
			mailParams.DeleteNonCalendarItems = calendarPropertySet.DeleteNonCalendarItems;
			mailParams.AddOrganizerToSubject = calendarPropertySet.AddOrganizerToSubject;
			mailParams.RemovePrivateProperty = calendarPropertySet.RemovePrivateProperty;
			mailParams.TentativePendingApproval = calendarPropertySet.TentativePendingApproval;
		}

		private void BuildMailboxRights()
		{
			AdmExchangeResourceMailboxParameters mailParams = (AdmExchangeResourceMailboxParameters)MailParameters;
			// As with usage info, a failure while reading the security descriptor or building
			// rights is stored on GetMailboxRightsException instead of propagating.
			try
			{
				AdmExchangeMailboxRights mailboxRights = ApiAdapter.SecurityDescriptorProvider
					.GetMailboxSecurityDescriptor(Operation.PureRecipient)
					.BuildMailboxRights();
				mailParams.MailboxRightsInternal = mailboxRights;
			}
			catch (Exception e)
			{
				mailParams.GetMailboxRightsException = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorGetMailboxRights, e);
			}
		}
	}
}
