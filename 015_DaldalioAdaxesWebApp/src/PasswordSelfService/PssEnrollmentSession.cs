/*
 * Holds one user's password self-service enrollment state: the session id, the enrollment
 * parameters, the directory user, a re-enroll flag, and mutable values for the verification code,
 * its destination, the verified value and the authenticator app activation parameters. Every
 * mutable value is read and written under a lock on the instance, so concurrent requests for the
 * same session see consistent values. The session expires two minutes after creation unless Renew
 * pushes the deadline forward. ToDto turns the enrollment parameters into the list of factors the
 * user may enroll now, using the re-enroll flag and any stored app activation parameters.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	public class PssEnrollmentSession : ITempItemHolder
	{
		/// <summary>
		/// The deadline starts two minutes after construction and moves only when Renew is called.
		/// </summary>
		public PssEnrollmentSession(
			UserSpecificItemId id, bool isReenroll, PssUserEnrollmentParams enrollmentParams, DirectoryUserDto directoryUser)
		{
			this.id = id;
			this.enrollmentParams = enrollmentParams;
			this.directoryUser = directoryUser;
			this.isReenroll = isReenroll;
			expiresAtUtc = DateTime.UtcNow.Add(idleTimeout);
		}

		/// <summary>
		/// Turns true as soon as the current UTC time passes the stored deadline. The lock keeps
		/// this read consistent with a concurrent Renew.
		/// </summary>
		public bool IsExpired
		{
			get
			{
				lock (this)
				{
					return expiresAtUtc < DateTime.UtcNow;
				}
			}
		}

		public UserSpecificItemId Id
		{
			get { return id; }
		}

		// The storage finds a session by the string form of its id.
		public string Key
		{
			get { return id.ToString(); }
		}

		public DateTime ExpiresAtUtc
		{
			get
			{
				lock (this)
				{
					return expiresAtUtc;
				}
			}
		}

		public PssUserEnrollmentParams EnrollmentParams
		{
			get { return enrollmentParams; }
		}

		/// <summary>
		/// The setter and getter share the instance lock, so a reader never sees a value written
		/// halfway through another request.
		/// </summary>
		public string VerificationCode
		{
			set
			{
				lock (this)
				{
					verificationCode = value;
				}
			}
			get
			{
				lock (this)
				{
					return verificationCode;
				}
			}
		}

		/// <summary>
		/// The phone number or e-mail the last code went to; replaced together with the code.
		/// </summary>
		public string VerificationCodeDestination
		{
			set
			{
				lock (this)
				{
					verificationCodeDestination = value;
				}
			}
			get
			{
				lock (this)
				{
					return verificationCodeDestination;
				}
			}
		}

		/// <summary>
		/// The phone number or e-mail whose code the user entered; only it may be enrolled.
		/// </summary>
		public string VerifiedPropertyValue
		{
			set
			{
				lock (this)
				{
					verifiedPropertyValue = value;
				}
			}
			get
			{
				lock (this)
				{
					return verifiedPropertyValue;
				}
			}
		}

		/// <summary>
		/// Backed by totpSetupParameters. ToDto offers the authenticator app factor only after this
		/// has been set.
		/// </summary>
		public AuthAppActivationParamsDto ActivateAuthAppParams
		{
			set
			{
				lock (this)
				{
					totpSetupParameters = value;
				}
			}
			get
			{
				lock (this)
				{
					return totpSetupParameters;
				}
			}
		}

		public bool IsReenroll
		{
			get { return isReenroll; }
		}

		/// <summary>
		/// Sliding expiry: a call made 90 seconds before the old deadline moves it to two minutes
		/// from the moment of the call. The new deadline is returned, so the caller can report it
		/// without reading it again.
		/// </summary>
		public DateTime Renew()
		{
			lock (this)
			{
				expiresAtUtc = DateTime.UtcNow.Add(idleTimeout);
				return expiresAtUtc;
			}
		}

		/// <summary>
		/// The whole DTO is built under the lock, so the factor list, deadline and activation
		/// parameters come from one consistent snapshot. When enrollmentParams is null, Factors is
		/// left unset rather than given an empty array.
		/// </summary>
		public PssEnrollmentSessionDto ToDto()
		{
			lock (this)
			{
				var dto = new PssEnrollmentSessionDto
				{
					Id = Id.ItemId,
					ExpiresAtUtc = expiresAtUtc,
					DirectoryObject = directoryUser
				};

				if (enrollmentParams == null)
				{
					return dto;
				}

				var allowedFactors = new System.Collections.Generic.List<PssFactorEnrollmentDto>();
				System.Collections.Generic.List<PssFactorEnrollmentDto> bypassFactors = null;

				PssQuestionsAuthParams questionsAuth = enrollmentParams.QuestionsAuth;
				if (questionsAuth != null)
				{
					// Questions are offered on re-enroll or when the user has none yet. They are
					// optional only when answers already exist.
					if (isReenroll || !questionsAuth.IsEnrolled)
					{
						allowedFactors.Add(new PssQuestionsFactorEnrollmentDto
						{
							Optional = questionsAuth.IsEnrolled,
							NumberQuestionsToAnswer = questionsAuth.NumberQuestionsToAnswer,
							Questions = questionsAuth.Questions,
							NumberUserQuestions = questionsAuth.NumberUserQuestions,
							UserQuestionMinLength = questionsAuth.UserQuestionMinLength,
							AnswerMinLength = questionsAuth.AnswerMinLength,
							IdenticalAnswersAllowed = questionsAuth.IdenticalAnswersAllowed,
							AnswersAreCaseSensitive = questionsAuth.AnswersAreCaseSensitive,
							AnswerCannotBePartOfQuestion = questionsAuth.AnswerCannotBePartOfQuestion
						});
					}
				}

				PssVerificationCodeAuthParams verificationCodeAuth = enrollmentParams.VerificationCodeAuth;
				if (verificationCodeAuth != null)
				{
					bool showCodeFactor = false;
					bool isOptionalCodeFactor = false;
					// On re-enroll the code factor is optional if it can be bypassed or a value is
					// already stored. It is shown when it is mandatory or when the user may change
					// the value. Example: no stored value, no bypass and no edit permission gives
					// optional false, so the factor is shown, marked NoPermissionsToEnroll and
					// placed in the bypass list.
					if (isReenroll)
					{
						isOptionalCodeFactor =
							verificationCodeAuth.CanBeBypassed
							|| !string.IsNullOrEmpty(verificationCodeAuth.PropertyValue);
						if (!isOptionalCodeFactor || verificationCodeAuth.IsPropertyModificationAllowed)
						{
							showCodeFactor = true;
						}
					}
					else if (string.IsNullOrEmpty(verificationCodeAuth.PropertyValue))
					{
						// On first enrollment the factor is considered only when no value is
						// stored. It is shown when it is mandatory or the value can be edited, and
						// it is optional exactly when it can be bypassed.
						if (!verificationCodeAuth.CanBeBypassed || verificationCodeAuth.IsPropertyModificationAllowed)
						{
							showCodeFactor = true;
							isOptionalCodeFactor = verificationCodeAuth.CanBeBypassed;
						}
					}
					if (showCodeFactor)
					{
						PssVerificationCodeFactorEnrollmentDto codeFactorDto = null;
						// Only the Sms and Email types produce a factor; any other verification
						// type adds nothing.
						if (verificationCodeAuth.VerificationType == PssVerificationCodeAuthType.Sms)
						{
							codeFactorDto = new PssVerificationCodeFactorEnrollmentDto(PssFactorType.Sms);
						}
						else if (verificationCodeAuth.VerificationType == PssVerificationCodeAuthType.Email)
						{
							codeFactorDto = new PssVerificationCodeFactorEnrollmentDto(PssFactorType.Email);
						}
						if (codeFactorDto != null)
						{
							codeFactorDto.Optional = isOptionalCodeFactor;
							codeFactorDto.NoPermissionsToEnroll = !verificationCodeAuth.IsPropertyModificationAllowed;
							codeFactorDto.CodeLength = verificationCodeAuth.CodeLength;
							codeFactorDto.PropertyValue = verificationCodeAuth.PropertyValue;
							// Factors the user has no permission to edit are collected apart and
							// appended at the end, after every editable factor.
							if (codeFactorDto.NoPermissionsToEnroll)
							{
								if (bypassFactors == null)
								{
									bypassFactors = new System.Collections.Generic.List<PssFactorEnrollmentDto>();
								}
								bypassFactors.Add(codeFactorDto);
							}
							else
							{
								allowedFactors.Add(codeFactorDto);
							}
						}
					}
				}

				PssAuthApplicationParams authApp = enrollmentParams.AuthApp;
				// The app factor needs both the policy parameters and activation parameters that
				// were already stored through ActivateAuthAppParams.
				if (authApp != null && ActivateAuthAppParams != null)
				{
					if (isReenroll || !authApp.IsEnrolled)
					{
						var appFactor = new PssAuthAppFactorEnrollmentDto
						{
							Optional = authApp.IsEnrolled,
							App = authApp.Application,
							Params = ActivateAuthAppParams
						};
						allowedFactors.Add(appFactor);
					}
				}

				if (bypassFactors != null)
				{
					allowedFactors.AddRange(bypassFactors);
				}

				// Field Optional of a single factor must always be false.
				if (allowedFactors.Count == 1 && allowedFactors[0].Optional)
				{
					// Example: on re-enroll where only the already-enrolled questions qualify,
					// that single factor turns from optional to required.
					allowedFactors[0].Optional = false;
				}

				// The array is empty when no factor qualifies.
				dto.Factors = allowedFactors.ToArray();
				return dto;
			}
		}

		/// <summary>
		/// Idle window that both the constructor and Renew add to the current UTC time.
		/// </summary>
		private static readonly TimeSpan idleTimeout = TimeSpan.FromMinutes(2);

		private readonly UserSpecificItemId id;
		private DateTime expiresAtUtc;
		private bool isReenroll;

		private readonly PssUserEnrollmentParams enrollmentParams;
		private readonly DirectoryUserDto directoryUser;
		private string verificationCode;
		private string verificationCodeDestination;
		private string verifiedPropertyValue;
		private AuthAppActivationParamsDto totpSetupParameters;
	}
}
