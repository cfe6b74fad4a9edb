/*
 * Sends enrollment invitation emails for one password self-service policy to the users it targets
 * who are still missing required verification methods. Execute() first creates the mailer and
 * clears the per-run collections, then runs the base execution.
 * CreateTargetObjectDirectorySearcher builds the property sets that Execute(AdmSearchResult) later
 * reads, so the searcher must be created before any result is processed. Each user's outcome is
 * stored on the user through SaveInvitationLastSendSuccessResult or
 * SaveInvitationLastSendErrorResult. Users without an email address and template warnings are
 * collected across all users and logged once at the end of the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// Represents the cross-service synch task that sends enrollment invitations
	/// to users affected by a password self-service policy who are not yet enrolled
	/// for all verification methods required by the policy.
	/// </summary>
	public class SendEnrollmentInvitationTask : DirectoryObjectCrossServiceSyncTask
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SendEnrollmentInvitationTask"/> class.
		/// </summary>
		/// <param name="admObject">
		/// The password self-service policy the invitations are sent for.
		/// </param>
		/// <param name="nextExecutionTime">
		/// The next execution time of the task.
		/// </param>
		/// <param name="isExceptionalExecution">
		/// Indicates whether the invitations are sent regardless of the invitation frequency.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Parameter <paramref name="admObject"/> is <b>null</b>.
		/// </exception>
		public SendEnrollmentInvitationTask(
			IAdmPasswordSelfServicePolicy admObject,
			DateTime nextExecutionTime,
			bool isExceptionalExecution
		)
			: this(
				admObject,
				nextExecutionTime,
				isExceptionalExecution,
				MailerFactory.Instance,
				new SmsSender(),
				AllowedOperationsInfoProvider.Instance,
				ExtendingObjectFetcher.Instance
			)
		{
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal SendEnrollmentInvitationTask(
			IAdmPasswordSelfServicePolicy admObject,
			DateTime nextExecutionTime,
			bool isExceptionalExecution,
			IMailerFactory mailerFactory,
			ISmsSender smsSender,
			IAllowedOperationsInfoProvider allowedOperationsInfoProvider,
			IExtendingObjectFetcher extendingObjectFetcher
		)
			: base((IAdmObject)admObject)
		{
			// The base constructor has already received the same object by the time this check
			// runs.
			if (admObject == null)
				throw new ArgumentNullException("admObject");

			// The wrapper is the source of the invitation settings, the email verification
			// settings and the per-user enrollment check used throughout the run.
			this.policy = new PasswordSelfServicePolicy(admObject);
			this.nextExecutionTime = nextExecutionTime;
			this.isExceptionalExecution = isExceptionalExecution;
			// The mailer factory, the SMS sender and the allowed-operations provider must be
			// non-null, so a null value fails at construction instead of partway through a run.
			this.mailerFactory = mailerFactory ?? throw new ArgumentNullException("mailerFactory");
			this.smsSender = smsSender ?? throw new ArgumentNullException("smsSender");
			this.allowedOperationsInfoProvider = allowedOperationsInfoProvider ?? throw new ArgumentNullException("allowedOperationsInfoProvider");
			this.extendingObjectFetcher = extendingObjectFetcher;
		}

		#region Public Methods

		/// <summary>
		/// Converts the value of this instance to a <see cref="T:System.String"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="T:System.String"/> equivalent of the value of this instance.
		/// </returns>
		public override string ToString()
		{
			return PasswordSelfServiceStrings.SendEnrollmentInvitationTaskName;
		}

		/// <summary>
		/// Sends enrollment invitations to target users who are not yet enrolled
		/// and saves the result of the operation for each user.
		/// </summary>
		/// <seealso cref="CrossServiceSyncTask.Execute"/>
		public override void Execute()
		{
			// The mailer is created once per run, and Execute(AdmSearchResult) throws if it is
			// missing. A missing SMTP server stops the whole run before any user is processed or
			// any result is saved.
			this.mailer = this.mailerFactory.Create();

			this.mailer.ThrowIfSmtpServerNotSpecified();

			// Clearing these collections means each run reports only the users and warnings it
			// found itself, even when the same instance runs again.
			this.usersWithoutEmail.Clear();
			this.resolveValueReferenceWarnings.Clear();

			try
			{
				base.Execute();
			}
			finally
			{
				// This runs in the finally block, so the users already collected are still logged
				// if the base execution throws partway through.
				if (this.usersWithoutEmail.Count > 0)
				{
					StringBuilder usersBuilder = new StringBuilder();
					// Each name goes on its own line, so users A and B produce "\nA\nB".
					foreach (string each in this.usersWithoutEmail)
					{
						usersBuilder.Append('\n');
						usersBuilder.Append(each);
					}
					Logger.Log(
						1400,
						new object[] { this.policy.Name, usersBuilder });
				}

				if (this.resolveValueReferenceWarnings.Count > 0)
				{
					StringBuilder strBuilder = new StringBuilder();
					// Each warning gets a " -" prefix, so w1 and w2 produce "\n -w1\n -w2". The
					// set has already removed duplicate warnings coming from different users.
					foreach (string each in this.resolveValueReferenceWarnings)
					{
						strBuilder.Append('\n');
						strBuilder.Append(" -");
						strBuilder.Append(each);
					}
					Logger.Log(
						1402,
						new object[] { this.policy.Name, strBuilder });
				}
			}
		}

		/// <summary>
		/// Calculates the next execution time for this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="DateTime"/> value specifying the task next execution time.
		/// </returns>
		/// <seealso cref="CrossServiceSyncTask.CalculateNextExecutionTime"/>
		public override DateTime CalculateNextExecutionTime()
		{
			// The time is fixed at construction and is returned without being recomputed.
			return this.nextExecutionTime;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Creates the <see cref="DirectorySearcher"/> that finds the target users.
		/// </summary>
		/// <returns>An instance of the <see cref="DirectorySearcher"/> class.</returns>
		protected override DirectorySearcher CreateTargetObjectDirectorySearcher()
		{
			// This fills propertiesToLoad and extendingObjectPropertiesToFetch. Both stay null
			// until this call, and Execute(AdmSearchResult) relies on them.
			this.BuildPropertiesToFetch();

			// These criteria select extending objects by their
			// adm-PasswordSelfServiceEnrollmentPolicyDN, using this policy's DN.
			Criteria extendingObjectCriteria = Criteria.Create(
				"adm-PasswordSelfServiceEnrollmentPolicyDN",
				new string[] { this.policy.PolicyDN.ToString() },
				"*"
			);

			const string PropertyNameExtendingObjectGuid = "adm-ExtendingObjectGuid";

			IList<object> extendingObjectGuids = new List<object>();
			// The GUID of each matching extending object is collected, and results without a GUID
			// value are skipped.
			foreach (AdmSearchResult each in extendingObjectFetcher.FetchExtendingObjects(
				extendingObjectCriteria,
				new string[] { PropertyNameExtendingObjectGuid },
				false))
			{
				object extendingObjectGuidValue = AdmSearchResult.ExtractValue(each, PropertyNameExtendingObjectGuid);
				if (extendingObjectGuidValue != null)
					extendingObjectGuids.Add(extendingObjectGuidValue);
			}

			// The first source finds objects by those GUIDs, and the second finds the users the
			// policy affects. The aggregate searches both, so users linked through an extending
			// object and users in the policy's scope are both candidates.
			SearchParameters searchParametersBasedOnPssExtendingObjects = new SearchParameters
			{
				SearchResultSourceFactory = new ObjectGuidSearchResultSourceFactory(extendingObjectGuids, false)
			};

			SearchParameters searchParametersBasedOnPolicyAffectedUsers = AdmPasswordSelfServicePolicyHelper.GetFindAffectedUsersSearchParameters(
				(IAdmObject)AdsiHelper.GetPipelined<IAdmPasswordSelfServicePolicy>((IAdmPasswordSelfServicePolicy)this.AdmObject, false)
			);

			return DirectorySearcherBuilder.Everywhere()
					.SearchResultSourceFactory(
						new AggregateSearchResultSourceFactory(new[] { searchParametersBasedOnPssExtendingObjects, searchParametersBasedOnPolicyAffectedUsers }, true, false)
					)
					.AddPropertiesToLoad(this.propertiesToLoad.ToArray()).Criteria(new Criteria(
						new Dictionary<string, CompoundCriteriaItem>()
						{
							{ "user", new CompoundCriteriaItem
								{
									LogicalOperator = LogicalOperator.And,
									Items =
									{
										new SimpleCriteriaItem
										{
											// Only user objects are kept, and shared mailboxes,
											// disabled accounts and expired accounts are excluded.
											Property = "adm-SearchAttrMailboxType",
											Operator = "ne",
											Values = { "shared" }
										},
										new SimpleCriteriaItem
										{
											Property = "adm-SearchAttrAccountDisabled",
											Operator = "eq",
											Values = { false }
										},
										new SimpleCriteriaItem
										{
											Property = "accountExpires",
											Operator = "expired",
											Values = { false }
										}
									}
								}
							}
						}
					)).Build();
		}

		/// <summary>
		/// Executes a synch task operation for the supplied <see cref="AdmSearchResult"/>.
		/// </summary>
		/// <param name="searchResult">The <see cref="AdmSearchResult"/> to process.</param>
		protected override void Execute(AdmSearchResult searchResult)
		{
			if (searchResult == null)
				throw new ArgumentNullException("searchResult");

			// With no invitation settings nothing is sent, and no result is saved for the user.
			if (this.policy.EnrollmentInvitationInfo == null)
				return;	// No policy settings to send the invitation.

			// The mailer is null unless Execute() created it for this run.
			if (this.mailer == null)
				throw new InvalidOperationException();

			if (UnmanagedAccountsCache.Instance.IsAccountUnmanaged(searchResult))
				return;

			// The GUID is needed to look up the user's extending object. A result without one is
			// skipped without recording anything.
			Byte[] targetObjectGuidBytes = AdmSearchResult.ExtractValue(searchResult, "objectGuid") as byte[];
			if (targetObjectGuidBytes == null)
				return;

			AdmSearchResult extendingObjectSearchResult = null;
			// The set starts with the policy DN property after BuildPropertiesToFetch, so the
			// lookup runs once the searcher has been built.
			if (this.extendingObjectPropertiesToFetch.Count > 0)
			{
				extendingObjectSearchResult = this.extendingObjectFetcher.FetchExtendingObject(new Guid(targetObjectGuidBytes), this.extendingObjectPropertiesToFetch);
				if (extendingObjectSearchResult != null)
				{
					string extendingObjectPasswordSelfServicePolicyDn = AdmSearchResult.ExtractValue(extendingObjectSearchResult, "adm-PasswordSelfServiceEnrollmentPolicyDN") as string;

					// An extending object that names a different policy assigns the user to that
					// policy, so the user is skipped here. A missing or empty DN leaves the user
					// under this policy.
					if (!string.IsNullOrEmpty(extendingObjectPasswordSelfServicePolicyDn)
					&&
						!this.policy.PolicyDN.Equals(new DN(extendingObjectPasswordSelfServicePolicyDn)))
					{
						return;
					}
				}
			}

			// The returned flags mark the verification methods the user still lacks, and zero
			// means fully enrolled.
			PssVerificationTypes verificationTypesToEnrollTargetUser = this.policy.GetNotEnrolledVerifications(searchResult, extendingObjectSearchResult);
			if (verificationTypesToEnrollTargetUser == 0)
				return;

			// Binding provides the operations used to read the last send time and to save results.
			// Objects that do not support them are skipped.
			IAdmObject boundTargetObject = AdmObjectBinder.BindToObject(searchResult, null, false);
			IPasswordSelfServiceOps targetObjectAsPssOps = boundTargetObject as IPasswordSelfServiceOps;

			if (targetObjectAsPssOps == null)
				return;

			// This check can save an error result on the user before it returns false.
			if (!this.DoesInvitationHaveToBeSent(verificationTypesToEnrollTargetUser, targetObjectAsPssOps))
				return;

			// The user's name is kept for the end-of-run log, and an error result is saved in
			// place of sending.
			if (!searchResult.Properties.Contains("mail"))
			{
				String objectName = ObjectNameHelper.GetObjectNameForErrorMessage(searchResult.AdsPath);
				this.usersWithoutEmail.Add(objectName);
				targetObjectAsPssOps.SaveInvitationLastSendErrorResult(PasswordSelfServiceStrings.ErrorUserHasNoEmail);
				return;
			}

			// A failure while resolving the template or sending is saved as this user's error
			// result and is not rethrown, so the remaining users are still processed.
			try
			{
				string mail = (String)searchResult.Properties["mail"].Value;
				ValueReferencesHelper valReferencesHelper = new ValueReferencesHelper(
					PasswordSelfServiceStrings.InvalidValReferenceInvitationTemplate,
					PasswordSelfServiceStrings.InvalidValReferencesInvitationTemplate,
					PasswordSelfServiceStrings.InvitationResolvedEmptyStringTemplate
				);
				// Value references in the template are resolved against the bound user. Their
				// warnings are gathered into the run-wide set.
				string messageText = valReferencesHelper.ResolveValueReference(this.policy.EnrollmentInvitationInfo.Text, boundTargetObject);
				string[] warnings = valReferencesHelper.Warnings;
				if (!warnings.IsNullOrEmpty())
				{
					this.resolveValueReferenceWarnings.UnionWith(warnings);
				}
				mailer.Send(
					mail,
					this.policy.EnrollmentInvitationInfo.Subject,
					messageText,
					null,
					null
				);
				// Success is recorded only after Send returns without throwing.
				targetObjectAsPssOps.SaveInvitationLastSendSuccessResult();
			}
			catch (Exception ex)
			{
				targetObjectAsPssOps.SaveInvitationLastSendErrorResult(ex.Message);
			}
		}

		#endregion

		#region Private Methods

		private void BuildPropertiesToFetch()
		{
			// The comparison ignores case, so names differing only in case are loaded once. The
			// sets are rebuilt each time a searcher is created.
			this.propertiesToLoad = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			this.propertiesToLoad.UnionWith(new String[]
			{
				"objectClass", 
				"objectGuid",
				"mail",
				"objectSid"
			});

			this.extendingObjectPropertiesToFetch = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"adm-PasswordSelfServiceEnrollmentPolicyDN"
			};

			// The policy adds the user and extending-object properties that its enrollment check
			// reads.
			this.policy.AddPropertiesRequiredForGetNotEnrolledVerifications(this.propertiesToLoad, this.extendingObjectPropertiesToFetch);
		}

		private bool DoesInvitationHaveToBeSent(PssVerificationTypes verificationsToEnroll, IPasswordSelfServiceOps targetObjectAsPssOps)
		{
			if (!this.HasVerificationsForEnroll(verificationsToEnroll, targetObjectAsPssOps))
				return false;

			// An exceptional run skips the frequency check, but a user still has to pass the
			// verification check.
			return this.isExceptionalExecution || this.DoesInvitationFrequencyPeriodRunOut(targetObjectAsPssOps.InvitationLastSendTime);
		}

		private bool HasVerificationsForEnroll(PssVerificationTypes verificationsToEnroll, IPasswordSelfServiceOps targetObjectAsPssOps)
		{
			IAdmObject targetObject = (IAdmObject)targetObjectAsPssOps;

			// The order matters. Questions and answers or TOTP alone qualify the user. Email is
			// checked before SMS, so if email is needed but not modifiable, the method returns
			// false without trying SMS. For example, with Email|Sms flags and a non-modifiable
			// email property, the email error is saved even if SMS could work.
			if ((verificationsToEnroll & PssVerificationTypes.QuestionsAndAnswers) != 0)
				return true;

			if ((verificationsToEnroll & PssVerificationTypes.Totp) != 0)
				return true;

			// Email enrollment counts only when the policy names an email property.
			if ((verificationsToEnroll & PssVerificationTypes.EmailVerification) != 0
			&&
				!String.IsNullOrEmpty(this.policy.EmailVerificationInfo?.GetEmailPropertyName()))
			{
				if(this.IsPropertyAllowedToBeModified(this.policy.EmailVerificationInfo?.GetEmailPropertyName(), targetObject))
					return true;

				var displayName = PropertyNameHelper.GetDisplayName(this.policy.EmailVerificationInfo?.GetEmailPropertyName(), AdsiHelper.GetObjectClassName(targetObject), ServiceContext.Instance);
				string err = String.Format(CultureInfo.CurrentCulture, PasswordSelfServiceStrings.ErrorUserWillNotEnrollNotAllowedModifyPropertyTemplate, displayName);
				targetObjectAsPssOps.SaveInvitationLastSendErrorResult(err);
				return false;
			}

			if ((verificationsToEnroll & PssVerificationTypes.SmsVerification) != 0)
			{
				try
				{
					// Any exception from the SMS configuration check is replaced by a fixed error
					// result, and the user is not invited.
					this.smsSender.ThrowIfCannotSendSms();
				}
				catch (Exception)
				{
					targetObjectAsPssOps.SaveInvitationLastSendErrorResult(PasswordSelfServiceStrings.ErrorCannotUserPssSmsNotConfigured);
					return false;
				}
				// The property comes from the SMS sender settings, or falls back to "mobile".
				String mobilePropertyName = SmsVerificationInfo.GetMobilePropertyName();
				if (this.IsPropertyAllowedToBeModified(mobilePropertyName, targetObject))
				{
					return true;
				}

				var displayName = PropertyNameHelper.GetDisplayName(mobilePropertyName, AdsiHelper.GetObjectClassName(targetObject), ServiceContext.Instance);
				string err = String.Format(CultureInfo.CurrentCulture, PasswordSelfServiceStrings.ErrorUserWillNotEnrollNotAllowedModifyPropertyTemplate, displayName);
				targetObjectAsPssOps.SaveInvitationLastSendErrorResult(err);
				return false;
			}

			// This is reached when no flag qualifies, for example Email alone with no email
			// property configured. No error result is saved in that case.
			return false;
		}

		/// <summary>
		/// Determines whether the target user is allowed to modify
		/// the specified property of their own account.
		/// </summary>
		private bool IsPropertyAllowedToBeModified(string propertyName, IAdmObject targetObject)
		{
			// Without the user's SID, the allowed properties cannot be looked up, so the property
			// is treated as not modifiable.
			byte[] sidValue = AdsiHelper.GetAttributeValue<byte[]>(targetObject, "objectSid", null, false);
			if (sidValue == null)
				return false;
			var sid = new Sid(sidValue, 0);

			// The property name is compared without regard to case against the properties the user
			// may modify on their own account.
			foreach (string each in this.allowedOperationsInfoProvider.GetPropertiesAllowedToBeModified(targetObject, sid))
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(each, propertyName))
				{
					return true;
				}
			}
			return false;
		}

		private bool DoesInvitationFrequencyPeriodRunOut(DateTime? invitationLastSendTime)
		{
			// A Never frequency blocks sending here. Only an exceptional run can bypass it, in the
			// caller.
			if (this.policy.EnrollmentInvitationInfo.Frequency == ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_NEVER)
				return false;

			// A user who has never been invited is always due.
			if (!invitationLastSendTime.HasValue)
				return true;

			switch (this.policy.EnrollmentInvitationInfo.Frequency)
			{
				// Once means any earlier send blocks further sends.
				case ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_ONCE:
					return false;
				// The comparison is strict. A user last invited Monday at 10:00 becomes due only
				// after Tuesday at 10:00.
				case ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_DAILY:
					return invitationLastSendTime.Value.AddDays(1) < DateTime.Now;
				case ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_WEEKLY:
					return invitationLastSendTime.Value.AddDays(7) < DateTime.Now;
				// AddMonths clamps to the end of the month, so a send on January 31 is due after
				// February 28 or 29.
				case ADM_ENROLLINVITATIONFREQUENCY_ENUM.ADM_ENROLLINVITATIONFREQUENCY_MONTHLY:
					return invitationLastSendTime.Value.AddMonths(1) < DateTime.Now;
				// An unrecognized frequency value sends nothing.
				default:
					return false;
			}
		}

		#endregion

		#region Fields

		// Options
		private readonly PasswordSelfServicePolicy policy;
		private readonly DateTime nextExecutionTime;
		private readonly bool isExceptionalExecution;
		private readonly IMailerFactory mailerFactory;
		/// <summary>
		/// The mailer is the only option set after construction, and it is replaced at the start of
		/// every run.
		/// </summary>
		private IMailer mailer;
		private readonly ISmsSender smsSender;
		private readonly IAllowedOperationsInfoProvider allowedOperationsInfoProvider;
		private readonly IExtendingObjectFetcher extendingObjectFetcher;

		// Cached
		private HashSet<string> propertiesToLoad;
		/// <summary>
		/// These sets are filled by BuildPropertiesToFetch and stay null until a searcher has been
		/// created.
		/// </summary>
		private HashSet<string> extendingObjectPropertiesToFetch;
		/// <summary>
		/// These collections live for the whole run and are emptied at the start of the next one.
		/// </summary>
		private readonly List<string> usersWithoutEmail = new List<string>();
		private readonly HashSet<string> resolveValueReferenceWarnings = new HashSet<string>();
		#endregion
	}
}
