/*
 * Names the states a self-service password reset wizard can be in, from requiring a user name to
 * finishing successfully.
 */
namespace Daldalio.Adaxes.Web.PasswordSelfService.UserControls
{
    public enum SelfPasswordResetWizardState
    {
        UserNameRequired,
        CaptchaRequired,
        SmsVerificationRequired,
        EmailVerificationRequired,
        QuestionsAndAnswersVerificationRequired,
        ResetPasswordFormRequired,
        FinishSuccessfully
    }
}
