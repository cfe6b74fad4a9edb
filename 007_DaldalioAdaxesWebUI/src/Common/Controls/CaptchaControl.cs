/*
 * Renders a captcha block made of a title label, an image from the captcha handler with a refresh
 * link, an input box, a required-field validator and an error validator, each validator with a
 * callout. IsValid compares the typed text, ignoring case, with the text stored in session under a
 * fixed key, and removes that entry first, so each stored value can be checked only once.
 * OnPreRender clears the input and attaches a client script to the refresh link that reloads the
 * image under a random id. Hiding the control also disables the required validator, and
 * ShowInvalidCaptchaMessage turns on the wrong-captcha callout.
 */
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Implements Provide access to the one of the brute force protection methods
    /// </summary>
    /// <remarks>
    /// The class contains a image component which displays the image of a random text,
    /// a text editor component where the user have to enter text from the image,
    /// validator component for responding field cleaning and similar invalid input,
    /// and also validator component for responding the wrongly entered text
    /// </remarks>
    public class CaptchaControl : Panel, ICaptchaControl
    {
        private const string defaultCssClass = "captchaControl";
        private const string imagePnlCssClass = defaultCssClass + "-imagePnl";
        private const string imageCssClass = defaultCssClass + "-image";
        private const string linkButtonCssClass = defaultCssClass + "-linkBtn";
        private const string textBoxCssClass = defaultCssClass + "-textBox";

        private Label titleLabel;
        private Image img;
        private LinkButton refreshButton;
        private TextBox inputTextBox;
        private RequiredValidator validator;
        /// <summary>
        /// Within this class the only thing that sets this validator invalid is
        /// ShowInvalidCaptchaMessage, which makes its callout report a server-side mismatch that
        /// the required validator cannot catch.
        /// </summary>
        private ErrorInformValidator captchaInformValidator;

        #region ICaptchaControl members

        public string Title
        {
            get
            {
                // Child controls are built lazily in CreateChildControls, so without this call
                // titleLabel would still be null when Title is set early in the page life cycle.
                EnsureChildControls();
                return titleLabel.Text;
            }

            set
            {
                EnsureChildControls();
                titleLabel.Text = value;
            }
        }

        public ITextBox CaptchaTextBox
        {
            get
            {
                EnsureChildControls();
                return inputTextBox;
            }
        }

        public bool IsValid()
        {
            EnsureChildControls();
            var captchaTextInSession = Context.Session["AdaxesCaptchaTextKey"] as string;
            // The entry is removed before the comparison, so a second call in the same session
            // returns false until a new value is stored under the key.
            Context.Session.Remove("AdaxesCaptchaTextKey");
            // A missing or empty stored text always fails, so an empty or absent session value can
            // never be matched by an empty input.
            if (string.IsNullOrEmpty(captchaTextInSession))
            {
                return false;
            }

            // Ordinal, case-insensitive comparison: typed "ab3x" matches stored "AB3X", but any
            // difference in characters or length fails.
            return System.StringComparer.OrdinalIgnoreCase.Equals(inputTextBox.Text, captchaTextInSession);
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            titleLabel = new Label();
            Controls.Add(titleLabel);

            // ImagePnl
            Panel imagePnl = new Panel();
            imagePnl.ID = "ImagePnl";
            this.Controls.Add(imagePnl);

            imagePnl.CssClass = imagePnlCssClass;

            CaptchaConfigurationElement imageSettings = WebInterfaceSection.ReadOnlyInstance.CaptchaConfiguration;
            // A default-constructed element is used when the section has no captcha settings, so
            // the image height and width then come from that element's defaults.
            if (imageSettings == null)
            {
                imageSettings = new CaptchaConfigurationElement();
            }

            // CaptchaImage
            img = new Image();
            img.ID = "CaptchaImage";
            imagePnl.Controls.Add(img);
            // This base URL has no query string; the refresh script appends an id so the browser
            // requests a new image.
            img.ImageUrl = "~/AdaxesCaptcha.ashx";
            img.Height = imageSettings.CaptchaHeight;
            img.Width = imageSettings.CaptchaWidth;
            img.CssClass = imageCssClass;

            // RefreshButton
            refreshButton = new LinkButton();
            refreshButton.ID = "RefreshButton";
            imagePnl.Controls.Add(refreshButton);
            refreshButton.Text = global::Resources.Strings.Refresh;
            refreshButton.CssClass = linkButtonCssClass + " link";

            // inputTextBoxPnl
            Panel inputTextBoxPnl = new Panel();
            inputTextBoxPnl.ID = "inputTextBoxPnl";
            this.Controls.Add(inputTextBoxPnl);

            // InputTextBox
            inputTextBox = new TextBox();
            inputTextBox.ID = "CaptchaTB";
            // Browser autocomplete is turned off so the field is not offered earlier entries.
            inputTextBox.AutoCompleteEnabled = false;
            inputTextBoxPnl.Controls.Add(inputTextBox);
            inputTextBox.CssClass = "textBox " + textBoxCssClass;

            // Validator
            validator = new RequiredValidator();
            validator.ID = inputTextBox.ID + "captchaVal";
            validator.ControlToValidate = inputTextBox.ID;
            validator.Display = ValidatorDisplay.None;
            validator.SetFocusOnError = true;
            validator.ErrorMessage = global::Resources.Strings.CaptchaRValError;
            // Its ID is derived from the text box ID, so it stays unique when several of these
            // controls share a page.
            validator.PerformValidationOnlyOnSubmit = true;
            this.Controls.Add(validator);

            ValidatorCalloutExtender validator_ValidatorCalloutExtender = new ValidatorCalloutExtender();
            validator_ValidatorCalloutExtender.ID = validator.ID + "_Ex";
            validator_ValidatorCalloutExtender.TargetControlID = validator.ID;
            validator_ValidatorCalloutExtender.ErrorDescription = global::Resources.Strings.CaptchaRValErrorDescription;
            validator_ValidatorCalloutExtender.Position = BoxSide.Right;
            this.Controls.Add(validator_ValidatorCalloutExtender);

            captchaInformValidator = new ErrorInformValidator();
            captchaInformValidator.ID = inputTextBox.ID + "informVal";
            captchaInformValidator.ControlToValidate = inputTextBox.ID;
            captchaInformValidator.Display = ValidatorDisplay.None;
            captchaInformValidator.SetFocusOnError = false;
            captchaInformValidator.ErrorMessage = global::Resources.Strings.WrongCaptchaTitle;
            Controls.Add(captchaInformValidator);

            ValidatorCalloutExtender captchaInformValidator_ValidatorCalloutExtender = new ValidatorCalloutExtender();
            captchaInformValidator_ValidatorCalloutExtender.ID = captchaInformValidator.ID + "_Ex";
            captchaInformValidator_ValidatorCalloutExtender.TargetControlID = captchaInformValidator.ID;
            captchaInformValidator_ValidatorCalloutExtender.ErrorDescription = global::Resources.Strings.WrongCaptchaDescription;
            captchaInformValidator_ValidatorCalloutExtender.Position = BoxSide.Right;
            this.Controls.Add(captchaInformValidator_ValidatorCalloutExtender);
        }

        /// <summary>
        /// Updates the StringBuilder with the classes that are applied to the control when it is rendered.
        /// </summary>
        /// <param name="cssClassBuilder">The StringBuilder to update.</param>
        /// <exception cref="System.ArgumentNullException">The cssClassBuilder is null.</exception>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new System.ArgumentNullException("cssClassBuilder");
            }
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            EnsureChildControls();
            // The input is emptied on every render, so the user must type the text of the image
            // now shown, and the previous answer, already checked against a session entry that
            // IsValid removed, is not sent again.
            inputTextBox.Text = string.Empty;
            
            // Create the query function
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // The script is built on the server with the image's rendered client ID, because the
            // client ID is only known once the control is placed in the page.
            result.AppendFormat("var jCaptchaImgElement = $('#{0}');", img.ClientID);
            result.Append("var uuid = '';");
            result.Append("for (var i = 0; i < 32; i++)");
            // Produces 32 random hex digits, for example "3f0a…", so each refresh yields a
            // different image URL that is not served from the browser cache.
            result.Append("{ uuid += parseInt(Math.random() * 16).toString(16); }");
            
            // The ~ path is resolved for the client because the script sets src directly in the
            // browser.
            string captchaUrl = this.ResolveClientUrl("~/AdaxesCaptcha.ashx");

            result.AppendFormat("jCaptchaImgElement.attr('src', '{0}?id=' + uuid);", captchaUrl);
            // Returning false cancels the LinkButton's postback, so refreshing only reloads the
            // image and leaves the page state unchanged.
            result.Append("return false;");
            
            // Assign the script to the refresh button
            refreshButton.Attributes.Add("onclick", result.ToString());
            
            base.OnPreRender(e);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is visible.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Child controls are ensured first because validator exists only after
                // CreateChildControls.
                this.EnsureChildControls();
                // Disabling the required validator together with hiding the control keeps an
                // invisible captcha from blocking submission with a required-field error.
                validator.Enabled = value;
                base.Visible = value;
            }
        }

        #region ICaptchaControl Members

        /// <summary>
        /// Gets or sets the value of the ValidatorGroup property for validator
        /// </summary>
        public string ValidationGroup
        {
            get
            {
                EnsureChildControls();
                // The group is read from and written to the required validator only; the error
                // validator keeps its own group.
                return validator.ValidationGroup;
            }
            set
            {
                EnsureChildControls();
                validator.ValidationGroup = value;
            }
        }

        /// <summary>
        /// Shows the error message in case of invalid Captcha
        /// </summary>
        public void ShowInvalidCaptchaMessage()
        {
            EnsureChildControls();
            // Only the error validator is marked invalid; the session entry and input text are
            // untouched, and the callout appears on the next render.
            captchaInformValidator.IsValid = false;
        }

        #endregion
    }
}
