/*
 * Checks the brute-force-protection dialog's model and keeps its derived display values in step
 * with it. The constructor registers one validation callback per property name in the base class's
 * Rules, and subscribes to the model's PropertyChanged event. Each callback returns null when the
 * value is acceptable or its feature is switched off, and an error object otherwise. When any of
 * the three attempt counts changes, the presenter picks singular or plural label text for that
 * count and resets that count's input bounds. The parameterless UpdateModel does this for all
 * three counts at once.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.WinForms.Common.MVP;
using System;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection
{
    internal class Presenter : PresenterBase<ViewModel>
    {
        #region Constants
        /// <summary>
        /// Used only to match incoming property names against the scope strings, so a name
        /// differing just in letter case still triggers the update.
        /// </summary>
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// Captcha and question counts accept 0, while the delay count must be at least 1. All
        /// three share an upper limit of 255.
        /// </summary>
        private const int captchaAttemptsMin = 0;
        private const int captchaAttemptsMax = 255;
        private const int delayAttemptsMin = 1;
        private const int delayAttemptsMax = 255;
        private const int questionAttemptsMin = 0;
        private const int questionAttemptsMax = 255;
        /// <summary>
        /// Each scope is a property name taken from a property expression rather than written as a
        /// literal. The same strings key the validation rules and are compared with PropertyChanged
        /// names.
        /// </summary>
        private static readonly string isEnabledScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.IsEnabled);
        private static readonly string attemptsBeforeDelayScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.AttemptsBeforeDelay);
        private static readonly string attemptsBeforeCaptchaScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.AttemptsBeforeCaptcha);
        private static readonly string attemptsBeforeQuestionScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.AttemptsBeforeQuestion);
        private static readonly string questionTextScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.QuestionText);
        private static readonly string answerTextScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.AnswerText);
        /// <summary>
        /// Fallback bounds covering the whole int range, applied by the MinMax methods when a count
        /// lies outside its normal range.
        /// </summary>
        private static readonly decimal rangeMax = int.MaxValue;
        private static readonly decimal rangeMin = int.MinValue;
        #endregion Constants

        /// <summary>
        /// Filled once from resources in the constructor and reused by every label update.
        /// </summary>
        private string singularUnsucessfullLoginAttemptText;
        private string pluralUnsucessfullLoginAttemptsText;

        /// <summary>
        /// Text caching and rule registration both happen before the PropertyChanged subscription,
        /// so handler calls only ever see filled label texts.
        /// </summary>
        internal Presenter(ViewModel model)
            : base(model)
        {
            singularUnsucessfullLoginAttemptText = Resources.Strings.SingularUnsuccessfulLoginAttemptText;
            pluralUnsucessfullLoginAttemptsText = Resources.Strings.PluralUnsuccessfulLoginAttemptsText;
            Rules.Add(isEnabledScope, ValidateIsEnabled);
            Rules.Add(attemptsBeforeCaptchaScope, ValidateAttemptsBeforeCaptcha);
            Rules.Add(attemptsBeforeDelayScope, ValidateAttemptsBeforeDelay);
            Rules.Add(attemptsBeforeQuestionScope, ValidateAttemptsBeforeQuestion);
            Rules.Add(questionTextScope, ValidateQuestionText);
            Rules.Add(answerTextScope, ValidateAnswerText);
            // From here on, only changes to the three attempt-count properties cause work in the
            // handler. All other properties are ignored by it.
            Model.PropertyChanged += UpdateModel;
        }

        #region Validation

        /// <summary>
        /// Reports an error only when protection is on but none of the four measures (delay,
        /// captcha, question, generic error) is selected. For example, IsEnabled true with all four
        /// flags false yields the nothing-selected warning, and setting any one flag clears it.
        /// </summary>
        private IErrorInfo ValidateIsEnabled(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (Model.IsDelayEnabled)
            {
                return null;
            }
            if (Model.IsCaptchaEnabled)
            {
                return null;
            }
            if (Model.IsQuestionEnabled)
            {
                return null;
            }
            if (Model.IsGenericErrorEnabled)
            {
                return null;
            }
            IErrorInfo calculatedValue = ErrorInfo.CreateError(
              scope,
              Resources.Strings.WarningNothingSelectedCaption,
              Resources.Strings.WarningNothingSelectedText);
            return calculatedValue;
        }

        /// <summary>
        /// The question text is required only while protection and the question measure are both
        /// enabled. Any non-empty string passes, including whitespace.
        /// </summary>
        private IErrorInfo ValidateQuestionText(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (!Model.IsQuestionEnabled)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(Model.QuestionText))
            {
                return null;
            }
            IErrorInfo calculatedValue = ErrorInfo.CreateError(
              scope,
              Resources.Strings.WarningQuestionIsEmptyCaption,
              Resources.Strings.WarningQuestionIsEmptyText);
            return calculatedValue;
        }

        /// <summary>
        /// Fails on an empty answer. Otherwise it asks TextBoxWithValueRef for the position of the
        /// first faulty value reference in the answer text.
        /// </summary>
        private IErrorInfo ValidateAnswerText(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (!Model.IsQuestionEnabled)
            {
                return null;
            }
            if (string.IsNullOrEmpty(Model.AnswerText))
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.WarningAnswerTemplateIsEmptyCaption,
                  Resources.Strings.WarningAnswerTemplateIsEmptyText);
                return calculatedValue;
            }
            // A return of -1 means no faulty reference was found. Any other value is passed into a
            // TextboxErrorInfo, so the error carries that position.
            var errorPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(Model.AnswerText);
            if (-1 == errorPos)
            {
                return null;
            }
            var errorInfo = TextboxErrorInfo.CreateError(
                scope,
                Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.InvalidValueRefTitle,
                Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.InvalidValueRefText,
                errorPos);
            return errorInfo;
        }

        /// <summary>
        /// Applies only while protection and delay are enabled. It then accepts 1 through 255: 0
        /// fails, 1 and 255 pass, 256 fails.
        /// </summary>
        private IErrorInfo ValidateAttemptsBeforeDelay(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (!Model.IsDelayEnabled)
            {
                return null;
            }
            // Checks the raw text rather than the number, so an empty input field is rejected
            // whatever AttemptsBeforeDelay holds. All three failure cases produce the same range
            // message.
            if (string.IsNullOrEmpty(Model.AttemptsBeforeDelayText))
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeDelay < delayAttemptsMin)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeDelay > delayAttemptsMax)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            return null;
        }

        /// <summary>
        /// Same pattern as the delay check, but gated on the question measure and with a lower
        /// limit of 0. The range is 0 through 255.
        /// </summary>
        private IErrorInfo ValidateAttemptsBeforeQuestion(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (!Model.IsQuestionEnabled)
            {
                return null;
            }
            if (string.IsNullOrEmpty(Model.AttemptsBeforeQuestionText))
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeQuestion < questionAttemptsMin)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeQuestion > questionAttemptsMax)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            return null;
        }

        /// <summary>
        /// Same pattern again, gated on the captcha measure, with the range 0 through 255.
        /// </summary>
        private IErrorInfo ValidateAttemptsBeforeCaptcha(string scope)
        {
            if (null == Model)
            {
                return null;
            }
            if (!Model.IsEnabled)
            {
                return null;
            }
            if (!Model.IsCaptchaEnabled)
            {
                return null;
            }
            if (string.IsNullOrEmpty(Model.AttemptsBeforeCaptchaText))
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeCaptcha < captchaAttemptsMin)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            if (Model.AttemptsBeforeCaptcha > captchaAttemptsMax)
            {
                IErrorInfo calculatedValue = ErrorInfo.CreateError(
                  scope,
                  Resources.Strings.InvalidValueCaption,
                  Resources.Strings.WarningValueNotInRangeText);
                return calculatedValue;
            }
            return null;
        }
        #endregion Validation

        #region Update Model
        /// <summary>
        /// Only a count of exactly 1 gets the singular text. Every other value gets the plural,
        /// including 0 and out-of-range values.
        /// </summary>
        private void UpdateCaptchaAttemptsLabel()
        {
            if (null == Model)
            {
                return;
            }
            if (Model.AttemptsBeforeCaptcha == 1)
            {
                Model.CaptchaAttemptsLabelText = singularUnsucessfullLoginAttemptText;
            }
            else
            {
                Model.CaptchaAttemptsLabelText = pluralUnsucessfullLoginAttemptsText;
            }
        }

        private void UpdateDelayAttemptsLabel()
        {
            if (null == Model)
            {
                return;
            }
            if (Model.AttemptsBeforeDelay == 1)
            {
                Model.DelayAttemptsLabelText = singularUnsucessfullLoginAttemptText;
            }
            else
            {
                Model.DelayAttemptsLabelText = pluralUnsucessfullLoginAttemptsText;
            }
        }

        private void UpdateQuestionAttemptsLabel()
        {
            if (null == Model)
            {
                return;
            }
            if (Model.AttemptsBeforeQuestion == 1)
            {
                Model.QuestionAttemptsLabelText = singularUnsucessfullLoginAttemptText;
            }
            else
            {
                Model.QuestionAttemptsLabelText = pluralUnsucessfullLoginAttemptsText;
            }
        }

        /// <summary>
        /// When the count is inside 0..255, the bounds are set to that range. When it is outside,
        /// the bounds become the full int range instead. For example, 300 leads to bounds of
        /// int.MinValue..int.MaxValue, and the captcha validation rule still reports the value.
        /// </summary>
        private void UpdateCaptchaAttemptsMinMax()
        {
            if (Model.AttemptsBeforeCaptcha < captchaAttemptsMin ||
                Model.AttemptsBeforeCaptcha > captchaAttemptsMax)
            {
                // The int limits are converted to decimal through rangeMax and rangeMin.
                Model.CaptchaAttemptsMax = rangeMax;
                Model.CaptchaAttemptsMin = rangeMin;
            }
            else
            {
                Model.CaptchaAttemptsMax = captchaAttemptsMax;
                Model.CaptchaAttemptsMin = captchaAttemptsMin;
            }
        }

        /// <summary>
        /// The lower limit here is 1, so a delay count of 0 already switches to the full int range.
        /// Any count from 1 to 255 restores bounds of 1..255.
        /// </summary>
        private void UpdateDelayAttemptsMinMax()
        {
            if (Model.AttemptsBeforeDelay < delayAttemptsMin ||
                Model.AttemptsBeforeDelay > delayAttemptsMax)
            {
                Model.DelayAttemptsMax = rangeMax;
                Model.DelayAttemptsMin = rangeMin;
            }
            else
            {
                Model.DelayAttemptsMax = delayAttemptsMax;
                Model.DelayAttemptsMin = delayAttemptsMin;
            }
        }

        /// <summary>
        /// Mirrors the captcha version with the question limits, 0..255.
        /// </summary>
        private void UpdateQuestionAttemptsMinMax()
        {
            if (Model.AttemptsBeforeQuestion < questionAttemptsMin ||
                Model.AttemptsBeforeQuestion > questionAttemptsMax)
            {
                Model.QuestionAttemptsMax = rangeMax;
                Model.QuestionAttemptsMin = rangeMin;
            }
            else
            {
                Model.QuestionAttemptsMax = questionAttemptsMax;
                Model.QuestionAttemptsMin = questionAttemptsMin;
            }
        }
        #endregion Update Model
        /// <summary>
        /// Refreshes every derived value at once. The event handler below only reacts to single
        /// property changes, so this covers state the model already held before any change was
        /// raised.
        /// </summary>
        internal void UpdateModel()
        {
            UpdateCaptchaAttemptsLabel();
            UpdateDelayAttemptsLabel();
            UpdateQuestionAttemptsLabel();
            UpdateCaptchaAttemptsMinMax();
            UpdateDelayAttemptsMinMax();
            UpdateQuestionAttemptsMinMax();
        }

        /// <summary>
        /// Each branch updates the label first and then the bounds for one count, and returns at
        /// the first match. Properties the presenter writes itself, such as label texts and bounds,
        /// match none of the three names and fall through with no further work.
        /// </summary>
        internal void UpdateModel(object sender, PropertyChangedEventArgs e)
        {
            // If PropertyName is null, each Equals comparison returns false and nothing happens.
            string scope = e.PropertyName;
            if (attemptsBeforeCaptchaScope.Equals(scope, oic))
            {
                UpdateCaptchaAttemptsLabel();

                UpdateCaptchaAttemptsMinMax();

                return;
            }
            if (attemptsBeforeDelayScope.Equals(scope, oic))
            {
                UpdateDelayAttemptsLabel();

                UpdateDelayAttemptsMinMax();

                return;
            }
            if (attemptsBeforeQuestionScope.Equals(scope, oic))
            {
                UpdateQuestionAttemptsLabel();

                UpdateQuestionAttemptsMinMax();

                return;
            }
        }
    }
}
