using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ExtendingObjects.Sync;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Strings=Daldalio.Adaxes.Resources.Strings;
namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Decorator for a user AdmObject. Contains Password Self-Service specific methods and properties.
	/// Interits from AdmObjectsDecorator class.
	/// </summary>
	internal class PssUserDecorator : AdmObjectDecorator
	{
		#region Constants

		/// <summary>
		/// The enrollment policy DN and the enrollment info together make a user enrolled;
		/// IsEnrolled needs both to be non-empty.
		/// </summary>
		private const string PssEnrollmentPolicyDNProperty = "adm-PasswordSelfServiceEnrollmentPolicyDN";
		private const string PssEnrollmentInfoProperty = "adm-PasswordSelfServiceEnrollmentInfo";
		private const string PssAttemptLogProperty = "adm-PasswordSelfServiceAttemptLog";
		private const string PssLastInvalidAttemptTimeProperty = "adm-PasswordSelfServiceLastInvalidAttemptTime";
		private const string PssInvalidAttemptCountProperty = "adm-PasswordSelfServiceInvalidAttemptCount";
		private const string PssUnblockTimestampProperty = "adm-PasswordSelfServiceUnblockTimestamp";
		private const string PssBlockAttemptInfoProperty = "adm-PasswordSelfServiceBlockAttemptInfo";
		private const string EnrollmentInvitationLastSendTimeProperty = "adm-EnrollmentInvitationLastSendTime";
		private const string EnrollmentInvitationLastSendErrorProperty = "adm-EnrollmentInvitationLastSendError";

		/// <summary>
		/// Win32 code used both when a policy cannot be found and when the user has no enrollment
		/// policy; callers compare against ComHresult.FromWin32 of this value.
		/// </summary>
		private const int NoEffectivePolicyErrorCode = 8240;
		/// <summary>
		/// ADSI HRESULT for a property that is not set on the object; treated here as "no
		/// enrollment", not as a failure.
		/// </summary>
		private const int PropertyNotFoundHresult = unchecked((int)0x8000500D);
		private const int BadParameterHresult = unchecked((int)0x80005008);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor. Creates an instance of the PssUserDecorator class.
		/// </summary>
		/// <param name="admObject">AdmObject to decorate.</param>
		public PssUserDecorator(AdmObject admObject, IAdmObject extendingObject = null) : base(admObject, extendingObject) { }

		#endregion

		#region User properties


		/// <summary>
		/// Gets a value indicating whether the current user is enrolled in Password Self-Service.
		/// </summary>
		public bool IsEnrolled()
		{
			// With false, no extending object is created, so an object that was never written to
			// counts as not enrolled.
			IAdmObject extObject = GetExtendingObject(false);
			if (extObject == null)
			{
				return false;
			}
			// Loads both properties in one call so the emptiness checks below read current values.
			extObject.GetInfoEx(new string[] { PssEnrollmentPolicyDNProperty, PssEnrollmentInfoProperty }, 0);
			IADsPropertyList propertyList = (IADsPropertyList)extObject;
			return !(AdmPropertyList.IsPropertyEmpty(propertyList, PssEnrollmentPolicyDNProperty)
					 || AdmPropertyList.IsPropertyEmpty(propertyList, PssEnrollmentInfoProperty));
		}

		/// <summary>
		/// Gets a copy of the <see cref="EnrollmentInfo"/> of the user's enrollment.
		/// </summary>
		/// <remarks>
		/// If the user does not have previous enrollment info the <b>NULL</b> value is returned.
		///</remarks>
		public EnrollmentInfo GetEnrollmentInfo()
		{
			IAdmObject extObject = GetExtendingObject(false);
			if (extObject == null)
			{
				return null;
			}
			string enrollmentInfoXml = AdsiHelper.GetAttributeValue<string>(extObject, PssEnrollmentInfoProperty, null, false);
			if (enrollmentInfoXml != null)
			{
				return EnrollmentInfo.CreateFromXml(enrollmentInfoXml);
			}
			return null;
		}

		/// <summary>
		/// Retrieves the enrollment parameters for the current user.
		/// </summary>
		/// <returns>The user's enrollment parameters.</returns>
		/// <param name="policyType">Specifies the type of policy from which to get the parameters.</param>
		/// <exception cref="DirectoryComException">The current user is not enrolled in Password Self-Service or a Password Self-Service policy cannot be retrieved.</exception>
		public IAdmPasswordSelfServiceEnrollmentParameters GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM policyType)
		{
			PasswordSelfServicePolicy enrollmentPolicy;
			switch (policyType)
			{
				case ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE:
					// The true argument is passed the same way everywhere the effective policy is
					// needed in this class.
					enrollmentPolicy = PasswordSelfServicePolicyCollection.Create().GetEffectivePolicy(AdmObject, true);
					if (enrollmentPolicy == null)
					{
						throw new DirectoryComException(PasswordSelfServiceStrings.ErrorNoEffectivePolicy, ComHresult.FromWin32(
							NoEffectivePolicyErrorCode));
					}
					break;
				case ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT:
					// May re-enroll or disenroll the user as a side effect, so reading parameters
					// of the enrollment policy can change stored state.
					enrollmentPolicy = GetPssEnrollmentPolicySafe();
					if (enrollmentPolicy == null)
					{
						throw new DirectoryComException(PasswordSelfServiceStrings.ErrorUserNotEnrolled, ComHresult.FromWin32(
							NoEffectivePolicyErrorCode));
					}
					break;
				default:
					throw new ArgumentOutOfRangeException("policyType");
			}
			return enrollmentPolicy.GetEnrollmentParameters();
		}

		#endregion

		#region Enrollment policy management

		/// <summary>
		/// Retrieves the enrollment policy for the user.
		/// </summary>
		/// <returns>The enrollment policy for the user. <b>Null</b> if the user does not have an associated policy.</returns>
		/// <remarks>
		/// <para>
		/// The method also checks if the user must re-enroll with the effective policy.
		/// </para>
		/// </remarks>
		public PasswordSelfServicePolicy GetPssEnrollmentPolicySafe()
		{
			PasswordSelfServicePolicy enrollmentPolicy;
			try
			{
				// A missing policy DN property means the user was never enrolled; a missing policy
				// means it was deleted and the user may still move to the effective policy.
				enrollmentPolicy = PasswordSelfServicePolicy.GetPolicy(
					AdmUserHelper.GetEnrollmentPolicyDN(AdmObject));
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == PropertyNotFoundHresult)
				{
					return null;
				}
				else if (ex.ErrorCode == ComHresult.FromWin32(NoEffectivePolicyErrorCode))
				{
					enrollmentPolicy = null;
				}
				else
				{
					throw;
				}
			}

			// A deleted or disabled policy cannot be kept; the user either moves to the effective
			// policy with the existing answers or loses the enrollment.
			if (enrollmentPolicy == null || !enrollmentPolicy.Enabled)
			{
				if (!TryReenrollForEffectivePolicy(out enrollmentPolicy))
				{
					Disenroll();
					return null;
				}
			}

			// Auto re-enrollment keeps the user aligned with the effective policy; without it, the
			// stored enrollment policy is returned even if another policy is now effective.
			PasswordSelfServicePolicy effectivePolicy = PasswordSelfServicePolicyCollection.Create().GetEffectivePolicy(AdmObject, true);
			if (effectivePolicy != null && effectivePolicy.AutoReenrollmentEnabled)
			{
				// Same policy: the stored answers are checked again because the policy settings
				// may now require more than they held at enrollment.
				if (effectivePolicy.PolicyGuid == enrollmentPolicy.PolicyGuid)
				{
					EnrollmentInfo enrollmentInfo = GetEnrollmentInfo();
					if (!effectivePolicy.DoesEnrollmentInfoMeetPolicy(enrollmentInfo, false))
					{
						Disenroll();
						return null;
					}
				}
				else
				{
					if (effectivePolicy.QuestionsAndAnswersInfo == null)
					{
						//For now, we do not support re-enrollment to policies that does not
						//contain a list of questions. We cannot re-create PSSUserEnrollmentInfo
						//structure in order to call Reenroll without a list of questions.
						Disenroll();
						return null;
					}

					// On success, the stored answers stay the same and only the policy DN changes
					// to the effective policy.
					if (TryReenrollForPolicy(effectivePolicy))
					{
						enrollmentPolicy = effectivePolicy;
					}
					else
					{
						Disenroll();
						return null;
					}
				}
			}

			return enrollmentPolicy;
		}

		/// <summary>
		/// Enrolls a user in Password Self-Service.
		/// </summary>
		/// <param name="enrollmentInfoArg">Enrollment info object that contains information about user's question and answers.</param>
		public void Enroll(IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfoArg)
		{
			if (enrollmentInfoArg == null)
			{
				throw new ArgumentNullException("enrollmentInfoArg");
			}
			if (string.IsNullOrEmpty(enrollmentInfoArg.PolicyGuid))
			{
				throw new DirectoryComException(PasswordSelfServiceStrings.ErrorPolicyGuidNotSpecified, BadParameterHresult);
			}

			// Throws FormatException if PolicyGuid is not a GUID string.
			Guid policyGuid = new Guid(enrollmentInfoArg.PolicyGuid);
			PasswordSelfServicePolicy enrollmentPolicy = PasswordSelfServicePolicy.GetPolicy(policyGuid);

			PasswordSelfServicePolicy effectivePolicy = PasswordSelfServicePolicyCollection.Create().GetEffectivePolicy(
				AdmObject, true);
			if (effectivePolicy == null)
			{
				throw new DirectoryComException(PasswordSelfServiceStrings.ErrorNoEffectivePolicy, BadParameterHresult);
			}
			else if (effectivePolicy.PolicyGuid != policyGuid)
			{
				throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
					PasswordSelfServiceStrings.ErrorPolicyNotEffectiveTemplate, enrollmentPolicy.Name),
					BadParameterHresult);
			}

			bool answersAreCaseSensetive = false;

			// Policies without questions skip answer validation, and case sensitivity stays false.
			if (enrollmentPolicy.QuestionsAndAnswersInfo != null)
			{
				if (enrollmentInfoArg.QuestionsWithAnswers == null)
				{
					throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate, "QuestionsWithAnswers"), BadParameterHresult);
				}
				// Any null entry, empty question or empty answer rejects the whole enrollment with
				// the same message.
				foreach (IAdmPasswordSelfServiceQuestionWithAnswer questionWithAnswer in enrollmentInfoArg.QuestionsWithAnswers)
				{
					if (questionWithAnswer == null)
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
							Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate, "QuestionsWithAnswers"), BadParameterHresult);
					}
					if (string.IsNullOrEmpty(questionWithAnswer.Question))
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
							Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate, "QuestionsWithAnswers"), BadParameterHresult);
					}
					if (string.IsNullOrEmpty(questionWithAnswer.Answer))
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
							Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate, "QuestionsWithAnswers"), BadParameterHresult);
					}
				}

				answersAreCaseSensetive = enrollmentPolicy.QuestionsAndAnswersInfo.AnswersAreCaseSensitive;
			}

			EnrollmentInfo enrollmentInfo = EnrollmentInfo.Create(enrollmentInfoArg.QuestionsWithAnswers, answersAreCaseSensetive);

			string errorMessage;
			// The true argument here differs from the re-enrollment checks, which pass false.
			if (!enrollmentPolicy.DoesEnrollmentInfoMeetPolicy(enrollmentInfo, true, out errorMessage))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat(CultureInfo.CurrentCulture,
					PasswordSelfServiceStrings.ErrorAnswersNotMeetPolicyTemplate, enrollmentPolicy.Name);
				if (!string.IsNullOrEmpty(errorMessage))
				{
					sb.AppendLine().Append(errorMessage);
				}
				throw new DirectoryComException(sb.ToString(), BadParameterHresult);
			}

			AdmObjectDecorator.ModificationsBuilder modBuilder = new AdmObjectDecorator.ModificationsBuilder();
			modBuilder.Add(PssEnrollmentPolicyDNProperty, enrollmentPolicy.PolicyDN.ToString())
				.Add(PssEnrollmentInfoProperty, enrollmentInfo.ToXml());

			// The policy DN and the answers are written in one save, so a user is never left with
			// only one of them.
			SaveSyncExtendingObjectModifications(modBuilder.GetResult());

			// Drops the cached DN so later reads of the property list fetch the new value.
			AdmObject.PropertyList.ResetPropertyItemSafe(PssEnrollmentPolicyDNProperty);

			PssReportsCache cache = new PssReportsCache();
			// Enrollment reports are stale after any change to enrollment, so every enroll,
			// re-enroll and disenroll revokes them.
			cache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT);
		}

		/// <summary>
		/// Reenrolls a user in Password Self-Service.
		/// </summary>
		public void Reenroll(PasswordSelfServicePolicy enrollmentPolicy)
		{
			AdmObjectDecorator.ModificationsBuilder modBuilder = new AdmObjectDecorator.ModificationsBuilder();
			modBuilder.Add(PssEnrollmentPolicyDNProperty, enrollmentPolicy.PolicyDN.ToString());
			SaveSyncExtendingObjectModifications(modBuilder.GetResult());

			AdmObject.PropertyList.ResetPropertyItemSafe(PssEnrollmentPolicyDNProperty);

			PssReportsCache cache = new PssReportsCache();
			cache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT);
		}

		/// <summary>
		/// Returns false without throwing when the user has no effective policy or the stored
		/// answers do not meet it; other COM errors propagate.
		/// </summary>
		public bool TryReenrollForEffectivePolicy(out PasswordSelfServicePolicy newEnrollmentPolicy)
		{
			try
			{
				PasswordSelfServicePolicy effectivePolicy = PasswordSelfServicePolicy.GetPolicy(
					AdmUserHelper.GetEffectivePolicyDN(AdmObject));
				if (TryReenrollForPolicy(effectivePolicy))
				{
					newEnrollmentPolicy = effectivePolicy;
					return true;
				}
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != PropertyNotFoundHresult && ex.ErrorCode != ComHresult.FromWin32(
					NoEffectivePolicyErrorCode))
				{
					throw;
				}
			}
			newEnrollmentPolicy = null;
			return false;
		}

		/// <summary>
		/// Disenrolls a user from Password Self-Service.
		/// </summary>
		public void Disenroll()
		{
			// A user with no extending object has nothing stored to clear.
			IAdmObject extObject = GetExtendingObject(false);
			if (extObject == null)
			{
				return;
			}
			Disenroll(extObject);
			AdmObject.PropertyList.ResetPropertyItemSafe(PssEnrollmentPolicyDNProperty);
		}

		/// <summary>
		/// Writing null for both properties clears them, which makes IsEnrolled false.
		/// </summary>
		public static void Disenroll(IAdmObject extendingObject)
		{
			ModificationsBuilder modBuilder = new ModificationsBuilder();
			modBuilder.Add(PssEnrollmentPolicyDNProperty, null)
				.Add(PssEnrollmentInfoProperty, null);
			SaveSyncExtendingObjectModifications(ExtendingObjectSyncPair.Create(extendingObject), modBuilder.GetResult());

			PssReportsCache cache = new PssReportsCache();
			cache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT);
		}

		#endregion

		#region User authentication blocking

		/// <summary>
		/// Adds a record to the list of self password reset attempts and saves to extending object.
		/// </summary>
		/// <param name="successful">Value that indicates if the attempt successful or not.</param>
		/// <param name="policy">Enrollment policy used in the attempt.</param>
		/// <param name="uiHost">UI host where attempt has been executed.</param>
		/// <param name="clientContextHost">Host of the client from which DLL was called.</param>
		public void AddSelfPasswordResetAttempt(bool successful, PasswordSelfServicePolicy policy,
			string clientContextHost, string uiHost)
		{
			// With true, the extending object is created if missing, because the attempt log must
			// always be stored.
			IAdmObject extObject = GetExtendingObject(true);
			extObject.GetInfoEx(
				new string[] {
					PssAttemptLogProperty,
					PssLastInvalidAttemptTimeProperty,
					PssInvalidAttemptCountProperty
				}, 0);

			SelfPasswordResetAttemptCollection attempts = GetSelfPasswordResetAttempts(extObject);

			// A lifetime of -1 keeps attempts forever. Example: with 30 days, attempts older than
			// now minus 30 days are dropped before the new one is added.
			if (PasswordSelfServiceConfig.Current.SelfPasswordResetAttemptLifetimeDays != -1)
			{
				DateTime removeLowerBounderDate = DateTime.Now.AddDays(
					-PasswordSelfServiceConfig.Current.SelfPasswordResetAttemptLifetimeDays);
				// Iterates backwards so RemoveAt does not shift entries not yet checked.
				for (int i = attempts.Count - 1; i >= 0; i--)
				{
					if (attempts[i].EventDate < removeLowerBounderDate)
					{
						attempts.RemoveAt(i);
					}
				}
			}

			PssReportPolicyInfo policyInfo = new PssReportPolicyInfo(new AdsPath(policy.PolicyGuid).ToString(),
				policy.Name);
			PssReportHostInfo hostInfo = new PssReportHostInfo(clientContextHost, uiHost);
			SelfPasswordResetAttempt attempt = new SelfPasswordResetAttempt(DateTime.Now, policyInfo, hostInfo,
				successful);

			attempts.Add(attempt);

			extObject.Put(PssAttemptLogProperty, attempts.ToXml());

			AdmObjectDecorator.ModificationsBuilder builder = null;

			if (!successful && policy.BlockAccountInfo != null)
			{
				// Only failed attempts under a policy with blocking rules count toward blocking.
				int invalidAttemptCount = AdsiHelper.GetAttributeValue<int>(extObject,
					PssInvalidAttemptCountProperty, 0, false);
				DateTime lastInvalidAttemptTime = AdsiHelper.GetAttributeValue<DateTime>(extObject,
					PssLastInvalidAttemptTimeProperty, DateTime.MinValue, false);

				if (policy.BlockAccountInfo.ResetFailedAttemptsTimespan.HasValue)
				{
					// Example: with a 15-minute reset window and the last failure 20 minutes ago,
					// the count restarts at 0, so this failure counts as 1.
					if (lastInvalidAttemptTime.Add(policy.BlockAccountInfo.ResetFailedAttemptsTimespan.Value)
						< DateTime.UtcNow)
					{
						invalidAttemptCount = 0;
					}
				}
				invalidAttemptCount++;

				// Reaching the limit clears the counter and the last failure time, so counting
				// starts fresh after an unblock.
				if (invalidAttemptCount >= policy.BlockAccountInfo.InvalidAttemptsNumber)
				{
					extObject.Put(PssInvalidAttemptCountProperty, null);
					extObject.Put(PssLastInvalidAttemptTimeProperty, null);

					IADsLargeInteger unblockTimestamp;
					if (policy.BlockAccountInfo.AutoUnblockAccountTimespan.HasValue)
					{
						unblockTimestamp = AdsiConvert.ToAdsLargeInteger(
							DateTime.Now.Add(policy.BlockAccountInfo.AutoUnblockAccountTimespan.Value));
					}
					else
					{
						// With no auto-unblock timespan, Int64.MaxValue keeps the user blocked
						// until Unblock is called.
						unblockTimestamp = new AdsLargeInteger(Int64.MaxValue);
					}
					builder = new AdmObjectDecorator.ModificationsBuilder();
					builder.Add(PssUnblockTimestampProperty, unblockTimestamp)
						.Add(PssBlockAttemptInfoProperty, attempt.ToXml());
				}
				else
				{
					extObject.Put(PssInvalidAttemptCountProperty, invalidAttemptCount);
					extObject.Put(PssLastInvalidAttemptTimeProperty, DateTime.UtcNow);
				}
			}

			// Commits the attempt log and counter changes before the block is saved separately
			// through the sync path.
			extObject.SetInfo();

			if (builder != null)
			{
				SaveSyncExtendingObjectModifications(builder.GetResult());
			}

			PssReportsCache cache = new PssReportsCache();
			cache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_RESETPWD);
		}

		/// <summary>
		/// Gets a copy of the <see cref="SelfPasswordResetAttemptCollection"/> which represents the list of the password reset attempts.
		/// </summary>
		/// <remarks>
		/// If the user has no previous password reset attempts an empty collection is returned.
		///</remarks>
		public SelfPasswordResetAttemptCollection GetSelfPasswordResetAttempts()
		{
			IAdmObject extObject = GetExtendingObject(false);
			if (extObject != null)
			{
				return GetSelfPasswordResetAttempts(extObject);
			}
			return new SelfPasswordResetAttemptCollection();
		}

		/// <summary>
		/// Gets a copy of the <see cref="SelfPasswordResetAttempt"/> that was done when user was automatically blocked
		/// </summary>
		/// <returns>The self password reset attempt that was done when user was automatically blocked. <b>Null</b> if the user is not blocked for this reason.</returns>
		public SelfPasswordResetAttempt GetBlockedSelfPasswordResetAttempt()
		{
			IAdmObject extObject = GetExtendingObject(false);
			if (extObject == null)
			{
				return null;
			}
			// The XML of the attempt that caused the block; if it is missing or fails to parse,
			// the result is null, so this does not show whether the user is blocked.
			string blockAttemptInfoXml = AdsiHelper.GetAttributeValue<string>(extObject,
				PssBlockAttemptInfoProperty, null, false);

			if (string.IsNullOrEmpty(blockAttemptInfoXml))
			{
				return null;
			}

			try
			{
				return SelfPasswordResetAttempt.CreateFromXml(blockAttemptInfoXml);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Unblocks user
		/// </summary>
		public void Unblock()
		{
			// Clears only the block properties; the attempt log and invalid attempt counter stay
			// as they are.
			AdmObjectDecorator.ModificationsBuilder builder = new AdmObjectDecorator.ModificationsBuilder();
			builder.Add(PssUnblockTimestampProperty, null)
				.Add(PssBlockAttemptInfoProperty, null);
			SaveSyncExtendingObjectModifications(builder.GetResult());
		}

		#endregion


		/// <summary>
		/// Saves to extending object that invitation letters to end users
		/// were successfully sent by email or by text message (SMS).
		/// </summary>
		public void SaveInvitationLastSendSuccessResult()
		{
			// A successful send clears any earlier error, so only one of the time and the error is
			// ever set.
			IADs extObject = (IADs)GetExtendingObject(true);
			extObject.Put(EnrollmentInvitationLastSendTimeProperty, DateTime.UtcNow);

			extObject.Put(EnrollmentInvitationLastSendErrorProperty, null);
			extObject.SetInfo();
		}

		/// <summary>
		/// Saves to extending object the error message of sending
		/// invitation letter process by email or by text message (SMS).
		/// </summary>
		/// <param name="errorMessage">The error message.</param>
		public void SaveInvitationLastSendErrorResult(string errorMessage)
		{
			IADs extObject = (IADs)GetExtendingObject(true);
			// A failed send clears the last send time, so only the error remains.
			extObject.Put(EnrollmentInvitationLastSendTimeProperty, null);

			extObject.Put(EnrollmentInvitationLastSendErrorProperty, errorMessage);
			extObject.SetInfo();
		}

		#region instance methods

		private static SelfPasswordResetAttemptCollection GetSelfPasswordResetAttempts(IAdmObject extendingObj)
		{
			string selfPasswordAttemptXml = AdsiHelper.GetAttributeValue<string>(extendingObj,
				PssAttemptLogProperty, null, false);
			if (string.IsNullOrEmpty(selfPasswordAttemptXml))
			{
				return new SelfPasswordResetAttemptCollection();
			}

			// An unreadable log is replaced by an empty collection, so the next attempt written
			// overwrites it.
			try
			{
				return SelfPasswordResetAttemptCollection.CreateFromXml(selfPasswordAttemptXml);
			}
			catch (Exception)
			{
				return new SelfPasswordResetAttemptCollection();
			}
		}

		/// <summary>
		/// A user with no stored answers cannot be re-enrolled, because only the policy DN is
		/// moved.
		/// </summary>
		private bool TryReenrollForPolicy(PasswordSelfServicePolicy policy)
		{
			EnrollmentInfo enrollmentInfo = GetEnrollmentInfo();
			if (enrollmentInfo != null)
			{
				if (policy.DoesEnrollmentInfoMeetPolicy(enrollmentInfo, false))
				{
					Reenroll(policy);
					return true;
				}
			}
			return false;
		}

		#endregion
	}

}
