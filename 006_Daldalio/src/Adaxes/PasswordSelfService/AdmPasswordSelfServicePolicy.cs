using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// Represents an Adaxes password reset policy.
	/// </summary>
	[DirectoryObjectType("adm-PasswordSelfServicePolicy")]
	public class AdmPasswordSelfServicePolicy : AdmContainer, IAdmPasswordSelfServicePolicy5
	{
		// Step by which priority increases
		internal const int PolicyPriorityStep = 10;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmPasswordSelfServicePolicy"/> class.
		/// </summary>
		public AdmPasswordSelfServicePolicy()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmPasswordSelfServicePolicy"/> class.
		/// </summary>
		/// <param name="objectInfo">The object info.</param>
		/// <param name="entry">The entry.</param>
		public AdmPasswordSelfServicePolicy(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#region IAdmPasswordSelfServicePolicy

		/// <summary>
		/// Specifies whether the security questions and answers are enabled.
		/// </summary>
		public bool QuestionsAndAnswersEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetQuestionsAndAnswersEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetQuestionsAndAnswersEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the number of questions a user must answer in order to prove his/her identity.
		/// </summary>
		public int NumberQuestionsToAnswer
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetNumberQuestionsToAnswer(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetNumberQuestionsToAnswer(this, value);
			}
		}

		/// <summary>
		/// Contains the questions a user must answer in order to prove his/her identity.
		/// </summary>
		public IAdmPasswordSelfServiceQuestionCollection Questions
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetQuestions(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetQuestions(this, value);
			}
		}

		/// <summary>
		/// Contains the number of user questions to be created.
		/// </summary>
		public int NumberUserQuestions
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetNumberUserQuestions(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetNumberUserQuestions(this, value);
			}
		}

		/// <summary>
		/// Contains the minimum length of user questions.
		/// </summary>
		public int UserQuestionMinLength
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetUserQuestionMinLength(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetUserQuestionMinLength(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the answers length is checked.
		/// </summary>
		public bool AnswerMinLengthEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAnswerMinLengthEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAnswerMinLengthEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the minimum length of an answer.
		/// </summary>
		public int AnswerMinLength
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAnswerMinLength(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAnswerMinLength(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the answers provided by a user to different questions be the same.
		/// </summary>
		public bool IdenticalAnswersAllowed
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetIdenticalAnswersAllowed(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetIdenticalAnswersAllowed(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the answers are case-sensitive.
		/// </summary>
		public bool AnswersAreCaseSensitive
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAnswersAreCaseSensitive(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAnswersAreCaseSensitive(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the answer may include words or phrases from the question.
		/// </summary>
		public bool AnswerCannotBePartOfQuestion
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAnswerCannotBePartOfQuestion(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAnswerCannotBePartOfQuestion(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the SMS verification is enabled.
		/// </summary>
		public bool SmsVerificationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetSmsVerificationEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the SMS verification message.
		/// </summary>
		public string SmsVerificationMessage
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationMessage(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetSmsVerificationMessage(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the requirement to provide the mobile number in order to perform SMS verification should be bypassed if there is no mobile number.
		/// </summary>
		public bool SmsVerificationNoMobileNumberBypassed
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationNoMobileNumberBypassed(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetSmsVerificationNoMobileNumberBypassed(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the account locking by failed attempts is enabled.
		/// </summary>
		public bool BlockAccountInvalidAttemptsEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetBlockAccountInvalidAttemptsEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetBlockAccountInvalidAttemptsEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the number of failed attempts required to lock out the account.
		/// </summary>
		public int BlockAccountInvalidAttemptsNumber
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetBlockAccountInvalidAttemptsNumber(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetBlockAccountInvalidAttemptsNumber(this, value);
			}
		}

		/// <summary>
		/// Specifies whether resetting the number of failed attempts is enabled.
		/// </summary>
		public bool ResetFailedAttemptsEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetResetFailedAttemptsEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetResetFailedAttemptsEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the time that must pass since the last attempt to increase the number of failed attempts in order to reset the counter.
		/// </summary>
		public int ResetFailedAttemptsTimespan
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetResetFailedAttemptsTimespan(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetResetFailedAttemptsTimespan(this, value);
			}
		}

		/// <summary>
		/// Specifies whether automatic unblocking of locked users is enabled.
		/// </summary>
		public bool AutoUnblockAccountEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAutoUnblockAccountEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAutoUnblockAccountEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the time span in which a user must be unlocked automatically.
		/// </summary>
		public int AutoUnblockAccountTimespan
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAutoUnblockAccountTimespan(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAutoUnblockAccountTimespan(this, value);
			}
		}

		/// <summary>
		/// Specifies whether unlocking accounts is enabled.
		/// </summary>
		public bool UnlockAccountEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetUnlockAccountEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetUnlockAccountEnabled(this, value);
			}
		}

		/// <summary>
		/// Specifies whether enrollment invitation messages are sent.
		/// </summary>
		public bool EnrollmentInvitationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the subject of enrollment invitation notifications.
		/// </summary>
		public string EnrollmentInvitationSubject
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationSubject(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationSubject(this, value);
			}
		}

		/// <summary>
		/// Contains the text of enrollment invitation notifications.
		/// </summary>
		public string EnrollmentInvitationText
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationText(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationText(this, value);
			}
		}

		/// <summary>
		/// Indicates how often enrollment invitation messages are sent.
		/// </summary>
		public ADM_ENROLLINVITATIONFREQUENCY_ENUM EnrollmentInvitationFrequency
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationFrequency(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationFrequency(this, value);
			}
		}

		/// <summary>
		/// Specifies whether password reset notifications are sent.
		/// </summary>
		public bool PasswordResetNotificationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the subject of password reset notifications.
		/// </summary>
		public string PasswordResetNotificationSubject
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationSubject(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationSubject(this, value);
			}
		}

		/// <summary>
		/// Contains the text of password reset notifications.
		/// </summary>
		public string PasswordResetNotificationText
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationText(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationText(this, value);
			}
		}

		/// <summary>
		/// Specifies whether CAPTCHA is enabled.
		/// </summary>
		public bool CaptchaEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetCaptchaEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetCaptchaEnabled(this, value);
			}
		}

		/// <summary>
		/// Specifies whether automatic re-enrollment is enabled.
		/// </summary>
		public bool AutoReenrollmentEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetAutoReenrollmentEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetAutoReenrollmentEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the policy priority.
		/// </summary>
		public int Priority
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetPriority(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetPriority(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the policy is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the collection of elements that define the policy's activity scope.
		/// </summary>
		public IAdmCollection ActivityScopeItems
		{
			get
			{
				// Created lazily on first access and then cached for the lifetime of this
				// instance, so every later read returns the same collection object.
				return this.activityScopeItems ?? (this.activityScopeItems = AdmPasswordSelfServicePolicyHelper.CreateActivityScopeItems(this));
			}
		}

		/// <summary>
		/// Gets user objects to which the policy applies.
		/// </summary>
		public object FindAffectedUsers()
		{
			SearchParameters parameters = AdmPasswordSelfServicePolicyHelper.GetFindAffectedUsersSearchParameters(this);
			// The searcher runs under the caller's client context, so the users it returns depend
			// on who is asking.
			return DirectorySearcherBuilder.WithParameters(parameters, this.ObjectInfo.ClientContext, false).Build();
		}

		/// <summary>
		/// Sends enrollment invitation notifications to users which password self-service policy applies to.
		/// </summary>
		public void SendEnrollmentNotification()
		{
			AdmPasswordSelfServicePolicyHelper.SendEnrollmentNotification(this);
		}

		#endregion

		#region IAdmPasswordSelfServicePolicy2

		/// <summary>
		/// Specifies <b>true</b> if allowed to reset a password with a generated password.
		/// </summary>
		public bool PasswordAutoGenerationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetPasswordAutoGenerationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetPasswordAutoGenerationEnabled(this, value);
			}
		}

		/// <summary>
		/// Ping
		/// </summary>
		public void PingIAdmPasswordSelfServicePolicy2()
		{
		}

		#endregion

		#region IAdmPasswordSelfServicePolicy3

		/// <summary>
		/// Specifies whether the E-mail verification is enabled.
		/// </summary>
		public bool EmailVerificationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEmailVerificationEnabled(this, value);
			}
		}

		/// <summary>
		/// Contains the E-mail verification address template.
		/// </summary>
		public string EmailVerificationAddress
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationAddress(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEmailVerificationAddress(this, value);
			}
		}

		/// <summary>
		/// Contains the E-mail verification subject.
		/// </summary>
		public string EmailVerificationSubject
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationSubject(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEmailVerificationSubject(this, value);
			}
		}

		/// <summary>
		/// Contains the E-mail verification message.
		/// </summary>
		public string EmailVerificationMessage
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationMessage(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEmailVerificationMessage(this, value);
			}
		}

		/// <summary>
		/// Specifies whether the requirement to provide the E-mail address in order to perform E-mail verification should be bypassed if there is no address.
		/// </summary>
		public bool EmailVerificationEmptyAddressBypassed
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationEmptyAddressBypassed(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetEmailVerificationEmptyAddressBypassed(this, value);
			}
		}

		/// <summary>
		/// Ping
		/// </summary>
		public void PingIAdmPasswordSelfServicePolicy3()
		{
		}

		#endregion

		#region IAdmPasswordSelfServicePolicy4

		/// <summary>
		/// Specifies the number of security questions a user must answer to proof his/her identity
		/// as a part of the password reset process.
		/// </summary>
		/// <exception cref="DISP_E_TYPEMISMATCH">Value must be an integer.</exception>
		public int NumberQuestionsToVerify
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetNumberQuestionsToVerify(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetNumberQuestionsToVerify(this, value);
			}
		}

		/// <summary>
		/// Ping
		/// </summary>
		public void PingIAdmPasswordSelfServicePolicy4()
		{
		}

		#endregion

		#region IAdmPasswordSelfServicePolicy5

		/// <summary>
		/// Specifies whether the secondary authentication with a random One-Time Password is enabled.
		/// </summary>
		public bool TotpVerificationEnabled
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetTotpVerificationEnabled(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetTotpVerificationEnabled(this, value);
			}
		}

		/// <summary>
		/// Specifies the application a user must use to enroll to the secondary authentication with a one-time password.
		/// </summary>
		public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
		{
			get
			{
				return AdmPasswordSelfServicePolicyHelper.GetTotpApplication(this);
			}
			set
			{
				AdmPasswordSelfServicePolicyHelper.SetTotpApplication(this, value);
			}
		}

		/// <summary>
		/// Ping
		/// </summary>
		public void PingIAdmPasswordSelfServicePolicy5()
		{
		}

		#endregion

		#region AdmObject Members

		// Overridden properties and methods
		/// <summary>
		/// Gets the object type info.
		/// </summary>
		/// <value>The object type info.</value>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return AdmPasswordSelfServicePolicy.objectTypeInfo;
			}
		}

		/// <summary>
		/// Creates the pipelined object based on this object.
		/// </summary>
		/// <returns></returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmPasswordSelfServicePolicyPipelined(this);
		}

		/// <summary>
		/// Saves the object to the Active Directory.
		/// </summary>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			// A policy gets a default priority when none is supplied or when -1 is supplied; -1
			// acts as the "assign one for me" marker.
			bool setDefaultPriority = false;
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-Priority"))
			{
				setDefaultPriority = true;
			}
			else
			{
				PropertyModification priorityModification = writePropertiesContext.PropertiesToWrite["adm-Priority"];
				try
				{
					// A value that cannot be read as an int is left as written and goes on to the
					// base write unchanged, so only an int -1 triggers the default.
					if (priorityModification.GetValue<int>() == -1)
					{
						setDefaultPriority = true;
					}
				}
				catch (InvalidCastException)
				{
				}
			}
			if (setDefaultPriority)
			{
				// Despite the variable name, this is the greatest stored priority, so the new
				// policy sorts after every existing one. Example: if the highest saved priority is
				// 30, the new policy gets 40; with no policies it gets 10.
				int currentHighestPriority = GetLowestPriority();
				PropertyModification priorityModification = new PropertyModification(
					"adm-Priority",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					new object[] { currentHighestPriority + AdmPasswordSelfServicePolicy.PolicyPriorityStep }
					);
				// This replaces any -1 modification so the base write stores the computed number
				// instead of the marker.
				writePropertiesContext.PropertiesToWrite["adm-Priority"] = priorityModification;
			}

			// The priority must be settled before this call, because the base create writes
			// PropertiesToWrite as it stands at this point.
			base.CreateObject(writePropertiesContext);

			// The object ID and the sync root are only handled after the object exists in the
			// directory, since both act on the saved object.
			ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);

			var syncRootHelper = new Utils.CrossServiceSyncRoot((IAdmObject)this);
			syncRootHelper.SeizeSyncRoot(false);
		}

		/// <summary>
		/// Modifies the object to the Active Directory.
		/// </summary>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			base.ModifyObject(writePropertiesContext);
		}

		/// <summary>
		/// Adds non-standard handlers for the properties not saved directly
		/// in the <b>adm-xType</b> object.
		/// </summary>
		/// <param name="handlers">Property handlers to add to.</param>
		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);
			handlers.Add(AdmPasswordSelfServicePolicy.customPropertyHandlers);
		}

		#endregion

		#region Fields
		private AdmCollectionBase activityScopeItems;

		/// <summary>
		/// All instances share one type info, which exposes the pipelined class and the base policy
		/// interface.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo =
			new AdmObjectTypeInfo(
				typeof(AdmPasswordSelfServicePolicyPipelined),
				typeof(IAdmPasswordSelfServicePolicy)
				);

		#region Procedures

		// Handles adm-SendEnrollmentInvitationNow property
		private class AdmSendEnrollmentInvitationNowPropertyHandler : SingleCustomPropertyHandler
		{
			public AdmSendEnrollmentInvitationNowPropertyHandler()
				: base(
				"adm-SendEnrollmentInvitationNow",
				false,
				ADSTYPEENUM.ADSTYPE_BOOLEAN
				)
			{
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				// Write-only trigger property: reads return no values.
				return null;
			}

			protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException("propertyModification");
				}
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// This property acts as a command on an existing policy. Setting it while the
				// policy is being created is refused with the same error code used for a
				// non-boolean value.
				if (context.IsObjectBeingCreated) // cannot create by IADsContainer::Create
				{
					throw
						new ComExceptionBuilder(ComHresult.FromWin32(8245), null)
						.CreateException();
				}

				// The base write runs before the task is queued. If the base write throws, no
				// invitation is sent.
				base.WriteProperty(propertyModification, context);

				try
				{
					// Only true starts a send; false is accepted and does nothing. A value that is
					// not a boolean is reported as a COM error, not as an InvalidCastException.
					if (propertyModification.GetValue<bool>())
					{
						// The task is given the current local time and runs asynchronously, so
						// this write returns before any message goes out.
						SendEnrollmentInvitationTask task = new SendEnrollmentInvitationTask((IAdmPasswordSelfServicePolicy)context.TargetObject, DateTime.Now, true);
						TaskManager.Instance.ExecuteTaskAsync(task);
					}
				}
				catch (InvalidCastException e)
				{
					throw
						new ComExceptionBuilder(ComHresult.FromWin32(8245), e)
						.CreateException();
				}
			}
		}

		#endregion

		/// <summary>
		/// One shared handler collection is used by every policy instance; the handler keeps no
		/// per-object state.
		/// </summary>
		private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
			new CustomPropertyHandlerCollection(new CustomPropertyHandler[]
			{
				new AdmSendEnrollmentInvitationNowPropertyHandler()
			});

		/// <summary>
		/// Returns the greatest priority among saved PSSR policies.
		/// <c>0</c> if there are no policies.
		/// </summary>
		/// <returns>The last priority.</returns>
		private static int GetLowestPriority()
		{
			// SizeLimit 1 with a descending sort on adm-Priority returns only the policy with the
			// greatest priority, searched one level under the policies container.
			DirectorySearcher ds = DirectorySearcherBuilder
				.Default(BackendInfo.GetContainerPath("PasswordSelfServicePolicies"))
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.SizeLimit(1)
				.Sort(new AdmSortOption("adm-Priority", AdmSortDirection.Descending))
				.AddPropertiesToLoad("adm-Priority")
				.Criteria(new Criteria().AddType("adm-PasswordSelfServicePolicy"))
				.Build();
			try
			{
				foreach (AdmSearchResult policy in ds)
				{
					// return first result (SizeLimit==1)
					if (!policy.Properties.Contains("adm-Priority"))
					{
						// A top policy with no adm-Priority value counts as 0, even if other
						// policies have values.
						return 0;
					}
					// This assumes the stored value is an int. Any other type throws
					// InvalidCastException, which the COMException handler below does not catch.
					return (int)policy.Properties["adm-Priority"].Value;
				}
				return 0;
			}
			catch (COMException)
			{
				// A failed search is treated as "no policies", so the new policy gets priority 10
				// rather than failing to be created.
				return 0;
			}
		}

		#endregion
	}
}
