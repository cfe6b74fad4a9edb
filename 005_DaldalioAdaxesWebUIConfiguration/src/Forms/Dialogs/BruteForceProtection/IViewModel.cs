/*
 * Declares the brute-force protection view model on IWinModel. A master IsEnabled flag sits beside
 * flags for delay, CAPTCHA, question and generic error. Delay, CAPTCHA and question each have a
 * decimal attempts value, its text form, a label text and decimal Min and Max bounds.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection
{
    internal interface IViewModel : IWinModel
    {
        bool IsEnabled { get; set; }

        bool IsDelayEnabled { get; set; }

        bool IsCaptchaEnabled { get; set; }

        bool IsQuestionEnabled { get; set; }

        bool IsGenericErrorEnabled { get; set; }

        decimal AttemptsBeforeDelay { get; set; }

        decimal AttemptsBeforeCaptcha { get; set; }

        decimal AttemptsBeforeQuestion { get; set; }

        string AttemptsBeforeCaptchaText { get; set; }

        string AttemptsBeforeDelayText { get; set; }

        string AttemptsBeforeQuestionText { get; set; }

        /// <summary>
        /// The question and answer texts have no attempts range of their own; the question's count
        /// is AttemptsBeforeQuestion with its Min and Max.
        /// </summary>
        string QuestionText { get; set; }

        string AnswerText { get; set; }

        string DelayAttemptsLabelText { get; set; }

        string CaptchaAttemptsLabelText { get; set; }

        string QuestionAttemptsLabelText { get; set; }

        decimal CaptchaAttemptsMax { get; set; }

        decimal CaptchaAttemptsMin { get; set; }

        decimal DelayAttemptsMax { get; set; }

        decimal DelayAttemptsMin { get; set; }

        decimal QuestionAttemptsMax { get; set; }

        decimal QuestionAttemptsMin { get; set; }
    }
}
