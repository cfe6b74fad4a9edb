/*
 * Data shapes that describe an auth session to the client: its id, UTC expiry, optional username
 * and user GUID, and the actions attached to the session. In the actions object every member
 * except the username flag is a nullable nested object, so each can be left null while the others
 * carry details such as the security question text, the authenticator app with its code length,
 * the OAuth authority and client app id, or the web interfaces allowed after sign-in with a
 * default choice.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto
{
    public class AuthSessionActionsDto
    {
        public bool SetUsername { get; set; }

        public AuthSessionSetPasswordDto? SetPassword { get; set; }

        public AuthSessionAnswerSecurityQuestionDto? SecurityQuestion { get; set; }

        public AuthSessionChangePasswordDto? ChangePassword { get; set; }

        public AuthSessionAuthAppDto? AuthApp { get; set; }

        public AuthSessionOAuthDto? OAuth { get; set; }

        public PostAuthRedirectDto? PostAuthRedirect { get; set; }
    }

    public class AuthSessionAnswerSecurityQuestionDto
    {
        public string? Question { get; set; }
    }

    public class AuthSessionAuthAppDto
    {
        public Directory.AuthApps.AuthApplication Application { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? ActivationRequired { get; set; }

        public int CodeLength { get; set; }
    }

    public class AuthSessionChangePasswordDto
    {
        public Daldalio.Adaxes.AccessControl.Auth.AuthenticationChangePasswordReason Reason { get; set; }
    }

    public class AuthSessionDto
    {
        /// <summary>
        /// null! only silences nullable warnings; the caller must assign Id and Actions before the
        /// object is sent, or they go out as null.
        /// </summary>
        public string Id { get; set; } = null!;

        public DateTime ExpiresAtUtc { get; set; }

        public string? Username { get; set; }

        public Guid? UserId { get; set; }

        public AuthSessionActionsDto Actions { get; set; } = null!;
    }

    public class AuthSessionOAuthDto
    {
        public string? Authority { get; set; }

        public string? ClientAppId { get; set; }
    }

    public class AuthSessionSetPasswordDto
    {
        public bool CanResetPassword { get; set; }
    }

    public class CaptchaResultDto
    {
        [System.ComponentModel.DataAnnotations.Required]
        public byte[]? Puzzle { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public byte[][]? Solutions { get; set; }
    }

    public class PostAuthRedirectDto
    {
        public PostAuthRedirectWebInterfaceDto[]? AllowedWebInterfaces { get; set; }

        public string? DefaultWebInterface { get; set; }

        public bool? RememberDefault { get; set; }
    }

    public class PostAuthRedirectWebInterfaceDto
    {
        public string Name { get; set; } = null!;

        public string? DisplayName { get; set; }
    }
}
