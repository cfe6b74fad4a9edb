/*
 * Holds the state of the brute force protection dialog for the view layer: on/off flags for the
 * feature and for its delay, captcha, question and generic-error measures, attempt counts for
 * three of the measures, the question and answer, and label texts. Thirteen properties keep a
 * private backing field and route writes through the inherited Set helper along with a static,
 * pre-built PropertyChangedEventArgs. The attempt-text strings and the six minimum/maximum values
 * are plain auto-properties that raise no change event.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection
{
    /// <summary>
    /// The brute force protection configuration dialog view model.
    /// </summary>
    internal class ViewModel : ViewModelBase, IViewModel
    {
        #region Fields

        /// <summary>
        /// Backing fields for the notifying properties; each is read only through its property
        /// getter and written only through that property's Set call, so the matching change args
        /// below fire on writes.
        /// </summary>
        private bool isEnabled;
        private bool isDelayEnabled;
        private bool isCaptchaEnabled;
        private bool isQuestionEnabled;
        private bool isGenericErrorEnabled;
        /// <summary>
        /// Attempt counts use decimal rather than int, matching the decimal bounds declared at the
        /// end of the class.
        /// </summary>
        private decimal attemptsBeforeDelay;
        private decimal attemptsBeforeCaptcha;
        private decimal attemptsBeforeQuestion;
        private string questionText;
        private string answerText;
        private string delayAttemptsLabelText;
        private string captchaAttemptsLabelText;
        private string questionAttemptsLabelText;

        #endregion fields

        #region Property-change args

        /// <summary>
        /// Built once per type from a lambda naming the interface property, so the event args are
        /// shared by every instance instead of being allocated on each property change. If a
        /// property is renamed, the lambda follows the rename and keeps the notified name in step.
        /// </summary>
        private static readonly PropertyChangedEventArgs isEnabledChangedArgs = CreateArgs<IViewModel>(m => m.IsEnabled);
        private static readonly PropertyChangedEventArgs isDelayEnabledChangedArgs = CreateArgs<IViewModel>(m => m.IsDelayEnabled);
        private static readonly PropertyChangedEventArgs isCaptchaEnabledChangedArgs = CreateArgs<IViewModel>(m => m.IsCaptchaEnabled);
        private static readonly PropertyChangedEventArgs isQuestionEnabledChangedArgs = CreateArgs<IViewModel>(m => m.IsQuestionEnabled);
        private static readonly PropertyChangedEventArgs isGenericErrorEnabledChangedArgs = CreateArgs<IViewModel>(m => m.IsGenericErrorEnabled);

        private static readonly PropertyChangedEventArgs attemptsBeforeDelayChangedArgs = CreateArgs<IViewModel>(m => m.AttemptsBeforeDelay);
        private static readonly PropertyChangedEventArgs attemptsBeforeCaptchaChangedArgs = CreateArgs<IViewModel>(m => m.AttemptsBeforeCaptcha);
        private static readonly PropertyChangedEventArgs attemptsBeforeQuestionChangedArgs = CreateArgs<IViewModel>(m => m.AttemptsBeforeQuestion);
        private static readonly PropertyChangedEventArgs questionTextChangedArgs = CreateArgs<IViewModel>(m => m.QuestionText);
        private static readonly PropertyChangedEventArgs answerTextChangedArgs = CreateArgs<IViewModel>(m => m.AnswerText);

        private static readonly PropertyChangedEventArgs delayAttemptsLabelTextChangedArgs = CreateArgs<IViewModel>(m => m.DelayAttemptsLabelText);
        private static readonly PropertyChangedEventArgs captchaAttemptsLabelTextChangedArgs = CreateArgs<IViewModel>(m => m.CaptchaAttemptsLabelText);
        private static readonly PropertyChangedEventArgs questionAttemptsLabelTextChangedArgs = CreateArgs<IViewModel>(m => m.QuestionAttemptsLabelText);

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get { return isEnabled; }
            // Passes the field by reference so the base class's Set can write the new value into
            // it directly, together with the cached args for this property.
            set { Set(ref isEnabled, value, isEnabledChangedArgs); }
        }

        public bool IsDelayEnabled
        {
            get { return isDelayEnabled; }
            set { Set(ref isDelayEnabled, value, isDelayEnabledChangedArgs); }
        }

        public bool IsCaptchaEnabled
        {
            get { return isCaptchaEnabled; }
            set { Set(ref isCaptchaEnabled, value, isCaptchaEnabledChangedArgs); }
        }

        public bool IsQuestionEnabled
        {
            get { return isQuestionEnabled; }
            set { Set(ref isQuestionEnabled, value, isQuestionEnabledChangedArgs); }
        }

        public bool IsGenericErrorEnabled
        {
            get { return isGenericErrorEnabled; }
            set { Set(ref isGenericErrorEnabled, value, isGenericErrorEnabledChangedArgs); }
        }

        public decimal AttemptsBeforeDelay
        {
            get { return attemptsBeforeDelay; }
            set { Set(ref attemptsBeforeDelay, value, attemptsBeforeDelayChangedArgs); }
        }

        /// <summary>
        /// Unlike AttemptsBeforeDelay, this string has no backing field and no change args, so
        /// assigning it after the view has read it sends no notification.
        /// </summary>
        public string AttemptsBeforeDelayText { get; set; }

        public decimal AttemptsBeforeCaptcha
        {
            get { return attemptsBeforeCaptcha; }
            set { Set(ref attemptsBeforeCaptcha, value, attemptsBeforeCaptchaChangedArgs); }
        }

        public string AttemptsBeforeCaptchaText { get; set; }

        public decimal AttemptsBeforeQuestion
        {
            get { return attemptsBeforeQuestion; }
            set { Set(ref attemptsBeforeQuestion, value, attemptsBeforeQuestionChangedArgs); }
        }

        public string AttemptsBeforeQuestionText { get; set; }

        public string QuestionText
        {
            get { return questionText; }
            set { Set(ref questionText, value, questionTextChangedArgs); }
        }

        public string AnswerText
        {
            get { return answerText; }
            set { Set(ref answerText, value, answerTextChangedArgs); }
        }

        /// <summary>
        /// Label texts are notifying properties, so they can be reassigned at run time and the
        /// change is announced like any other setting.
        /// </summary>
        public string DelayAttemptsLabelText
        {
            get { return delayAttemptsLabelText; }
            set { Set(ref delayAttemptsLabelText, value, delayAttemptsLabelTextChangedArgs); }
        }

        public string CaptchaAttemptsLabelText
        {
            get { return captchaAttemptsLabelText; }
            set { Set(ref captchaAttemptsLabelText, value, captchaAttemptsLabelTextChangedArgs); }
        }

        public string QuestionAttemptsLabelText
        {
            get { return questionAttemptsLabelText; }
            set { Set(ref questionAttemptsLabelText, value, questionAttemptsLabelTextChangedArgs); }
        }

        /// <summary>
        /// The six bounds are plain auto-properties with no notification, so a value assigned after
        /// the view has read it is not signalled.
        /// </summary>
        public decimal CaptchaAttemptsMax { get; set; }

        public decimal CaptchaAttemptsMin { get; set; }

        public decimal DelayAttemptsMax { get; set; }

        public decimal DelayAttemptsMin { get; set; }

        public decimal QuestionAttemptsMax { get; set; }

        public decimal QuestionAttemptsMin { get; set; }

        #endregion
    }
}
