/*
 * Serves a multi-step sign-in flow as MediatR request handlers that share one class: a session is
 * created from a username or a prototype ticket, registered with the authentication manager, and
 * then moved forward by later requests that look the authenticator up by session id. After each
 * step the authenticator is asked what it still needs, and the answer becomes an actions object
 * (username, password, security question, password change, authenticator app, OAuth or
 * post-sign-in redirect), so the client learns its next step from the response. Most step failures
 * are returned rather than thrown: CreateFromException maps them to error codes and collapses
 * account-state errors into one generic code when the context asks for it. Unknown session ids and
 * bad prototype tickets are delayed before their not-found error propagates. Post-sign-in redirect
 * targets are limited to web interface configurations that are enabled and allowed on the current
 * computer, then ordered by priority.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

// One ServiceRegistration per implemented handler interface, so the container resolves this class
// for each request type; a new request type needs both an attribute here and an interface below.
[ServiceRegistration(typeof(IRequestHandler<CreateAuthSessionPreCheckRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<CreateAuthSessionPrototypeRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<CreateAuthSessionUsernameRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionAnswerQuestionRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionSetPasswordRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionChangePasswordRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionGenerateNewPasswordRequest, string>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionSpellOutNewPasswordRequest, PasswordSpellOutItemDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionGetNewPasswordRequirementsRequest, PasswordRequirementDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionGetChangePasswordResultRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionGetActivateAuthAppParamsRequest, AuthAppActivationParamsDto>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionVerifyAuthAppActivationCodeRequest, bool>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionActivateAuthAppRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionSetOAuthIdTokenRequest, AuthSessionResponse>))]
[ServiceRegistration(typeof(IRequestHandler<AuthSessionDeleteRequest>))]
[ServiceRegistration(typeof(IRequestHandler<GetPostAuthRedirectRequest, AuthSessionResponse>))]
public class AuthSessionRequestsHandler
	: IRequestHandler<CreateAuthSessionPreCheckRequest, AuthSessionResponse>
	, IRequestHandler<CreateAuthSessionPrototypeRequest, AuthSessionResponse>
	, IRequestHandler<CreateAuthSessionUsernameRequest, AuthSessionResponse>
	, IRequestHandler<AuthSessionAnswerQuestionRequest, AuthSessionResponse>
	, IRequestHandler<AuthSessionSetPasswordRequest, AuthSessionResponse>
	, IRequestHandler<AuthSessionChangePasswordRequest, OperationResult>
	, IRequestHandler<AuthSessionGenerateNewPasswordRequest, string>
	, IRequestHandler<AuthSessionSpellOutNewPasswordRequest, PasswordSpellOutItemDto[]>
	, IRequestHandler<AuthSessionGetChangePasswordResultRequest, OperationResult>
	, IRequestHandler<AuthSessionGetNewPasswordRequirementsRequest, PasswordRequirementDto[]>
	, IRequestHandler<AuthSessionGetActivateAuthAppParamsRequest, AuthAppActivationParamsDto>
	, IRequestHandler<AuthSessionVerifyAuthAppActivationCodeRequest, bool>
	, IRequestHandler<AuthSessionActivateAuthAppRequest, OperationResult>
	, IRequestHandler<AuthSessionSetOAuthIdTokenRequest, AuthSessionResponse>
	, IRequestHandler<AuthSessionDeleteRequest>
	, IRequestHandler<GetPostAuthRedirectRequest, AuthSessionResponse>
{
	// Passed both to the random delay after a bad prototype ticket and to the fixed delay after an
	// unknown session id.
	const int maxDelayMs = 1000;

	// Creates, registers and looks up authenticators, and supplies ShowGenericError, which decides
	// whether account-state errors are masked.
	readonly AuthRequestHandlerContext context;
	readonly IDirectoryObjectProvider objectProvider;
	readonly IWebUIConfigurationAvailabilityChecker availabilityChecker;
	readonly IDelayer delayer;

	public AuthSessionRequestsHandler(
		AuthRequestHandlerContext context,
		IDelayer delayer,
		IDirectoryObjectProvider objectProvider,
		IWebUIConfigurationAvailabilityChecker availabilityChecker)
	{
		this.context = context;
		this.objectProvider = objectProvider;
		this.availabilityChecker = availabilityChecker;
		this.delayer = delayer;
	}

	#region CreateAuthSessionPreCheckRequest

	// Builds actions from a fresh authenticator that is never registered, so the response has no
	// session id. Both flags are true: redirect errors cannot throw, and the redirect lookup is
	// skipped.
	public Task<AuthSessionResponse> Handle(CreateAuthSessionPreCheckRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator
			= context.CreateExplicitCredAuthenticator();

		// The as-cast yields null for a non-disposable authenticator, and a using on null does
		// nothing, so disposal happens only when supported.
		using (authenticator as IDisposable)
		{
			return Task.FromResult(
				new AuthSessionResponse(
					new AuthSessionDto()
					{
						Actions = CreateSessionActions(authenticator, true, true)
					}));
		}
	}

	#endregion CreateAuthSessionPreCheckRequest

	#region CreateAuthSessionPrototypeRequest

	public async Task<AuthSessionResponse> Handle(CreateAuthSessionPrototypeRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator     = context.CreateExplicitCredAuthenticator();
		try
		{
			// An invalid ticket raises ArgumentException. Nothing has been registered yet, so the
			// handler waits and then rethrows the message as ItemNotFoundException.
			authenticator.SetPrototypeTicketId(request.PrototypeTicketId);
		}
		catch (ArgumentException e)
		{
			await delayer.RandomDelay(maxDelayMs);
			throw new ItemNotFoundException(e.Message);
		}

		// Registration supplies the session id and expiry that CreateAuthSession copies into the
		// DTO.
		AuthenticatorRegistration authenticatorRegistration      = context.RegisterAuthenticator(authenticator);
		return new AuthSessionResponse(CreateAuthSession(authenticatorRegistration, authenticator));
	}

	#endregion CreateAuthSessionPrototypeRequest

	#region CreateAuthSessionUsernameRequest

	public async Task<AuthSessionResponse> Handle(CreateAuthSessionUsernameRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator = context.CreateExplicitCredAuthenticator();
		// Without a captcha the flow goes straight to the username. A
		// CaptchaInvalidOrMissingException raised later still reaches the general catch below and
		// maps to CaptchaRequired.
		if (request.Captcha != null)
		{
			try
			{
				await VerifyCaptcha(authenticator, request.Captcha);
			}
			catch (CaptchaInvalidOrMissingException e)
			{
				// The authenticator was never registered, so it is disposed here. The error
				// response needs only the puzzle carried by the exception.
				using (authenticator as IDisposable)
				{
				}

				return new AuthSessionResponse(CreateFromException(e));
			}
		}

		try
		{
			// Preferring Entra ID needs the extended interface. Without it,
			// ServiceNotSupportFeatureException is caught below, and since CreateFromException has
			// no case for it, it comes back as Unknown with the exception's message.
			if (request.PreferEntraId)
			{
				if (authenticator is not IExplicitCredAuthenticator2 entraAuthenticator)
				{
					throw new ServiceNotSupportFeatureException(Resources.Strings.CannotSignInWithEntraIdCreds);
				}

				await entraAuthenticator.SetUsernameAsync(request.Username, SetUsernameOptions.PreferAzureAD);
			}
			else
			{
				await authenticator.SetUsernameAsync(request.Username);
			}
		}
		catch (Exception e)
		{
			using (authenticator as IDisposable)
			{
			}

			// Result is rebuilt with suppressException true, so building these fallback actions
			// cannot raise a redirect error again.
			return new AuthSessionResponse(CreateFromException(e))
			{
				Result = CreateSessionActions(authenticator, true, false)
			};
		}

		// Registration happens only after the username is accepted. If building the session then
		// throws, for example when CreatePostAuthRedirectAction finds no allowed web interface,
		// the registration is removed at once so the id cannot be used.
		AuthenticatorRegistration authenticatorRegistration      = context.RegisterAuthenticator(authenticator);
		try
		{
			return new AuthSessionResponse(CreateAuthSession(authenticatorRegistration, authenticator));
		}
		catch (Exception e)
		{
			context.GetAuthenticationManager().UnregisterAuthenticator(authenticatorRegistration.Id);
			return new AuthSessionResponse(CreateFromException(e))
			{
				Result = CreateSessionActions(authenticator, true, false)
			};
		}
	}

	#endregion CreateAuthSessionUsernameRequest

	#region AuthSessionAnswerQuestionRequest

	// The lookup sits outside the try, so an unknown id surfaces as a delayed
	// ItemNotFoundException instead of an error response.
	public async Task<AuthSessionResponse> Handle(AuthSessionAnswerQuestionRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator     = await GetExplicitCredAuthenticator(request.Id);
		try
		{
			if (request.Body.Captcha != null)
			{
				// A malformed puzzle becomes InvalidRequestException, which the catch below turns
				// into an Unknown error carrying its message.
				await VerifyCaptcha(authenticator, request.Body.Captcha);
			}

			await authenticator.SetAnswerAsync(request.Body.Answer);

			// Actions are built with suppressException false, so a redirect with an error message
			// or with no allowed web interface throws here. The catch returns that error (for
			// example AuthNotAllowed) with the actions rebuilt under suppression.
			return new AuthSessionResponse(CreateSessionActions(authenticator, false, false));
		}
		catch (Exception e)
		{
			return new AuthSessionResponse(CreateFromException(e))
			{
				Result = CreateSessionActions(authenticator, true, false)
			};
		}
	}

	#endregion AuthSessionAnswerQuestionRequest

	#region AuthSessionSetPasswordRequest

	// Same flow as the answer step: optional captcha, then the password, then actions that may
	// throw redirect errors into the catch.
	public async Task<AuthSessionResponse> Handle(AuthSessionSetPasswordRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator     = await GetExplicitCredAuthenticator(request.Id);
		try
		{
			if (request.Body.Captcha != null)
			{
				await VerifyCaptcha(authenticator, request.Body.Captcha);
			}

			await authenticator.SetPasswordAsync(request.Body.Password);

			return new AuthSessionResponse(CreateSessionActions(authenticator, false, false));
		}
		catch (Exception e)
		{
			return new AuthSessionResponse(CreateFromException(e))
			{
				Result = CreateSessionActions(authenticator, true, false)
			};
		}
	}

	#endregion AuthSessionSetPasswordRequest

	#region AuthSessionChangePasswordRequest

	// Failures come back as an OperationResult built from the exception, not as a thrown error. On
	// success ExtraData carries the next actions, built with suppressed redirect errors.
	public async Task<OperationResult> Handle(AuthSessionChangePasswordRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator authenticator     = await GetExplicitCredAuthenticator(request.Id);
		string                     password          = request.Body.NewPassword;
		try
		{
			authenticator.ChangePassword(password);
		}
		catch (Exception e)
		{
			return OperationResult.Create(e);
		}

		return new OperationResult(OperationResultType.Success, null, null, null)
		{
			ExtraData = CreateSessionActions(authenticator, true, false)
		};
	}

	#endregion AuthSessionChangePasswordRequest

	#region AuthSessionGetChangePasswordResultRequest

	// Polled by the client. A null operation info means the change has not finished and yields
	// Pending, a failed operation yields its failure details, and success yields the next actions.
	public async Task<OperationResult> Handle(AuthSessionGetChangePasswordResultRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator auth = await GetExplicitCredAuthenticator(request.Id);
		IAdmOperationInfo2 opInfo = (IAdmOperationInfo2)auth.GetChangeOperationInfo();
		if (opInfo == null)
		{
			return new OperationResult(OperationResultType.Pending, null, null, null);
		}

		if (!opInfo.OperationSucceeded)
		{
			return OperationResult.CreateFailed(opInfo);
		}

		return new OperationResult(OperationResultType.Success, null, null, null)
		{
			ExtraData = CreateSessionActions(auth, true, false)
		};
	}

	#endregion AuthSessionGetChangePasswordResultRequest

	#region AuthSessionGenerateNewPasswordRequest

	// Delegates to the session's authenticator, so an unknown id waits and then throws.
	public async Task<string> Handle(AuthSessionGenerateNewPasswordRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		return (await GetExplicitCredAuthenticator(request.Id)).GenerateNewPassword();
	}

	#endregion AuthSessionGenerateNewPasswordRequest

	#region AuthSessionSpellOutNewPasswordRequest 

	// Reads no session: the password is spelled out through the service settings object's
	// IPasswordOps, and request.Id is not consulted.
	public async Task<PasswordSpellOutItemDto[]> Handle(AuthSessionSpellOutNewPasswordRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		return (await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceSettings)).As<IPasswordOps>().SpellOut(request.Body.Password);
	}

	#endregion AuthSessionSpellOutNewPasswordRequest 

	#region AuthSessionGetNewPasswordRequirementsRequest

	public async Task<PasswordRequirementDto[]> Handle(AuthSessionGetNewPasswordRequirementsRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		return (await GetExplicitCredAuthenticator(request.Id)).GetNewPasswordRequirements();
	}

	#endregion AuthSessionGetNewPasswordRequirementsRequest

	#region AuthSessionGetActivateAuthAppParamsRequest

	// Calls GenerateSecretKey on each request and returns the barcode URL, username and key with
	// the code length. GetTotpOps throws ActionNotAllowedException when the session has no
	// authenticator app.
	public async Task<AuthAppActivationParamsDto> Handle(AuthSessionGetActivateAuthAppParamsRequest request, CancellationToken cancellationToken)
	{
		IAuthenticationTotpOps totp = await GetTotpOps(request.Id);
		IAdmTotpSecretKeyInfo info = totp.GenerateSecretKey();
		return new AuthAppActivationParamsDto()
		{
			BarcodeUrl = info.BarcodeUrl,
			Username = info.Username,
			SecretKey = info.SecretKey,
			CodeLength = totp.OneTimePasswordLength
		};
	}

	#endregion AuthSessionGetActivateAuthAppParamsRequest

	#region AuthSessionVerifyAuthAppActivationCodeRequest

	// Before enrollment the code is only pre-checked against the generated key. After enrollment
	// Verify signals a bad code by throwing, and any exception from either path becomes false.
	public async Task<bool> Handle(AuthSessionVerifyAuthAppActivationCodeRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IAuthenticationTotpOps totp = await GetTotpOps(request.Id);
		try
		{
			if (totp.IsEnrolled == false)
			{
				return totp.PreCheckSecretKey(request.Body.Code);
			}
			else
			{
				totp.Verify(request.Body.Code);
				return true;
			}

		}
		catch (Exception)
		{
			return false;
		}
	}

	#endregion AuthSessionVerifyAuthAppActivationCodeRequest

	#region AuthSessionActivateAuthAppRequest

	// Enroll failures are wrapped into an OperationResult; only success returns
	// OperationResult.Success.
	public async Task<OperationResult> Handle(AuthSessionActivateAuthAppRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IAuthenticationTotpOps totp = await GetTotpOps(request.Id);
		try
		{
			totp.Enroll(request.Body.VerificationCode);
			return OperationResult.Success;
		}
		catch (Exception e)
		{
			return new OperationResult(e);
		}
	}

	#endregion AuthSessionActivateAuthAppRequest

	#region AuthSessionSetOAuthIdTokenRequest

	// Without the extended interface the step returns an Unknown error with the
	// NotSupportedException message. Unlike the other steps, error responses here carry no
	// fallback actions.
	public async Task<AuthSessionResponse> Handle(AuthSessionSetOAuthIdTokenRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		IExplicitCredAuthenticator auth = await GetExplicitCredAuthenticator(request.Id);
		if (auth is not IExplicitCredAuthenticator2 explicitCredAuthenticator2)
		{
			return new AuthSessionResponse(CreateFromException(new NotSupportedException()));
		}

		try
		{
			await explicitCredAuthenticator2.SetOAuthIdTokenAsync(request.Body.IdToken);
			return new AuthSessionResponse(CreateSessionActions(auth, false, false));
		}
		catch (Exception e)
		{
			return new AuthSessionResponse(CreateFromException(e));
		}
	}

	#endregion AuthSessionSetOAuthIdTokenRequest

	#region AuthSessionDeleteRequest

	// Unregisters directly by id, without the lookup delay that GetExplicitCredAuthenticator adds.
	public Task Handle(AuthSessionDeleteRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));
		context.GetAuthenticationManager().UnregisterAuthenticator(request.Id);
		return Task.CompletedTask;
	}

	#endregion AuthSessionDeleteRequest

	#region GetPostAuthRedirectRequest

	// Uses a separate, unregistered authenticator seeded with the token as a prototype ticket and
	// disposed on return. The redirect info always goes through the allowed-configuration filter,
	// and errors are not suppressed, so a missing target comes back as an error code.
	public Task<AuthSessionResponse> Handle(GetPostAuthRedirectRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		IAuthenticator auth = context.CreateAuthenticator();
		using (auth as IDisposable)
		{
			auth.SetPrototypeTicketId(request.Token);
			IPostAuthRedirectInfoProvider provider = auth as IPostAuthRedirectInfoProvider;
			if (provider == null)
			{
				return Task.FromResult(new AuthSessionResponse());
			}

			IPostAuthRedirectInfo info = GetPostAuthRedirectionInfo(provider);
			try
			{
				return Task.FromResult(new AuthSessionResponse(CreatePostAuthRedirectAction(info, false)));
			}
			catch (Exception e)
			{
				return Task.FromResult(new AuthSessionResponse(CreateFromException(e)));
			}
		}
	}

	#endregion GetPostAuthRedirectRequest

	#region Private Methods

	// Actions are built with suppressException false, so redirect problems throw out of here; the
	// username handler relies on that to unregister the session.
	private AuthSessionDto CreateAuthSession(AuthenticatorRegistration registration, IExplicitCredAuthenticator authenticator)
	{
		return new AuthSessionDto()
		{
			Id = registration.Id,
			ExpiresAtUtc = registration.ExpireAtUtc,
			Username = authenticator.Username,
			UserId = authenticator.UserGuid,
			Actions = CreateSessionActions(authenticator, false, false)
		};
	}

	// For the AzureAD directory type, only SetUsername and the OAuth parameters are offered.
	// Password, security question, password change and authenticator app actions are offered only
	// for other directory types. Post-sign-in redirects are added for either type unless
	// skipPostAuthRedirects is true.
	private AuthSessionActionsDto CreateSessionActions(IExplicitCredAuthenticator authenticator, bool suppressException, bool skipPostAuthRedirects)
	{
		AuthSessionActionsDto result = new AuthSessionActionsDto();

		if (authenticator.AreCredentialsRequired)
		{
			result.SetUsername = true;
		}

		if (authenticator is IExplicitCredAuthenticator2 explicitCredAuthenticator2
			&& explicitCredAuthenticator2.DirectoryType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
		{
			OAuthParams oauthParams = explicitCredAuthenticator2.OAuthParams;
			if (oauthParams != null)
			{
				result.OAuth = new AuthSessionOAuthDto
				{
					Authority = oauthParams.AuthorityUrl,
					ClientAppId = oauthParams.ClientAppId
				};
			}
		}
		else
		{
			if (authenticator.AreCredentialsRequired)
			{
				result.SetPassword = new AuthSessionSetPasswordDto()
				{
					CanResetPassword = authenticator.SelfPasswordResetAllowed
				};
			}

			// A null or empty question means no question step is offered.
			string securityQuestion = authenticator.QuestionToAnswer;
			if (!string.IsNullOrEmpty(securityQuestion))
			{
				result.SecurityQuestion = new AuthSessionAnswerSecurityQuestionDto()
				{
					Question = securityQuestion
				};
			}

			AuthenticationChangePasswordReason? changePasswordReason = authenticator.ChangePasswordReason;
			if (changePasswordReason != null)
			{
				result.ChangePassword = new AuthSessionChangePasswordDto()
				{
					Reason = changePasswordReason.Value
				};
			}

			IAuthenticationTotpOps totp = authenticator.Totp;
			if (totp != null)
			{
				// ActivationRequired is true while the app is not yet enrolled; the client then
				// runs the activation-params, verify and activate requests.
				result.AuthApp = new AuthSessionAuthAppDto()
				{
					Application = (Directory.AuthApps.AuthApplication)totp.Application,
					ActivationRequired = !totp.IsEnrolled,
					CodeLength = totp.OneTimePasswordLength
				};
			}
		}

		if (!skipPostAuthRedirects)
		{
			IPostAuthRedirectInfoProvider provider = authenticator as IPostAuthRedirectInfoProvider;
			if (provider != null)
			{
				IPostAuthRedirectInfo info;
				// The newer provider supplies the info itself. The older one computes it from the
				// configurations allowed on this computer, which reads the directory.
				if (provider is IPostAuthRedirectInfoProvider2 provider2)
				{
					info = provider2.PostAuthRedirectionInfo;
				}
				else
				{
					info = GetPostAuthRedirectionInfo(provider);
				}

				if (info != null)
				{
					result.PostAuthRedirect = CreatePostAuthRedirectAction(info, suppressException);
				}
			}
		}
		return result;
	}

	// With suppression off, an ErrorMessage throws LogonFailureException with reason Unknown,
	// which CreateFromException sends to its default case and reports as Unknown with that
	// message. An empty allowed list throws AccessDenied, which maps to AuthNotAllowed, or to
	// InvalidAccountGeneric when generic errors are on.
	private PostAuthRedirectDto CreatePostAuthRedirectAction(IPostAuthRedirectInfo info, bool suppressException)
	{
		if (!suppressException)
		{
			if (!string.IsNullOrEmpty(info.ErrorMessage))
			{
				throw new LogonFailureException(LogonFailureReason.Unknown, null, info.ErrorMessage, null);
			}

			if (info.WebInterfacesAllowedToRedirect.IsNullOrEmpty())
			{
				throw new LogonFailureException(LogonFailureReason.AccessDenied);
			}
		}
		return new PostAuthRedirectDto()
		{
			AllowedWebInterfaces = CreateAllowedForRedirectionWebInterfaces(info.WebInterfacesAllowedToRedirect),
			DefaultWebInterface = info.DefaultWebInterface,
			RememberDefault = info.RememberDefault
		};
	}

	private PostAuthRedirectWebInterfaceDto[] CreateAllowedForRedirectionWebInterfaces(string[] names)
	{
		if (names.IsNullOrEmpty())
		{
			return Array.Empty<PostAuthRedirectWebInterfaceDto>();
		}

		try
		{
			// Matching ignores case, so an allowed name "admin" matches a configuration named
			// "Admin", and the configuration's own spelling is returned.
			var set = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);

			IWebInterfaceConfigurationDirectoryContainer container = objectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);

			WebInterfaceConfigurationDto[] configurations
				= container.GetWebInterfaceConfigurationsDto(["id", "name", "priority", "displayName"], false);

			// A null priority counts as 0, so priorities 3, null and 1 sort as null, 1, 3.
			Array.Sort(configurations, (x, y) => x.Priority.GetValueOrDefault() - y.Priority.GetValueOrDefault());

			List<PostAuthRedirectWebInterfaceDto> list = new(set.Count);

			foreach (WebInterfaceConfigurationDto c in configurations)
			{
				if (set.Contains(c.Name))
				{
					PostAuthRedirectWebInterfaceDto result = new PostAuthRedirectWebInterfaceDto()
					{
						Name = c.Name,
						DisplayName = c.DisplayName
					};
					// The display name falls back first to the default for the configuration id,
					// then to the name itself.
					if (string.IsNullOrEmpty(result.DisplayName))
					{
						if (c.Id.HasValue)
						{
							result.DisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(c.Id.Value);
						}
						if (string.IsNullOrEmpty(result.DisplayName))
						{
							result.DisplayName = result.Name;
						}
					}
					list.Add(result);
				}
			}

			return list.ToArray();
		}
		catch (Exception)
		{
			// If reading the configurations fails, the names are returned in their given order,
			// with each name as its own display name.
			return Array.ConvertAll(names, n => new PostAuthRedirectWebInterfaceDto()
			{
				Name = n,
				DisplayName = n
			});
		}
	}

	// Malformed puzzle bytes become InvalidRequestException. In the username handler only
	// CaptchaInvalidOrMissingException is caught, so that exception propagates from there.
	private Task VerifyCaptcha(IExplicitCredAuthenticator authenticator, CaptchaResultDto captchaResultDto)
	{
		CaptchaPuzzle puzzle;
		try
		{
			puzzle = CaptchaPuzzle.FromBinary(captchaResultDto.Puzzle);
		}
		catch (ArgumentException)
		{
			throw new InvalidRequestException();
		}

		return authenticator.VerifyCaptchaAsync(puzzle, captchaResultDto.Solutions);
	}

	// Maps a step's exception to an error code. Account-state errors set hideErrors, and anything
	// unrecognised becomes Unknown carrying the exception message.
	private AuthErrorDto CreateFromException(Exception e)
	{
		bool hideErrors = false;

		// Returns before the masking check, so a captcha demand is never hidden behind the generic
		// code; Data holds the serialized puzzle the client must solve.
		if (e is CaptchaInvalidOrMissingException captchaException)
		{
			return new AuthErrorDto()
			{
				Code = AuthErrorCode.CaptchaRequired,
				Data = captchaException.Puzzle.ToBinary(false)
			};
		}

		AuthErrorDto result = null;
		if (e is InvalidSecurityAnswerException)
		{
			result = new AuthErrorDto()
			{
				Code = AuthErrorCode.InvalidAnswer
			};
		}
		else if (e is UsernameIsAmbiguousException)
		{
			result = new AuthErrorDto()
			{
				Code = AuthErrorCode.UsernameIsAmbiguous
			};
			hideErrors = true;
		}
		else if (e is InvalidUsernameException)
		{
			result = new AuthErrorDto()
			{
				Code = AuthErrorCode.InvalidUsername
			};
			hideErrors = true;
		}
		else if (e is LogonFailureException lfe)
		{
			switch (lfe.Reason)
			{
				case LogonFailureReason.InvalidCredentials:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.InvalidPassword
					};
					if (!context.ShowGenericError)
					{
						// The remaining attempts are exposed only when errors are not generic; for
						// example, an AdditionalInfo of 2 sends Data = 2.
						if (lfe.AdditionalInfo is int passwordAttemptsCountLeft)
						{
							result.Data = passwordAttemptsCountLeft;
						}
					}
					break;

				case LogonFailureReason.AccountDisabled:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.AccountDisabled
					};
					hideErrors = true;
					break;

				case LogonFailureReason.AccountLockedOut:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.AccountLockedOut
					};
					if (lfe.AdditionalInfo is LockedAccountErrorData lockedErrorInfo)
					{
						result.Data = new AuthErrorLockedAccountDataDto
						{
							UnlockDateUtc = lockedErrorInfo.TimeLeft == null ? null : DateTime.UtcNow + lockedErrorInfo.TimeLeft,
							UnlockAllowed = lockedErrorInfo.UnlockAllowed
						};
					}
					else if (lfe.AdditionalInfo is TimeSpan lockTimeLeft)
					{
						result.Data = new AuthErrorLockedAccountDataDto
						{
							UnlockDateUtc = DateTime.UtcNow + lockTimeLeft
						};
					}
					hideErrors = true;
					break;

				case LogonFailureReason.AccountExpired:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.AccountExpired
					};
					hideErrors = true;
					break;
				case LogonFailureReason.LogonTimeIncorrect:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.LogonTimeIncorrect
					};
					hideErrors = true;
					break;

				case LogonFailureReason.UsernameIsAmbiguous:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.UsernameIsAmbiguous
					};
					hideErrors = true;
					break;
				case LogonFailureReason.AccessDenied:
					result = new AuthErrorDto()
					{
						Code = AuthErrorCode.AuthNotAllowed
					};
					hideErrors = true;
					break;
				default:
					break;
			}
		}

		// When generic errors are on, every error that set hideErrors, such as AccountLockedOut,
		// is replaced by InvalidAccountGeneric, dropping its Data.
		if (context.ShowGenericError && hideErrors)
		{
			result = new AuthErrorDto()
			{
				Code = AuthErrorCode.InvalidAccountGeneric
			};
		}

		// Reached for unrecognised exceptions and for LogonFailureReason values that fall to the
		// default case.
		if (result == null)
		{
			result = new AuthErrorDto()
			{
				Code = AuthErrorCode.Unknown,
				Data = e.Message
			};
		}

		return result;
	}

	// Only ItemNotFoundException waits, for a fixed maxDelayMs, before the original exception is
	// rethrown; other failures propagate at once.
	private async Task<IExplicitCredAuthenticator> GetExplicitCredAuthenticator(string sessionId)
	{
		try
		{
			return context.GetAuthenticator(sessionId);
		}
		catch (ItemNotFoundException)
		{
			await delayer.Delay(maxDelayMs);
			throw;
		}
	}

	// Sessions without an authenticator app reject every TOTP request with
	// ActionNotAllowedException.
	private async Task<IAuthenticationTotpOps> GetTotpOps(string sessionId)
	{
		IExplicitCredAuthenticator authenticator      = await GetExplicitCredAuthenticator(sessionId);
		if (authenticator.Totp == null)
		{
			throw new ActionNotAllowedException();
		}

		return authenticator.Totp;
	}

	private IPostAuthRedirectInfo GetPostAuthRedirectionInfo(IPostAuthRedirectInfoProvider provider)
	{
		string[] allowedConfigurations          = GetConfigurationsAllowedOnCurrentComputer();
		return provider.GetPostAuthRedirectionInfo(allowedConfigurations);
	}

	// Returns null when the configurations cannot be read, and that null is passed on to the
	// provider.
	private string[] GetConfigurationsAllowedOnCurrentComputer()
	{
		try
		{
			IWebInterfaceConfigurationDirectoryObject[] settings
				= objectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer).GetWebInterfaceConfigurations();

			List<string> result = new(settings.Length);
			foreach (IWebInterfaceConfigurationDirectoryObject config in settings)
			{
				var configDto = (WebInterfaceConfigurationDto) config.GetConfiguration(["name", "enabled", "accessControlForWebServers"], true);
				if (configDto.Enabled == false)
				{
					continue;
				}
				// A configuration with no per-server access control counts as available on every
				// computer; otherwise the checker decides using its referenced objects.
				if (configDto.AccessControlForWebServers == null ||
					availabilityChecker.IsAvailableOnCurrentComputer(
						new SettingsWithReferencedObjects<AccessControlForServersSettingsDto>(
							configDto.AccessControlForWebServers, configDto.ReferencedObjects)))
				{
					result.Add(configDto.Name);
				}
			}
			return result.ToArray();
		}
		catch (Exception)
		{
			return null;
		}
	}

	#endregion Private Methods
}
