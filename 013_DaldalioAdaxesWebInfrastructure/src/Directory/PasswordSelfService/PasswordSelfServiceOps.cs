/*
 * Adapts a directory object's password self-service interfaces into web-layer DTOs and operations.
 * GetEnrollmentParams fetches the raw policy parameters, either for the policy the user enrolled
 * in or for the effective policy. It then assembles question, verification-code and TOTP sections
 * through private helpers, which read SMS settings, parse the email address template, check schema
 * writability and the properties the user may modify, and read current property values. Enrollment
 * and disenrollment run through ExecuteTaskSafe and yield an OperationResult task. Verification
 * codes go out through the IAdmPasswordSelfServiceOps2 interface. Most lookup failures become null
 * or false so only the affected section is dropped, while non-not-found errors from
 * GetEnrollmentParameters propagate after normalization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using ADM_PSSPOLICYTYPE_ENUM = Daldalio.Adaxes.Interop.Adsi.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.PasswordSelfService
{
	/// <summary>
	/// Implementation for <see cref="IPasswordSelfServiceOps"/> that takes into account the mobile number property name and the allowed properties of the user specified in SMS settings.
	/// </summary>
	[ServiceRegistration(typeof(IPasswordSelfServiceOps))]
	public class PasswordSelfServiceOps : BaseAdmTopAdapter<IAdmPasswordSelfServiceOps>, IPasswordSelfServiceOps
	{
		/// <summary>
		/// Used only by GetEmailVerificationPropertyName, to turn the policy's email address
		/// template into value references.
		/// </summary>
		private readonly IPropertyValueWithValueReferencesFactory valueReferenceFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordSelfServiceOps"/> class that takes into account the mobile number property name and the allowed properties of the user specified in SMS settings.
		/// </summary>
		/// <param name="adaptee">Object to be adapted.</param>
		/// <param name="context">Context.</param>
		/// <param name="valueReferenceFactory">Factory that allows to recognize value references in a string.</param>
		public PasswordSelfServiceOps(IAdmTop adaptee, AdmTopAdapterContext context, IPropertyValueWithValueReferencesFactory valueReferenceFactory)
			: base(adaptee, context)
		{
			// The factory is required because the email verification section cannot be built
			// without it.
			if (valueReferenceFactory == null)
			{
				throw new ArgumentNullException(nameof(valueReferenceFactory));
			}
			this.valueReferenceFactory = valueReferenceFactory;
		}

		#region IPasswordSelfServiceOps Members

		/// <summary>
		/// Gets a value indicating whether the user is enrolled for the questions-and-answers PSS policy.
		/// </summary>
		public bool QuestionsAndAnswersEnrolled => Adaptee.IsEnrolled;

		/// <summary>
		/// Gets the enrollment parameters of the specified PSS policy type.
		/// </summary>
		/// <param name="policyType">PSS policy type.</param>
		/// <returns>The enrollment parameters of the specified PSS policy type.</returns>
		public PssUserEnrollmentParams GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM policyType)
		{
			IAdmPasswordSelfServiceOps admPssOps = Adaptee;

			// For the enrollment policy type, an unenrolled user yields null without querying the
			// adaptee; every other enum value is treated as a request for the effective policy.
			if (policyType == ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT)
			{
				if (!admPssOps.IsEnrolled)
				{
					return null;
				}
				return GetPssPolicyEnrollmentParameters(admPssOps, ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT);
			}
			return GetPssPolicyEnrollmentParameters(admPssOps, ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);
		}

		/// <summary>
		/// Sends a verification code to the specified mobile number.
		/// </summary>
		/// <param name="mobileNumber">Mobile number to send the verification code to.</param>
		/// <returns>Generated verification code.</returns>
		public string SendVerificationCodeViaSms(string mobileNumber)
		{
			// The adaptee must support the second-generation interface; the returned object is
			// used without a null check and its generated code is handed straight back to the
			// caller.
			var admOps = GetAdmPasswordSelfServiceOps2(true);

			return admOps.SendVerificationCodeViaSms(mobileNumber);
		}

		/// <summary>
		/// Sends a verification code to the user's email address.
		/// </summary>
		/// <param name="email">Email address to send verification code to.</param>
		/// <returns>The generated verification code.</returns>
		public string SendVerificationCodeViaEmail(string email)
		{
			// Same path as the SMS variant, only the delivery channel differs.
			var admOps = GetAdmPasswordSelfServiceOps2(true);
			return admOps.SendVerificationCodeViaEmail(email);
		}

		/// <summary>
		/// Enrolls the user in questions-and-answers password self-service.
		/// </summary>
		/// <param name="policyId">ID of password self-service policy to enroll in.</param>
		/// <param name="questionsWithAnswers">Questions and answers for the user.</param>
		/// <returns>Task that returns <see cref="OperationResult"/>.</returns>
		public Task<OperationResult> EnrollQuestionsAndAnswers(Guid policyId, PssQuestionWithAnswerDto[] questionsWithAnswers)
		{
			// Only the array itself is checked; each element's Question and Answer are passed
			// through unchanged.
			if (questionsWithAnswers == null)
			{
				throw new ArgumentNullException(nameof(questionsWithAnswers));
			}
			IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfo = new AdmPasswordSelfServiceEnrollmentInfo();
			// The "D" format gives 32 hex digits in hyphenated groups, and the invariant culture
			// keeps the string independent of the request culture.
			enrollmentInfo.PolicyGuid = policyId.ToString("D", CultureInfo.InvariantCulture);

			// DTOs are converted one-to-one into interop objects, preserving their order.
			IAdmPasswordSelfServiceQuestionWithAnswer[] admQuestionsWithAnswers = new IAdmPasswordSelfServiceQuestionWithAnswer[questionsWithAnswers.Length];
			for (int i = 0; i < questionsWithAnswers.Length; i++)
			{
				IAdmPasswordSelfServiceQuestionWithAnswer admQuestionWithAnswer = new AdmPasswordSelfServiceQuestionWithAnswer(questionsWithAnswers[i].Question, questionsWithAnswers[i].Answer);
				admQuestionsWithAnswers[i] = admQuestionWithAnswer;
			}
			enrollmentInfo.QuestionsWithAnswers = admQuestionsWithAnswers;

			// The enrollment call is wrapped so its outcome is reported as an OperationResult,
			// labelled "IAdmPasswordSelfServiceOps.EnrollUser".
			return ExecuteTaskSafe(
				() => { Adaptee.EnrollUser(enrollmentInfo); },
				nameof(IAdmPasswordSelfServiceOps) + '.' + nameof(IAdmPasswordSelfServiceOps.EnrollUser));
		}

		/// <summary>
		/// Disenrolls the user from questions-and-answers password self-service.
		/// </summary>
		/// <returns>Task that returns <see cref="OperationResult"/>.</returns>
		public Task<OperationResult> DisenrollQuestionsAndAnswers()
		{
			// Disenrolling a user who is not enrolled returns an already completed success result
			// carrying the object's DN, without calling DisenrollUser.
			if (!Adaptee.IsEnrolled)
			{
				return Task.FromResult(new OperationResult(OperationResultType.Success, null, null, GetObjectDN()));
			}
			return ExecuteTaskSafe(
				() => { Adaptee.DisenrollUser(); },
				nameof(IAdmPasswordSelfServiceOps) + '.' + nameof(IAdmPasswordSelfServiceOps.DisenrollUser));
		}
		#endregion

		#region private members
		/// <summary>
		/// Returns null when the requested policy type has no parameters (not found); otherwise
		/// each auth section is filled only when the policy enables it.
		/// </summary>
		private PssUserEnrollmentParams GetPssPolicyEnrollmentParameters(IAdmPasswordSelfServiceOps pssOps, ADM_PSSPOLICYTYPE_ENUM policyType)
		{
			IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams = GetAdmPolicyEnrollmentParameters(pssOps, policyType);
			if (admEnrollmentParams == null)
			{
				return null;
			}
			// PolicyGuid is parsed from its string form; the Guid constructor throws if the string
			// is not a valid GUID.
			Guid policyId = new Guid(admEnrollmentParams.PolicyGuid);
			PssQuestionsAuthParams pssQuestionsAuthParams = null;
			if (admEnrollmentParams.QuestionsAndAnswersEnabled)
			{
				bool isQuestionsAndAnswersEnrolled = false;
				// Parameters read for the enrollment type belong to the policy the user enrolled
				// in, so the user is enrolled by definition.
				if (policyType == ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT)
				{
					isQuestionsAndAnswersEnrolled = true;
				}
				else // ADM_PSSPOLICYTYPE_EFFECTIVE
				{
					// For the effective policy, the user counts as enrolled only when the enrolled
					// policy's GUID equals the effective one: effective A with enrolled A gives
					// true, enrolled B or no enrolled policy gives false.
					IAdmPasswordSelfServiceEnrollmentParameters4 passwordResetEnrollmentParams = GetAdmPolicyEnrollmentParameters(pssOps, ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT);
					if (passwordResetEnrollmentParams != null)
					{
						isQuestionsAndAnswersEnrolled = policyId.Equals(new Guid(passwordResetEnrollmentParams.PolicyGuid));
					}
				}
				pssQuestionsAuthParams = GetQuestionsAndAnswersAuth(admEnrollmentParams, isQuestionsAndAnswersEnrolled);
			}
			PssVerificationCodeAuthParams pssVerificationCodeAuthParams = null;
			// SMS takes precedence: when both are enabled only SMS is built, and if the SMS helper
			// returns null, email is not tried and the section stays null.
			if (admEnrollmentParams.SmsVerificationEnabled)
			{
				pssVerificationCodeAuthParams = GetSmsVerificationCodeAuth(admEnrollmentParams);
			}
			else if (admEnrollmentParams.EmailVerificationEnabled)
			{
				pssVerificationCodeAuthParams = GetEmailVerificationCodeAuth(admEnrollmentParams);
			}
			PssAuthApplicationParams pssTotpAuthParams = null;
			if (admEnrollmentParams.TotpVerificationEnabled)
			{
				pssTotpAuthParams = GetTotpAuth(admEnrollmentParams);
			}
			// Unlock permission is copied as-is, independent of which auth methods are present.
			bool unlockAccountEnabled = admEnrollmentParams.UnlockAccountEnabled;

			return new PssUserEnrollmentParams(policyId, pssQuestionsAuthParams, pssVerificationCodeAuthParams, pssTotpAuthParams, unlockAccountEnabled);
		}

		/// <summary>
		/// Wraps the call with enter/exit trace lines; the cast to the fourth-version interface
		/// happens inside the try, so a failed cast is normalized like any other error.
		/// </summary>
		private IAdmPasswordSelfServiceEnrollmentParameters4 GetAdmPolicyEnrollmentParameters(IAdmPasswordSelfServiceOps pssOps, ADM_PSSPOLICYTYPE_ENUM policyType)
		{
#pragma warning disable CA1031
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(IAdmPasswordSelfServiceOps) + '.' + nameof(IAdmPasswordSelfServiceOps.GetEnrollmentParameters));
			try
			{
				IAdmPasswordSelfServiceEnrollmentParameters4 enrollmentParams = (IAdmPasswordSelfServiceEnrollmentParameters4)pssOps.GetEnrollmentParameters(policyType);
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(IAdmPasswordSelfServiceOps) + '.' + nameof(IAdmPasswordSelfServiceOps.GetEnrollmentParameters));

				return enrollmentParams;
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(IAdmPasswordSelfServiceOps) + '.' + nameof(IAdmPasswordSelfServiceOps.GetEnrollmentParameters), ex);

				var normalized = Context.AdsiConvert.NormalizeException(ex);

				// A not-found error means no policy of this type applies and becomes null; any
				// other normalized exception is rethrown.
				if (normalized is DirectoryObjectNotFoundException)
				{
					return null;
				}
				throw normalized;
			}
#pragma warning restore CA1031
		}

		private static PssQuestionsAuthParams GetQuestionsAndAnswersAuth(IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams, bool isEnrolled)
		{
			// Questions are copied in the adaptee's order with their Required flags.
			List<PssQuestionDto> questions = new List<PssQuestionDto>(admEnrollmentParams.Questions.Count);
			foreach (IAdmPasswordSelfServiceQuestion admQuestion in admEnrollmentParams.Questions)
			{
				PssQuestionDto question = new PssQuestionDto
				{
					Question = admQuestion.Question,
					Required = admQuestion.Required,
				};
				questions.Add(question);
			}
			return new PssQuestionsAuthParams(isEnrolled,
				admEnrollmentParams.NumberQuestionsToAnswer,
				questions,
				admEnrollmentParams.NumberUserQuestions,
				admEnrollmentParams.UserQuestionMinLength,
				admEnrollmentParams.AnswerMinLengthEnabled ? (int?)admEnrollmentParams.AnswerMinLength : null,
				admEnrollmentParams.IdenticalAnswersAllowed,
				admEnrollmentParams.AnswersAreCaseSensitive,
				admEnrollmentParams.AnswerCannotBePartOfQuestion);
		}

		private PssVerificationCodeAuthParams GetSmsVerificationCodeAuth(IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
		{
			// Null when SMS settings are not configured or the property name cannot be read; then
			// no SMS section is produced.
			string mobileNumberProperty = GetSmsVerificationPropertyName();
			if (string.IsNullOrEmpty(mobileNumberProperty))
			{
				return null;
			}
			// Whether the user may edit the number decides if the client can change it during
			// enrollment.
			bool allowModification = IsPropertyModificationAllowed(mobileNumberProperty);
			string mobileNumberValue = GetPropertyValue(mobileNumberProperty);
			bool bypassWhenNoData = admEnrollmentParams.SmsVerificationNoMobileNumberBypassed;
			// The code length comes from the second-generation interface, fetched here without a
			// ping and without a null check.
			int codeLength = GetAdapteeAs<IAdmPasswordSelfServiceOps2>(null, false).VerificationCodeLength;

			return new PssVerificationCodeAuthParams(mobileNumberProperty, allowModification, mobileNumberValue, bypassWhenNoData, codeLength, PssVerificationCodeAuthType.Sms);
		}

		private PssVerificationCodeAuthParams GetEmailVerificationCodeAuth(IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
		{
			// The property name is derived from the policy's email address template rather than
			// read from a fixed setting.
			string email = GetEmailVerificationPropertyName(admEnrollmentParams);
			if (string.IsNullOrEmpty(email))
			{
				return null;
			}
			var allowModification = IsPropertyModificationAllowed(email);
			var emailValue = GetPropertyValue(email);
			var bypassWhenNoData = admEnrollmentParams.EmailVerificationEmptyAddressBypassed;
			var codeLength = GetAdapteeAs<IAdmPasswordSelfServiceOps2>(null, false).VerificationCodeLength;

			return new PssVerificationCodeAuthParams(email, allowModification, emailValue, bypassWhenNoData, codeLength, PssVerificationCodeAuthType.Email);
		}

		private PssAuthApplicationParams GetTotpAuth(IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
		{
			bool isEnrolled;
			try
			{
				// Any failure while checking TOTP enrollment, including rethrown normalized
				// errors, is treated as not enrolled so the TOTP section is still returned.
				isEnrolled = IsTotpEnrolled(admEnrollmentParams.TotpApplication);
			}
#pragma warning disable CA1031
			catch (Exception)
			{
				isEnrolled = false;
			}
#pragma warning restore CA1031
			// The interop application enum is cast numerically to AuthApplication.
			return new PssAuthApplicationParams((AuthApplication)admEnrollmentParams.TotpApplication, isEnrolled);
		}

		private bool IsTotpEnrolled(ADM_TOTPENROLLMENTAPPLICATION_ENUM application)
		{
			var totpOps = GetTotpEnrollmentOps();
			// A null result means the adaptee does not expose TOTP enrollment operations, so the
			// user cannot be enrolled.
			if (totpOps == null)
			{
				return false;
			}
#pragma warning disable CA1031
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()");
			try
			{
				ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications = totpOps.GetApplicationsUserEnrolledIn();
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()");

				if (applications == null || applications.Length == 0)
				{
					return false;
				}
				// Enrolled when the configured application appears anywhere in the user's list; a
				// null or empty list means false.
				return Array.IndexOf(applications, application) >= 0;
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()", ex);

				throw Context.AdsiConvert.NormalizeException(ex);
			}
#pragma warning restore CA1031
		}

		private IAdmTotpEnrollmentOps GetTotpEnrollmentOps()
		{
			return GetAdapteeAs<IAdmTotpEnrollmentOps>(x => x.PingIAdmTotpEnrollmentOps(), true);
		}

		private string GetSmsVerificationPropertyName()
		{
			// Both an unconfigured SMS setup and a failure reading the property name produce null.
			ISendSmsOps sendSmsOps = As<ISendSmsOps>();
			if (!sendSmsOps.IsSmsSettingsConfigured())
			{
				return null;
			}
			try
			{
				return sendSmsOps.MobileNumberPropertyName;
			}
#pragma warning disable CA1031 // treat all errors as if there's no mobile number
			catch (Exception)
			{
				return null;
			}
#pragma warning restore CA1031
		}

		private string GetEmailVerificationPropertyName(IAdmPasswordSelfServiceEnrollmentParameters3 admEnrollmentParams)
		{
			// Anything the factory does not return as a value reference expression yields null, so
			// a template without usable references disables the email section.
			var valueRefExpression = valueReferenceFactory.TryCreateValueReferencesExpression(admEnrollmentParams.EmailVerificationAddress, AdapteeAsTop.Class) as Daldalio.Adaxes.Utils.ValueReferences.ValueReferenceExpression;

			if (valueRefExpression == null)
			{
				return null;
			}

			var valueRefList = valueRefExpression.FindAllValueReferences();
			var stringComp = StringComparer.OrdinalIgnoreCase;

			HashSet<string> restrictedToModifyOf1Distinctprop = null;

			// A reference to "mail" (case-insensitive) wins immediately. Otherwise the distinct
			// writable properties are collected.
			foreach (var valueRef in valueRefList)
			{
				if (stringComp.Equals(valueRef.ResolvedPropertyName, "mail"))
				{
					return "mail";
				}
				Daldalio.Adaxes.Directory.Schema.AttributeType attrType = Context.SchemaOps.GetAttribute(valueRef.ResolvedPropertyName, true);
				// Unknown or read-only attributes are skipped, since the user could not edit them
				// during enrollment anyway.
				if (attrType != null && attrType.CanWrite)
				{
					if (restrictedToModifyOf1Distinctprop == null)
					{
						restrictedToModifyOf1Distinctprop = new HashSet<string>(stringComp);
					}
					restrictedToModifyOf1Distinctprop.Add(valueRef.ResolvedPropertyName);
				}
			}

			// Exactly one distinct writable property is required: a template naming two writable
			// properties gives a count of 2 and null, while one property referenced twice
			// collapses to a single case-insensitive entry and is returned.
			if (restrictedToModifyOf1Distinctprop != null && restrictedToModifyOf1Distinctprop.Count == 1)
			{
				return restrictedToModifyOf1Distinctprop.First();
			}

			return null;
		}

		private bool IsPropertyModificationAllowed(string propertyName)
		{
			// The adaptee is cast directly to IAdmAllowedOperationsInfo, so this assumes the
			// object implements that interface.
			var allowedOps = (IAdmAllowedOperationsInfo)AdapteeAsTop;
			string[] propsAllowedToModify;

#pragma warning disable CA1031
			try
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(IAdmAllowedOperationsInfo) + ".get__PropertiesAllowedToModify");
				propsAllowedToModify = (string[])allowedOps.PropertiesAllowedToModify;
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(IAdmAllowedOperationsInfo) + ".get__PropertiesAllowedToModify");
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(IAdmAllowedOperationsInfo) + ".get__PropertiesAllowedToModify", ex);
				// If the allowed list cannot be read, modification is reported as not allowed.
				return false;
			}
#pragma warning restore CA1031
			// Names are matched case-insensitively, so "Mobile" and "mobile" count as the same
			// property.
			foreach (string property in propsAllowedToModify)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(property, propertyName))
				{
					return true;
				}
			}
			return false;
		}

		private string GetPropertyValue(string propertyName)
		{
#pragma warning disable CA1031
			try
			{
				// Only the first value is used; a multi-valued property with values X and Y yields
				// X's ToString result.
				object[] values = GetPropertyValuesCore<object>(propertyName, false);
				if (values == null || values.Length == 0)
				{
					return null;
				}
				return values[0].ToString();
			}
			catch (Exception)
			{
				// Any read failure is reported as no value, same as an empty property.
				return null;
			}
#pragma warning restore CA1031
		}

		private IAdmPasswordSelfServiceOps2 GetAdmPasswordSelfServiceOps2(bool throwIfNotSupported)
		{
			// The flag is inverted before being passed as GetAdapteeAs's second argument, and the
			// ping confirms the adaptee supports IAdmPasswordSelfServiceOps2.
			return GetAdapteeAs<IAdmPasswordSelfServiceOps2>(x => x.PingIAdmPasswordSelfServiceOps2(), !throwIfNotSupported);
		}
		#endregion
	}

}
