using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.BruteForceProtection;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection
{
	/// <summary>
	/// Panel that shows a captcha and/or a security question once the failure count reaches the
	/// configured thresholds, and delays responses. The control hides itself when neither element
	/// is shown.
	/// </summary>
	public class BruteForceProtectionControl : Panel, IBruteForceProtectionControl
	{
		/// <summary>
		/// State of need to write information about credentials after the maximum 
		/// number of cached requests is exceeded.
		/// </summary>
		private const int CacheLimitNormal = 0, CacheLimitExceeded = 1;

		private CaptchaControl captcha;
		private Panel securityQuestionPanel;
		private Label securityQuestionLabel;
		private string securityAnswerTemplate;
		private TextBox userAnswerTextBox;
		private BruteForceAttemptsCache attemptsCache;
		private System.Threading.Timer delayResponseTimer;
		private int attemptCounter;
		private ErrorInformValidator securityQuestionInformValidator;
		/// <summary>
		/// Static and shared by every request in the application domain, so the cache-overflow
		/// warning is logged once per transition from normal to exceeded, not on every page.
		/// </summary>
		private static int cacheLimitState = CacheLimitNormal;
		private const string defaultCssClass = "bruteForceProtectionCtrl";
		private const string protectionElementPanelCssClass = defaultCssClass + "-elementPnl";
		private const string securityQuestionLabelCssClass = defaultCssClass + "-questionLabel";

		#region IBruteForceProtectionControl Members

		/// <param name="configElement">
		/// BruteForceProtectionElement object corresponding to noded BruteForceProtection 
		/// from Adaxes web interface configuration file
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// if the configElement is null
		/// </exception>
		public void Configure(BruteForceProtectionElement configElement)
		{
			if (configElement == null)
				throw new ArgumentNullException("configElement");

			// When protection is disabled nothing is set, so every feature keeps its ViewState
			// default of false and the control never shows itself.
			if (configElement.Enabled)
			{
				DelayResponseEnabled = configElement.DelayResponseInfo.Enabled;
				AttemptCountForDelayResponse = configElement.DelayResponseInfo.AttemptCount;
				CaptchaEnabled = configElement.CaptchaInfo.Enabled;
				AttemptCountForCaptcha = configElement.CaptchaInfo.AttemptCount;
				SecurityQuestionEnabled = configElement.SecurityQuestionInfo.Enabled;
				AttemptCountForSecurityQuestion = configElement.SecurityQuestionInfo.AttemptCount;
				Question = ConfigurationHelper.GetResourceString(configElement.SecurityQuestionInfo.Question);
				securityAnswerTemplate = configElement.SecurityQuestionInfo.Answer;
			}
		}

		/// <param name="username">Username to validate</param>
		/// <param name="password">Password to validate</param>
		/// <param name="client">IBruteForceProtectionValidator implementation object</param>
		/// <exception cref="ValidationIncompleteException">
		/// If it is necessary to enter the arguments to check
		/// </exception>
		/// <exception cref="InvalidCaptchaException">If captcha input incorrect</exception>
		/// <remarks>
		/// It is necessary to check for doing someone exception in Validate method
		/// on IBruteForceProtectionValidator.
		/// </remarks>
		public void Validate(string username, string password, IBruteForceProtectionValidator client)
		{
			if (client == null)
				throw new ArgumentNullException("client");

			EnsureChildControls();

			// Read before validation so the failure recorded in the cache carries the client
			// address used for the overflow warning.
			string userHostAddress = Context.Request.UserHostAddress;

			// Visibility is captured before the counter is refreshed; only elements the user
			// already saw are checked below.
			bool oldCaptchaVisibility = IsCaptchaVisible();
			bool oldSecurityQuestionVisibility = IsSecurityQuestionVisible();

			// Get the current count of attempts
			int loginPasswordCount = Math.Max(
				AttemptsCache.GetAttemptCount(username),
				AttemptsCache.GetAttemptCount(BuildHashedPassword(password))
			);

			// Takes the larger of the page's own counter and the cache counts, so clearing one
			// source cannot lower the threshold. For example, a page counter of 2 and a cache
			// count of 5 give 5.
			attemptCounter = Math.Max(attemptCounter, loginPasswordCount);


			// Controls visibility was updated because number of attempts has been increased
			// It means that state of the web page was changed
			// The method must provide user to check control new controls
			bool newCaptchaVisibility = IsCaptchaVisible();
			bool newSecurityQuestionVisibility = IsSecurityQuestionVisible();

			// To check control must have Visible property as true
			if (!oldCaptchaVisibility && newCaptchaVisibility ||
				!oldSecurityQuestionVisibility && newSecurityQuestionVisibility)
				throw new ValidationIncompleteException();

			// The captcha is checked only if it was shown before this request, so a user is never
			// failed on an input they could not have seen.
			if (oldCaptchaVisibility && !captcha.IsValid())
			{
				captcha.ShowInvalidCaptchaMessage();
				// A wrong captcha counts as a failed attempt, so guessing captchas still raises
				// the count.
				IncrementCounter(username, password, userHostAddress);
				throw new InvalidCaptchaException(global::Resources.Strings.CaptchaError);
			}

			// Null tells the client that no security answer is required.
			SecurityQuestionOptions securityQuestionOptions = null;
			if (oldSecurityQuestionVisibility)
			{
				securityQuestionOptions = new SecurityQuestionOptions(
					SecurityAnswerTemplate, userAnswerTextBox.Text);
			}

			try
			{
				client.Validate(username, password, securityQuestionOptions, 
					HttpContextImpl.GetCurrent(Context));
			}
			catch (Adsi.Exceptions.InvalidSecurityAnswerException)
			{
				// Marks the answer box invalid so its callout shows the wrong-answer message on
				// the next render.
				securityQuestionInformValidator.IsValid = false;
				IncrementCounter(username, password, userHostAddress);
				throw;
			}
			catch (Exception)
			{
				// Any failure from the client, not only bad credentials, raises the counters
				// before the exception is passed on.
				IncrementCounter(username, password, userHostAddress);
				throw;
			}

			// Reached only when the client accepted the credentials; clears both the user and the
			// password counts.
			ResetCounter(username, password);
		}

		#endregion

		public bool DelayResponseEnabled
		{
			get { return ViewState.GetValue("delayResponseEnabled", false); }
			set { ViewState.SetValue("delayResponseEnabled", value); }
		}

		public bool CaptchaEnabled
		{
			get { return ViewState.GetValue("captchaEnabled", false); }
			set { ViewState.SetValue("captchaEnabled", value); }
		}

		public bool SecurityQuestionEnabled
		{
			get { return ViewState.GetValue("securityQuestionEnabled", false); }
			set { ViewState.SetValue("securityQuestionEnabled", value); }
		}

		public int AttemptCountForDelayResponse
		{
			get { return ViewState.GetValue("attemptCountForDelayResponse", 0); }
			set { ViewState.SetValue("attemptCountForDelayResponse", value); }
		}

		public int AttemptCountForCaptcha
		{
			get { return ViewState.GetValue("attemptCountForCaptcha", 0); }
			set { ViewState.SetValue("attemptCountForCaptcha", value); }
		}

		public int AttemptCountForSecurityQuestion
		{
			get { return ViewState.GetValue("attemptCountForSecurityQuestion", 0); }
			set { ViewState.SetValue("attemptCountForSecurityQuestion", value); }
		}

		/// <summary>
		/// Stored in the label text, so the question survives postbacks only through the label's
		/// own ViewState.
		/// </summary>
		public string Question
		{
			get
			{
				EnsureChildControls();
				return securityQuestionLabel.Text;
			}
			set
			{
				EnsureChildControls();
				securityQuestionLabel.Text = value;
			}
		}

		/// <summary>
		/// Not kept in ViewState, so it is empty after a postback unless Configure runs again on
		/// that request.
		/// </summary>
		public string SecurityAnswerTemplate
		{
			get { return securityAnswerTemplate; }
			set { securityAnswerTemplate = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Control state keeps attemptCounter across postbacks even when ViewState is disabled.
			Page.RegisterRequiresControlState(this);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Every page load goes through the async handler, so the cache check and any delay
			// happen before the response is sent.
			Page.AddOnPreRenderCompleteAsync(
				BeginAsyncRequestEventHandler,
				EndAsyncRequestEventHandler
			);
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				// Matches the two shapes written by SaveControlState: a Pair when the base had
				// state, otherwise a bare counter.
				Pair state = savedState as Pair;
				if (state != null)
				{
					base.LoadControlState(state.First);
					attemptCounter = (int) state.Second;
				}
				else
				{
					attemptCounter = (int) savedState;
				}
			}
		}

		protected override object SaveControlState()
		{
			object state = base.SaveControlState();
			if (state != null)
			{
				return new Pair(state, attemptCounter);
			}
			else
			{
				return attemptCounter;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Controls.Add(new LiteralControl(string.Format("<h1>{0}</h1>", 
				global::Resources.Strings.BruteForceProtectionTitle)));

			Panel bruteForceProtectionPnl = new Panel();
			bruteForceProtectionPnl.ID = "BruteForceProtectionPnl";
			this.Controls.Add(bruteForceProtectionPnl);

			bruteForceProtectionPnl.CssClass = "pane defaultPane form-section";

			// Controls, which are responsible for themselv visibility:
			// bruteForceProtectionElementPnl is always visible by its content visibility
			// The CaptchaCtrl visibility depends on Captcha enability and attempt count options
			// The securityQuestionPnl visibility depends on SecurityQuestion enability and attempt count options
			Panel bruteForceProtectionElementPnl = new Panel();
			bruteForceProtectionElementPnl.ID = "BruteForceProtectionElementPnl";
			bruteForceProtectionPnl.Controls.Add(bruteForceProtectionElementPnl);
			bruteForceProtectionElementPnl.CssClass = protectionElementPanelCssClass;

			captcha = new CaptchaControl();
			captcha.ID = "CaptchaCtrl";
			bruteForceProtectionElementPnl.Controls.Add( captcha );

			captcha.Title = global::Resources.Strings.CaptchaDescription;
			// Starts hidden; OnPreRender sets the real visibility from the counter.
			captcha.Visible = false;

			securityQuestionPanel = new Panel();
			securityQuestionPanel.ID = "QuestionPnl";
			bruteForceProtectionElementPnl.Controls.Add(securityQuestionPanel);

			securityQuestionPanel.Visible = false;
			Panel securityQuestionLabelPnl = new Panel();
			securityQuestionPanel.Controls.Add(securityQuestionLabelPnl);

			securityQuestionLabel = new Label();
			securityQuestionLabel.ID = "QuestionLabel";
			securityQuestionLabelPnl.Controls.Add(securityQuestionLabel);
			securityQuestionLabel.CssClass = securityQuestionLabelCssClass;

			userAnswerTextBox = new TextBox();
			userAnswerTextBox.ID = "AnswerTB";
			securityQuestionPanel.Controls.Add(userAnswerTextBox);
			userAnswerTextBox.CssClass = "textBox";

			securityQuestionInformValidator = new ErrorInformValidator();
			securityQuestionInformValidator.ID = userAnswerTextBox.ID + "informVal";
			securityQuestionInformValidator.ControlToValidate = userAnswerTextBox.ID;
			securityQuestionInformValidator.Display = ValidatorDisplay.None;
			securityQuestionInformValidator.SetFocusOnError = false;
			securityQuestionInformValidator.ErrorMessage = global::Resources.Strings.SecurityQuestionWrongAnswerTitle;
			Controls.Add(securityQuestionInformValidator);

			ValidatorCalloutExtender securityQuestionInformValidator_ValidatorCalloutExtender = new ValidatorCalloutExtender();
			securityQuestionInformValidator_ValidatorCalloutExtender.ID = securityQuestionInformValidator.ID + "_Ex";
			securityQuestionInformValidator_ValidatorCalloutExtender.TargetControlID = securityQuestionInformValidator.ID;
			securityQuestionInformValidator_ValidatorCalloutExtender.ErrorDescription = global::Resources.Strings.SecurityQuestionWrongAnswerDescription;
			securityQuestionInformValidator_ValidatorCalloutExtender.Position = BoxSide.Right;
			Controls.Add(securityQuestionInformValidator_ValidatorCalloutExtender);
		}

		/// <summary>
		/// Updates the StringBuilder with the classes that are applied to the control when it is rendered.
		/// </summary>
		/// <param name="cssClassBuilder">The StringBuilder to update.</param>
		/// <exception cref="ArgumentNullException">The cssClassBuilder is null.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void OnPreRender(EventArgs e)
		{
			captcha.Visible = IsCaptchaVisible();
			securityQuestionPanel.Visible = IsSecurityQuestionVisible();

			// The whole panel renders only when at least one element is shown.
			Visible = captcha.Visible || securityQuestionPanel.Visible;

			base.OnPreRender(e);
		}

		#region IProtectionControl Members

		public string ValidationGroup
		{
			get
			{
				EnsureChildControls();
				return captcha.ValidationGroup;
			}
			set
			{
				EnsureChildControls();
				captcha.ValidationGroup = value;
			}
		}

		#endregion

		private BruteForceAttemptsCache AttemptsCache
		{
			get
			{
				if (attemptsCache == null)
				{
					attemptsCache = BruteForceAttemptsCache.Instance;
				}

				return attemptsCache;
			}
		}

		private bool IsCaptchaVisible()
		{
			// A threshold of 0 shows the captcha from the first attempt whenever it is enabled.
			return CaptchaEnabled && attemptCounter >= AttemptCountForCaptcha;
		}

		private bool IsSecurityQuestionVisible()
		{
			return SecurityQuestionEnabled && attemptCounter >= AttemptCountForSecurityQuestion;
		}

		private bool IsResponseDelayed()
		{
			return DelayResponseEnabled && attemptCounter >= AttemptCountForDelayResponse;
		}

		private void IncrementCounter(string username, string password, string userHostAddress)
		{
			// Increment both counters anyway because one of them can not support true value of attempt count
			AttemptsCache.IncrementCounter(username, BuildHashedPassword(password), userHostAddress);

			// Get new local counter
			int loginPasswordCount = Math.Max(
				AttemptsCache.GetAttemptCount(username), 
				AttemptsCache.GetAttemptCount(BuildHashedPassword(password))
			);

			// If local counter equals or less than the current interface counter, we increments it manualy
			// If not the new interface counter will be equal to the new local counter
			if (attemptCounter >= loginPasswordCount)
			{
				// If the cache lags behind the page counter, the page still advances by one so the
				// thresholds keep moving.
				attemptCounter++;
			}
			else
			{
				attemptCounter = loginPasswordCount;
			}
		}

		private void ResetCounter(string username, string password)
		{
			AttemptsCache.ResetCounter(username, BuildHashedPassword(password));
			attemptCounter = 0;
		}

		#region Asynchronous operations

		private IAsyncResult BeginAsyncRequestEventHandler(
			object sender, EventArgs args, AsyncCallback callback, object extraData)
		{
			// Reads the cache on every request; only a change to exceeded, seen through the atomic
			// exchange, writes the log entry.
			int limitState = AttemptsCache.WarningLimitExceeded()
				? CacheLimitExceeded : CacheLimitNormal;

			int oldState = Interlocked.Exchange(ref cacheLimitState, limitState);
			if ((limitState != oldState) && (limitState == CacheLimitExceeded))
			{
				string[] maxAttemptAddresses = AttemptsCache.GetMaxAttemptAddresses();

				StringBuilder messageBuilder = new StringBuilder();
				string serverName = this.Context.Request.PhysicalApplicationPath;
				// Takes the application folder name, for example "C:\\sites\\Portal\\" becomes
				// "Portal", to name the server in the warning.
				string serverName2 = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(serverName));
				messageBuilder.AppendLine(string.Format(
					global::Resources.Strings.BruteForceAttackLogMessage, serverName2
					));
				foreach (string s in maxAttemptAddresses)
				{
					messageBuilder.AppendLine(s);
				}

				Logger.Log(MessageType.Warning, messageBuilder.ToString());
			}



			AsyncResultNoResult asyncResult = new AsyncResultNoResult(callback, extraData);

			// We should send a response immediately unless delay time is set
			// It is unsafe (for performance) to get delayResponseStageMinAttempt property
			// from web configuration file every time the method is called
			// Therefore we keep it in the field, but it should always be equal to web configuration
			if (IsResponseDelayed() || cacheLimitState == CacheLimitExceeded)
			{
				// Seeded from the clock milliseconds, so instances created in the same millisecond
				// share the same sequence; the delay is 500 to 999 ms.
				Random rand = new Random(DateTime.Now.Millisecond);
				// A period of 0 fires the timer once; the timer completes the async step on a
				// thread-pool thread.
				delayResponseTimer = new System.Threading.Timer(DelayResponce, asyncResult, rand.Next(500, 1000), 0);
			}
			else
			{
				// Completed synchronously, so the page goes on without waiting.
				asyncResult.SetAsCompleted(null, true);
			}
			return asyncResult;
		}

		private void EndAsyncRequestEventHandler(IAsyncResult asyncResult)
		{
			// Null when no delay was scheduled.
			if (delayResponseTimer != null)
			{
				delayResponseTimer.Dispose();
			}
		}

		private void DelayResponce(object asyncResult)
		{
			((AsyncResultNoResult) asyncResult).SetAsCompleted(null, false);
		}

		#endregion

		private static string BuildHashedPassword(string password)
		{
			// Only the hash is passed to the cache as a counter key; invariant formatting keeps
			// the key the same across cultures.
			return Fnv64.GetHash(password).ToString(CultureInfo.InvariantCulture);
		}
	}
}
