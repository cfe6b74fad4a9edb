/*
 * Turns edits made to a resource mailbox's parameters into Exchange PowerShell commands.
 * AddPSCommands extends the base list with a SetMailboxCommand, a SetCalendarProcessingCommand and
 * the rights commands, and adds each property-set command only when it holds at least one change.
 * A value is copied only when its ModificationEnabled flag is set, so untouched settings stay out
 * of the commands. List-valued calendar settings are merged with the mailbox's current calendar
 * configuration. That configuration is fetched at most once per persister and cached in two fields
 * that the helper methods share.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class AdmExchangeResourceMailboxParametersPersister : AdmExchangeMailboxParametersPersisterBase
	{
		public AdmExchangeResourceMailboxParametersPersister(SetMailParametersOperation operation, IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
			: base(operation, objectReferenceResolver, apiAdapter)
		{
		}

		/// <summary>
		/// Supplies the command the base class uses to read the recipient; here it is the
		/// mailbox-parameters query.
		/// </summary>
		protected override IGetMailParametersCommandBase CreateGetRecipientCommand()
		{
			return new GetMailboxParametersCommand();
		}

		protected override void AddPSCommands(List<IIdentityPowerShellCommand> psCommands)
		{
			// The base commands are added first, so the mailbox, calendar and rights commands
			// follow them in the list.
			base.AddPSCommands(psCommands);

			SetMailboxCommand cmdSetMailbox = new SetMailboxCommand();
			MailboxPropertySet propSet = cmdSetMailbox.PropertySet;
			SaveMailboxParameterModifications(propSet);

			// An empty property set adds no command, so nothing is sent for the mailbox when none
			// of its fields changed.
			if (propSet.ContainsModifications())
			{
				psCommands.Add(cmdSetMailbox);
			}

			SaveCalendarProcessingModifications(psCommands);
			SaveMailboxRights(psCommands);
		}

		private void SaveMailboxParameterModifications(MailboxPropertySet propertySet)
		{
			SaveMailRecipientParameterModifications(propertySet);

			AdmExchangeResourceMailboxParameters parameters = (AdmExchangeResourceMailboxParameters)Operation.MailParameters;

			// Only flagged fields are written. The address book policy reference is converted to
			// an API-specific id using general conversion.
			if (parameters.ResourceCapacityModificationEnabled)
			{
				propertySet.ResourceCapacity = parameters.ResourceCapacityInternal;
			}

			if (parameters.AddressBookPolicyModificationEnabled)
			{
				propertySet.AddressBookPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
					parameters.AddressBookPolicyInternal,
					ObjectReferenceConverters.ConversionType.General);
			}
		}

		private void SaveCalendarProcessingModifications(List<IIdentityPowerShellCommand> psCommands)
		{
			AdmExchangeResourceMailboxParameters parameters = (AdmExchangeResourceMailboxParameters)Operation.MailParameters;

			SetCalendarProcessingCommand cmdSetCalendarProcessing = new SetCalendarProcessingCommand();
			CalendarConfigurationPropertySet propertySet = cmdSetCalendarProcessing.PropertySet;

			// The delegates written here are the result of applying the pending edits to the
			// current delegate list, not only the edited entries.
			if (parameters.ResourceDelegatesModificationEnabled)
			{
				propertySet.ResourceDelegates = ConvertAdmObjectReferencesToStrings(parameters.ResourceDelegatesInternal, propSet => propSet.ResourceDelegates);
			}

			if (parameters.ForwardRequestsToDelegatesModificationEnabled)
			{
				propertySet.ForwardRequestsToDelegates = parameters.ForwardRequestsToDelegates;
			}

			// The outer flag gates every in-policy write. When the mode itself changed, each mode
			// resets both in-policy flags and both lists, so no earlier selection survives.
			// All-accept sets only AllBookInPolicy, all-request sets only AllRequestInPolicy, and
			// custom clears both so the blocks below can fill them.
			if (parameters.InPolicyRequestsProcessingModificationEnabled)
			{
				if (parameters.InPolicyRequestsProcessingModeModificationEnabled)
				{
					switch (parameters.InPolicyRequestsProcessingMode)
					{
						case ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLACCEPT:
							propertySet.AllBookInPolicy = true;
							propertySet.BookInPolicy = System.Array.Empty<string>();
							propertySet.AllRequestInPolicy = false;
							propertySet.RequestInPolicy = System.Array.Empty<string>();
							break;

						case ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLREQUEST:
							propertySet.AllBookInPolicy = false;
							propertySet.BookInPolicy = System.Array.Empty<string>();
							propertySet.AllRequestInPolicy = true;
							propertySet.RequestInPolicy = System.Array.Empty<string>();
							break;

						case ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_CUSTOM:
							propertySet.AllBookInPolicy = false;
							propertySet.BookInPolicy = System.Array.Empty<string>();
							propertySet.AllRequestInPolicy = false;
							propertySet.RequestInPolicy = System.Array.Empty<string>();
							break;
					}

					// Any mode change also sets AutomateProcessing to AutoAccept, whichever of the
					// three modes was chosen.
					propertySet.AutomateProcessing = CalendarProcessingFlags.AutoAccept;
				}

				// The per-list settings are written only under custom mode. This check reads the
				// mode value rather than its modification flag, so it also runs when only a list
				// changed and the mode did not.
				if (parameters.InPolicyRequestsProcessingMode == ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_CUSTOM)
				{
					if (parameters.InPolicyBookFromModeModificationEnabled)
					{
						switch (parameters.InPolicyBookFromMode)
						{
							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
								propertySet.AllBookInPolicy = false;
								propertySet.BookInPolicy = System.Array.Empty<string>();
								break;

							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
								propertySet.AllBookInPolicy = true;
								propertySet.BookInPolicy = System.Array.Empty<string>();
								break;

							// Specific clears only the all flag. The list itself is written by the
							// next block when its references were edited; if the mode changed in
							// this call and the list was not edited, the list keeps the empty
							// value from the custom reset.
							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
								propertySet.AllBookInPolicy = false;
								break;
						}
					}

					// Example: with book-from set to specific and two references edited,
					// AllBookInPolicy is false and BookInPolicy holds the converted ids of the
					// list that results from applying those edits to the current one.
					if (parameters.InPolicyBookFromMode == ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC &&
						parameters.InPolicyBookFromModificationEnabled)
					{
						propertySet.BookInPolicy = ConvertAdmObjectReferencesToStrings(parameters.InPolicyBookFromInternal,
																					   propSet => propSet.BookInPolicy);
					}

					if (parameters.InPolicyRequestFromModeModificationEnabled)
					{
						switch (parameters.InPolicyRequestFromMode)
						{
							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
								propertySet.AllRequestInPolicy = false;
								propertySet.RequestInPolicy = System.Array.Empty<string>();
								break;

							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
								propertySet.AllRequestInPolicy = true;
								propertySet.RequestInPolicy = System.Array.Empty<string>();
								break;

							case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
								propertySet.AllRequestInPolicy = false;
								break;
						}
					}

					if (parameters.InPolicyRequestFromMode == ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC &&
						parameters.InPolicyRequestFromModificationEnabled)
					{
						propertySet.RequestInPolicy = ConvertAdmObjectReferencesToStrings(parameters.InPolicyRequestFromInternal,
																						  propSet => propSet.RequestInPolicy);
					}
				}
			}

			// Out-of-policy settings are handled outside the in-policy gate and follow the same
			// none, all and specific pattern.
			if (parameters.OutPolicyRequestFromModeModificationEnabled)
			{
				switch (parameters.OutPolicyRequestFromMode)
				{
					case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
						propertySet.AllRequestOutOfPolicy = false;
						propertySet.RequestOutOfPolicy = System.Array.Empty<string>();
						break;

					case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
						propertySet.AllRequestOutOfPolicy = true;
						propertySet.RequestOutOfPolicy = System.Array.Empty<string>();
						break;

					case ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
						propertySet.AllRequestOutOfPolicy = false;
						break;
				}
			}

			// Unlike the in-policy lists, this list is written whenever its references were
			// edited, whatever OutPolicyRequestFromMode is.
			if (parameters.OutPolicyRequestFromModificationEnabled)
			{
				propertySet.RequestOutOfPolicy = ConvertAdmObjectReferencesToStrings(parameters.OutPolicyRequestFromInternal,
																					 propSet => propSet.RequestOutOfPolicy);
			}

			if (parameters.AllowRecurringMeetingsModificationEnabled)
			{
				propertySet.AllowRecurringMeetings = parameters.AllowRecurringMeetings;
			}

			if (parameters.AllowConflictsModificationEnabled)
			{
				propertySet.AllowConflicts = parameters.AllowConflicts;
			}

			if (parameters.ScheduleOnlyDuringWorkHoursModificationEnabled)
			{
				propertySet.ScheduleOnlyDuringWorkHours = parameters.ScheduleOnlyDuringWorkHours;
			}

			if (parameters.EnforceSchedulingHorizonModificationEnabled)
			{
				propertySet.EnforceSchedulingHorizon = parameters.EnforceSchedulingHorizon;
			}

			if (parameters.BookingWindowInDaysModificationEnabled)
			{
				propertySet.BookingWindowInDays = parameters.BookingWindowInDays;
			}

			if (parameters.MaximumDurationInMinutesModificationEnabled)
			{
				propertySet.MaximumDurationInMinutes = parameters.MaximumDurationInMinutes;
			}

			if (parameters.MeetingOrganizerReplyModificationEnabled)
			{
				// A null or empty reply turns the additional response off and stores an empty
				// string; any other text turns it on and stores that text.
				if (string.IsNullOrEmpty(parameters.MeetingOrganizerReply))
				{
					propertySet.AddAdditionalResponse = false;
					propertySet.AdditionalResponse = string.Empty;
				}
				else
				{
					propertySet.AddAdditionalResponse = true;
					propertySet.AdditionalResponse = parameters.MeetingOrganizerReply;
				}
			}

			if (parameters.SendOrganizerInfoOnRequestDeclinedModificationEnabled)
			{
				propertySet.OrganizerInfo = parameters.SendOrganizerInfoOnRequestDeclined;
			}

			if (parameters.DeleteAttachmentsModificationEnabled)
			{
				propertySet.DeleteAttachments = parameters.DeleteAttachments;
			}

			if (parameters.DeleteCommentsModificationEnabled)
			{
				propertySet.DeleteComments = parameters.DeleteComments;
			}

			if (parameters.DeleteSubjectModificationEnabled)
			{
				propertySet.DeleteSubject = parameters.DeleteSubject;
			}

			if (parameters.DeleteNonCalendarItemsModificationEnabled)
			{
				propertySet.DeleteNonCalendarItems = parameters.DeleteNonCalendarItems;
			}

			if (parameters.AddOrganizerToSubjectModificationEnabled)
			{
				propertySet.AddOrganizerToSubject = parameters.AddOrganizerToSubject;
			}

			if (parameters.RemovePrivatePropertyModificationEnabled)
			{
				propertySet.RemovePrivateProperty = parameters.RemovePrivateProperty;
			}

			if (parameters.TentativePendingApprovalModificationEnabled)
			{
				propertySet.TentativePendingApproval = parameters.TentativePendingApproval;
			}

			if (propertySet.ContainsModifications())
			{
				psCommands.Add(cmdSetCalendarProcessing);
			}
		}

		/// <summary>
		/// Computes the full value of a list-valued calendar setting. An applier is given a
		/// provider that reads the current values through valueGetter from the cached calendar
		/// configuration, and the applier applies the pending modifications. Each resulting
		/// reference is then converted back to an API-specific id. References whose id comes back
		/// null or empty are dropped, so the array can be shorter than the reference list.
		/// </summary>
		private string[] ConvertAdmObjectReferencesToStrings(AdmObjectReferenceModificationCollection modifications, System.Func<CalendarConfigurationPropertySet, string[]> valueGetter)
		{
			AdmObjectReference[] initialReferences = new AdmObjectReferenceModificationApplier(new AdmExchangeMailParametersPersister.AdmObjectReferenceValueProvider<CalendarConfigurationPropertySet>(GetCurrentCalendarConfiguration(), valueGetter, ApiAdapter.ObjectReferenceConverter).GetValues,
																											  ObjectReferenceResolver).ApplyModifications(modifications);
			List<string> stringValues = new List<string>(initialReferences.Length);
			foreach (AdmObjectReference reference in initialReferences)
			{
				string strReference = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(reference, ObjectReferenceConverters.ConversionType.General);
				if (!string.IsNullOrEmpty(strReference))
				{
					stringValues.Add(strReference);
				}
			}
			return stringValues.ToArray();
		}

		/// <summary>
		/// Runs the calendar-processing query on first use and caches the result. The fetched flag
		/// is set even when the result is null, so a null result is never queried again. The
		/// result's object ids are registered and converted in one batch before any caller reads
		/// references from it.
		/// </summary>
		private CalendarConfigurationPropertySet GetCurrentCalendarConfiguration()
		{
			if (!calendarConfigurationFetched)
			{
				GetCalendarProcessingCommand cmdGetCalendarProcessing = new GetCalendarProcessingCommand();
				ApiAdapter.ExecuteIdentityPSCommand(cmdGetCalendarProcessing, Operation.PureRecipient);
				calendarConfiguration = cmdGetCalendarProcessing.ResultPropertySet;
				if (calendarConfiguration != null)
				{
					calendarConfiguration.AddContainedObjectIdsToConverter(ApiAdapter.ObjectReferenceConverter);
					ApiAdapter.ObjectReferenceConverter.ConvertAllToObjectReferences();
				}
				calendarConfigurationFetched = true;
			}
			return calendarConfiguration;
		}

		private void SaveMailboxRights(List<IIdentityPowerShellCommand> psCommands)
		{
			AdmExchangeResourceMailboxParameters parameters = (AdmExchangeResourceMailboxParameters)Operation.MailParameters;

			// Nothing is written unless rights editing is enabled and a rights object is present;
			// when both hold, the base overload builds the commands.
			if (!parameters.MailboxRightsModificationEnabled)
			{
				return;
			}

			AdmExchangeMailboxRights rights = parameters.MailboxRightsInternal;
			if (rights == null)
			{
				return;
			}

			SaveMailboxRights(psCommands, rights);
		}

		/// <summary>
		/// Cache filled by GetCurrentCalendarConfiguration; it can still be null after a fetch.
		/// </summary>
		CalendarConfigurationPropertySet calendarConfiguration;
		/// <summary>
		/// Set after the first fetch attempt, whatever that fetch returned.
		/// </summary>
		bool calendarConfigurationFetched;
	}
}
