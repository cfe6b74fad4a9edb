/*
 * Renders the header of a person object in the directory view: photo, name, contact details and a
 * strip of account actions such as enable, disable, unlock, change and reset password. A
 * PersonHeaderPresenter created in CreatePresenter fills the header through the IPersonHeader
 * members: it sets the contact properties, calls DataBindPhotoInfo, and calls the Display methods
 * to reveal each action panel. The photo editing controls are built at run time and kept in
 * private fields, which OnPreRender, the client script and SaveButton_Click all read. Button
 * clicks are wired in OnInit and passed back to the presenter, and in OnPreRender the visible
 * panels get their final classes, enable states and script.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;
using UrlBuilder = Daldalio.Adaxes.Web.Utils.UrlBuilder;
using CompareValidator = Daldalio.Adaxes.Web.UI.Controls.CompareValidator;
using Res_Str = Resources.Strings;
using Res_MDT = Resources.ManageDirectoryStrings;
using Res_AOT = Resources.AccountOptionsStrings;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    public class PersonHeader :
        DirectoryObjectHeader<IPersonHeader>,
        IPersonHeader
    {
        /// <summary>
        /// Pixel size of the photo box. OnInit applies it to UserPhotoPanel, and
        /// CreatePhotoControls shows the same numbers in the size hint.
        /// </summary>
        private const int photoWidth = 80;
        private const int photoHeight = 80;

        /// <summary>
        /// Dynamically created photo controls. The radio buttons stay null unless a photo already
        /// exists, and all of them stay null until DataBindPhotoInfo runs.
        /// </summary>
        private RadioButton setNewPhotoRadioButton;
        private RadioButton deletePhotoRadioButton;
        private FileUpload photoFileUpload;
        private RequiredValidator photoRequiredValidator;
        private RegExpValidator photoRegExpValidator;

        protected PanelWithoutID UserPhotoPanel;
        protected Image DisabledOverlayImg;
        protected PanelWithoutID ChangePhotoPanel;
        protected RollupButton ChangePhotoButton;
        protected LabelWithoutID NameLabel;
        protected ObjectActionsLinks ALinks;
        protected PanelWithoutID FirstColumnPanel;
        protected PanelWithoutID MailPanel;
        protected Image MailIcon;
        protected HyperLink MailLink;
        protected PanelWithoutID PositionPanel;
        protected LabelWithoutID PositionLabel;
        protected PanelWithoutID CityPanel;
        protected LabelWithoutID CityLabel;
        protected PanelWithoutID SecondColumnPanel;
        protected HtmlTableRow WorkPhoneRow;
        protected LabelWithoutID WorkPhoneLabel;
        protected HtmlTableRow MobilePhoneRow;
        protected LabelWithoutID MobileLabel;
        protected HtmlTableRow FaxRow;
        protected LabelWithoutID FaxLabel;
        protected PanelWithoutID AccountActionsPanel;
        protected HtmlGenericControl AdvancedPanel;
        protected HyperLink AdvancedLink;
        protected HtmlGenericControl DisableAccountPanel;
        protected LinkButton DisableAccountButton;
        protected HtmlGenericControl EnableAccountPanel;
        protected LinkButton EnableAccountButton;
        protected HtmlGenericControl UnlockAccountPanel;
        protected LinkButton UnlockAccountButton;
        protected HtmlGenericControl ChangePasswordPanel;
        protected RollupButton ChangePwdButton;
        protected HtmlGenericControl ResetPasswordPanel;
        protected RollupButton ResetPwdButton;

        #region  ViewState

        #endregion ViewState

        #region  Properties

        /// <summary>
        /// Explicit interface member that forwards to the public AccountActionsPanelVisible
        /// property.
        /// </summary>
        bool IPersonHeader.AccountActionsPanelVisible
        {
            get { return AccountActionsPanelVisible; }
        }

        /// <summary>
        /// These three flags enable or disable the matching reset-password checkboxes.
        /// ResetPasswordButton_Click sends a value to the presenter only for the checkboxes that
        /// are enabled.
        /// </summary>
        public bool CanChangeUserMustChangePasswordFlag
        {
            get { return this.ResetPwdMustChangeCheckBox.Enabled; }
            set { this.ResetPwdMustChangeCheckBox.Enabled = value; }
        }

        public bool CanChangeUserCanNotChangePasswordFlag
        {
            get { return this.ResetPwdCanNotChangeCheckBox.Enabled; }
            set { this.ResetPwdCanNotChangeCheckBox.Enabled = value; }
        }

        public bool CanChangePasswordNeverExpireFlag
        {
            get { return this.ResetPwdNeverExpireCheckBox.Enabled; }
            set { this.ResetPwdNeverExpireCheckBox.Enabled = value; }
        }

        /// <summary>
        /// An empty or null value hides MailPanel and leaves the old link text as it was. Otherwise
        /// the link shows the HTML-encoded address and points to "mailto:" plus the raw value. The
        /// getter returns the encoded text, so "a&amp;b@x" reads back as "a&amp;amp;b@x".
        /// </summary>
        public string Email
        {
            get { return MailLink.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    MailPanel.Visible = false;
                }
                else
                {
                    MailPanel.Visible = true;
                    MailLink.Text = HttpUtility.HtmlEncode(value);
                    MailLink.NavigateUrl = "mailto:" + value;
                }

                // Runs on every set so the first column disappears once mail, position and city
                // are all hidden.
                SetFirstColumnPanelVisiblity();
            }
        }
        /// <summary>
        /// Same pattern as Email: an empty value hides the panel, and any other value is stored
        /// HTML-encoded, which is also what the getter returns.
        /// </summary>
        public string Position
        {
            get { return PositionLabel.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    PositionPanel.Visible = false;
                }
                else
                {
                    PositionPanel.Visible = true;
                    PositionLabel.Text = HttpUtility.HtmlEncode(value);
                }

                SetFirstColumnPanelVisiblity();
            }
        }
        /// <summary>
        /// Same hide-or-encode pattern. The first column's visibility is recomputed afterwards.
        /// </summary>
        public string City
        {
            get { return CityLabel.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    CityPanel.Visible = false;
                }
                else
                {
                    CityPanel.Visible = true;
                    CityLabel.Text = HttpUtility.HtmlEncode(value);
                }

                SetFirstColumnPanelVisiblity();
            }
        }
        /// <summary>
        /// Phone and fax values hide their table row when empty. After each set,
        /// SetSecondColumnPanelVisibility hides the whole column when all three rows are hidden.
        /// </summary>
        public string WorkPhone
        {
            get { return WorkPhoneLabel.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    WorkPhoneRow.Visible = false;
                }
                else
                {
                    WorkPhoneRow.Visible = true;
                    WorkPhoneLabel.Text = HttpUtility.HtmlEncode(value);
                }

                SetSecondColumnPanelVisibility();
            }
        }
        public string MobilePhone
        {
            get { return MobileLabel.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    MobilePhoneRow.Visible = false;
                }
                else
                {
                    MobilePhoneRow.Visible = true;
                    MobileLabel.Text = HttpUtility.HtmlEncode(value);
                }

                SetSecondColumnPanelVisibility();
            }
        }
        public string Fax
        {
            get { return FaxLabel.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    FaxRow.Visible = false;
                }
                else
                {
                    FaxRow.Visible = true;
                    FaxLabel.Text = HttpUtility.HtmlEncode(value);
                }

                SetSecondColumnPanelVisibility();
            }
        }

        public void DisplayChangePasswordButton()
        {
            ChangePasswordPanel.Visible = true;
        }

        /// <summary>
        /// Sets up the photo area. If a photo exists, the panel background loads it from
        /// ObjectImage.axd, and the popup offers "set new" (checked by default) with the upload
        /// controls indented under it, plus "delete". If no photo exists, the upload controls go
        /// straight into the popup and the panel gets 10px side padding. The description shows
        /// maxFileSize in whole KB using integer division, so 102400 shows 100 and 1500 shows 1.
        /// </summary>
        public void DataBindPhotoInfo(bool doesPhotoExist, bool canPhotoBeModified, int maxFileSize, bool showDisabledOverlay)
        {
            ChangePhotoPanel.Visible = canPhotoBeModified;
            DisabledOverlayImg.Visible = showDisabledOverlay;

            // PhotoLink and ContentPanel are looked up inside the ChangePhotoButton template. The
            // casts assume both exist.
            HyperLink link = (HyperLink)ChangePhotoButton.FindControl("PhotoLink");
            Panel popUpPanel = (Panel)ChangePhotoButton.FindControl("ContentPanel");

            string photoDescription = string.Format(
                CultureInfo.CurrentCulture,
                (string)GetLocalResourceObject("PhotoDescriptionLabelTemplate"),
                maxFileSize / 1024);

            if (doesPhotoExist)
            {
                // Builds a CSS value of the form url(<resolved ObjectImage.axd>?path=<encoded
                // AdsPath>).
                StringBuilder style = new StringBuilder();
                style.Append("url(");
                style.Append(ResolveClientUrl("~/ObjectImage.axd"));
                style.Append("?");
                style.Append("path");
                style.Append("=");
                // For IE versions starting with "6." or "7.", the path is URL-encoded. Every other
                // browser gets HtmlUtils.EncodeCssUri.
                if (Request.Browser.Browser == "IE" &&
                    (Request.Browser.Version.StartsWith("6.", StringComparison.Ordinal) || Request.Browser.Version.StartsWith("7.", StringComparison.Ordinal)))
                {
                    style.Append(HttpUtility.UrlEncode(TargetObjectContext.Snapshot.AdsPath));
                }
                else
                {
                    style.Append(HtmlUtils.EncodeCssUri(TargetObjectContext.Snapshot.AdsPath));
                }
                style.Append(")");
                UserPhotoPanel.Style[HtmlTextWriterStyle.BackgroundImage] = style.ToString();

                link.Text = (string)GetLocalResourceObject("ChangePhoto");
                // Removes the padding that the no-photo branch adds.
                ChangePhotoPanel.Style.Remove(HtmlTextWriterStyle.PaddingLeft);
                ChangePhotoPanel.Style.Remove(HtmlTextWriterStyle.PaddingRight);

                this.setNewPhotoRadioButton = new RadioButton();
                this.setNewPhotoRadioButton.Checked = true;
                // Both radio buttons share the group "PhotoAction", so checking one clears the
                // other.
                this.setNewPhotoRadioButton.GroupName = "PhotoAction";
                this.setNewPhotoRadioButton.Text = (string)GetLocalResourceObject("SetNewPhoto");
                popUpPanel.Controls.Add(this.setNewPhotoRadioButton);

                Panel photoPanel = new Panel();
                photoPanel.CssClass = "margin-left-4";
                popUpPanel.Controls.Add(photoPanel);
                CreatePhotoControls(photoPanel, photoDescription);

                this.deletePhotoRadioButton = new RadioButton();
                this.deletePhotoRadioButton.GroupName = "PhotoAction";
                this.deletePhotoRadioButton.Text = (string)GetLocalResourceObject("DeletePhoto");
                popUpPanel.Controls.Add(this.deletePhotoRadioButton);
            }
            else
            {
                link.Text = (string)GetLocalResourceObject("AddPhoto");
                ChangePhotoPanel.Style[HtmlTextWriterStyle.PaddingLeft] = "10px";
                ChangePhotoPanel.Style[HtmlTextWriterStyle.PaddingRight] = "10px";
                CreatePhotoControls(popUpPanel, photoDescription);
            }
        }

        public void DisplayDisableAccountButton()
        {
            DisableAccountPanel.Visible = true;
        }

        public void DisplayEnableAccountButton()
        {
            EnableAccountPanel.Visible = true;
        }

        /// <summary>
        /// Shows the reset panel and pre-checks its three option boxes from the given current flag
        /// values.
        /// </summary>
        public void DisplayResetPasswordButton(
            bool mustChangePassword,
            bool canNotChangePassword,
            bool passwordNeverExpired)
        {
            ResetPasswordPanel.Visible = true;

            this.ResetPwdMustChangeCheckBox.Checked = mustChangePassword;
            this.ResetPwdCanNotChangeCheckBox.Checked = canNotChangePassword;
            this.ResetPwdNeverExpireCheckBox.Checked = passwordNeverExpired;
        }

        public void DisplayUnlockAccountButton()
        {
            UnlockAccountPanel.Visible = true;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null ticket. Otherwise it writes the ticket to the
        /// current response's cookies through AuthenticationUtils.
        /// </summary>
        public void SaveTicket(FormsAuthenticationTicket ticket)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException("ticket");
            }

            AuthenticationUtils.SaveTicketToCookie(ticket, this.Context.Response);
        }

        #endregion  Properties

        #region  Protected Properties


        #endregion  Protected Properties


        #region  View Members Members

        /// <summary>
        /// These members write straight to control visibility. EditLinkVisible and
        /// RenameLinkVisible forward to the ALinks control through ObjectActionsLinks.
        /// </summary>
        public bool AdvancedLinkVisible
        {
            set { this.AdvancedPanel.Visible = value; }
            get { return this.AdvancedPanel.Visible; }
        }
        public bool AccountActionsPanelVisible
        {
            set { this.AccountActionsPanel.Visible = value; }
            get { return this.AccountActionsPanel.Visible; }
        }
        public bool EditLinkVisible
        {
            set { this.ObjectActionsLinks.EditLinkVisible = value; }
            get { return this.ObjectActionsLinks.EditLinkVisible; }
        }

        public bool RenameLinkVisible
        {
            set { this.ObjectActionsLinks.RenamingEnabled = value; }
            get { return this.ObjectActionsLinks.RenamingEnabled; }
        }
        #endregion  View Members Members

        protected override string Name
        {
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }
        protected override ObjectActionsLinks ObjectActionsLinks
        {
            get { return ALinks; }
        }

        /// <summary>
        /// Each access runs FindControl inside the ResetPwdButton template, so the checkbox must
        /// exist under that ID or the caller gets null.
        /// </summary>
        private CheckBox ResetPwdMustChangeCheckBox
        {
            get { return (CheckBox)this.ResetPwdButton.FindControl("MustChangeCheckBox"); }
        }

        private CheckBox ResetPwdCanNotChangeCheckBox
        {
            get { return (CheckBox)this.ResetPwdButton.FindControl("CanNotChangeCheckBox"); }
        }

        private CheckBox ResetPwdNeverExpireCheckBox
        {
            get { return (CheckBox)this.ResetPwdButton.FindControl("NeverExpireCheckBox"); }
        }

        #region  Public Methods

        protected override DirectoryObjectHeaderPresenter<IPersonHeader> CreatePresenter()
        {
            return new PersonHeaderPresenter(this);
        }

        /// <summary>
        /// The print view also hides photo editing and all account actions, on top of whatever the
        /// base class hides.
        /// </summary>
        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            ChangePhotoPanel.Visible = false;
            AccountActionsPanel.Visible = false;
        }


        #endregion  Public Methods
        #region  Handlers

        #region  Page Handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Sets the photo box to 80x80 px from the constants.
            this.UserPhotoPanel.Width = new Unit(PersonHeader.photoWidth, UnitType.Pixel);
            this.UserPhotoPanel.Height = new Unit(PersonHeader.photoHeight, UnitType.Pixel);

            ((Button)ChangePhotoButton.FindControl("SaveButton")).Click += SaveButton_Click;
            // Click handlers are attached in OnInit on every request, including postbacks, so
            // ASP.NET can raise them during postback event processing. The Save, ChangePassword
            // and ResetPassword buttons live inside rollup templates and are found by ID.
            DisableAccountButton.Click += DisableAccountButton_Click;
            EnableAccountButton.Click += EnableAccountButton_Click;
            UnlockAccountButton.Click += UnlockAccountButton_Click;
            ((Button)ChangePwdButton.FindControl("ChangePasswordButton")).Click += ChangePasswordButton_Click;
            ((Button)ResetPwdButton.FindControl("ResetPasswordButton")).Click += ResetPasswordButton_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The Advanced link passes the target object's AdsPath as the "path" query parameter.
            this.AdvancedLink.NavigateUrl = UrlBuilder.BuildUrl(
                "~/AdvancedUserSettings.aspx",
                "path",
                TargetObjectContext.Snapshot.AdsPath);
        }

        /// <summary>
        /// Both rollup buttons contain a "PasswordCompareValidator" and its callout under the same
        /// IDs, so each is found through its own container.
        /// </summary>
        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            ((CompareValidator)ChangePwdButton.FindControl("PasswordCompareValidator")).ErrorMessage = Res_Str.PasswordCompareValidatorText;
            ((ValidatorCalloutExtender)ChangePwdButton.FindControl("PasswordCompareValidatorEx")).ErrorDescription = Res_Str.PasswordCompareValidatorDescription;
            ((CompareValidator)ResetPwdButton.FindControl("PasswordCompareValidator")).ErrorMessage = Res_Str.PasswordCompareValidatorText;
            ((ValidatorCalloutExtender)ResetPwdButton.FindControl("PasswordCompareValidatorEx")).ErrorDescription = Res_Str.PasswordCompareValidatorDescription;


            this.ResetPwdMustChangeCheckBox.Text = Res_MDT.UserMustChangePassword;
            this.ResetPwdCanNotChangeCheckBox.Text = Res_AOT.UserCanNotChangePassword;
            this.ResetPwdNeverExpireCheckBox.Text = Res_AOT.PasswordNeverExpired;

            // The disable link asks the browser for confirmation. If the user cancels, the click
            // returns false and no postback occurs.
            this.DisableAccountButton.OnClientClick = "return confirm('" + Res_Str.YouSureDisableAccount + "');";
        }

        /// <summary>
        /// Runs in this order: mark the last action panel, sync the upload controls with the radio
        /// choice, then emit the client script that keeps them in sync in the browser.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.MarkLastUserActionPanel();
            this.AdjustPhotoControlsEnableState();
            this.RegisterClientScript();
        }

        /// <summary>
        /// Does nothing when photo editing is hidden. Otherwise it expects DataBindPhotoInfo to
        /// have created the upload controls in this request, because it dereferences them.
        /// </summary>
        private void AdjustPhotoControlsEnableState()
        {
            if (!this.ChangePhotoPanel.Visible)
            {
                return;
            }

            // disable file upload and related validators when "delete" radio button is checked
            bool enabled = (this.deletePhotoRadioButton == null) || !this.deletePhotoRadioButton.Checked;
            this.photoFileUpload.Enabled = enabled;
            this.photoRequiredValidator.Enabled = enabled;
            this.photoRegExpValidator.Enabled = enabled;
        }

        /// <summary>
        /// Adds the description, a file upload, two validators with callouts and a size hint to
        /// parent. All of them are in validation group "ChangePhoto", and their IDs are fixed, so
        /// they can be created only once per naming container.
        /// </summary>
        private void CreatePhotoControls(Control parent, string photoDescription)
        {
            Panel root = new Panel();
            root.CssClass = "margin-bottom-2";
            parent.Controls.Add(root);

            root.Controls.Add(new LiteralControl(photoDescription));

            this.photoFileUpload = new FileUpload();
            this.photoFileUpload.ID = "pfu";
            parent.Controls.Add(this.photoFileUpload);

            this.photoRequiredValidator = new RequiredValidator();
            this.photoRequiredValidator.ID = "preqv";
            this.photoRequiredValidator.ControlToValidate = this.photoFileUpload.ID;
            this.photoRequiredValidator.Display = ValidatorDisplay.None;
            this.photoRequiredValidator.SetFocusOnError = false;
            // The callouts display the errors, so the validators themselves render nothing
            // (Display None) and do not move focus.
            this.photoRequiredValidator.ValidationGroup = "ChangePhoto";
            this.photoRequiredValidator.ErrorMessage = (string)GetLocalResourceObject("FileIsRequired");
            parent.Controls.Add(this.photoRequiredValidator);

            ValidatorCalloutExtender vce1 = new ValidatorCalloutExtender();
            vce1.ID = "preqve";
            vce1.TargetControlID = this.photoRequiredValidator.ID;
            vce1.ErrorDescription = (string)GetLocalResourceObject("ChooseImageFile");
            vce1.HighlightCssClass = string.Empty;
            parent.Controls.Add(vce1);

            this.photoRegExpValidator = new RegExpValidator();
            this.photoRegExpValidator.ID = "prexpv";
            this.photoRegExpValidator.ControlToValidate = this.photoFileUpload.ID;
            this.photoRegExpValidator.Display = ValidatorDisplay.None;
            this.photoRegExpValidator.SetFocusOnError = false;
            this.photoRegExpValidator.ValidationGroup = "ChangePhoto";
            // Accepts names ending in gif, jpg or png in any letter case. For example, "me.PnG"
            // matches and "me.bmp" does not.
            this.photoRegExpValidator.ValidationExpression = @".*\.([gG][iI][fF]|[jJ][pP][gG]|[pP][nN][gG])";
            this.photoRegExpValidator.ErrorMessage = (string)GetLocalResourceObject("FileIsInvalid");
            parent.Controls.Add(this.photoRegExpValidator);

            ValidatorCalloutExtender vce2 = new ValidatorCalloutExtender();
            vce2.ID = "prexpve";
            vce2.TargetControlID = this.photoRegExpValidator.ID;
            vce2.ErrorDescription = (string)GetLocalResourceObject("FileIsInvalidDescription");
            vce2.HighlightCssClass = string.Empty;
            parent.Controls.Add(vce2);

            Panel comments = new Panel();
            comments.CssClass = "margin-top-1 small";
            parent.Controls.Add(comments);

            string photoSizeTemplate = GetLocalResourceObject("PhotoSizeDescriptionTemplate") as string;
            // Fills the size template with the 80 and 80 constants.
            string photoSize = string.Format(CultureInfo.CurrentCulture, photoSizeTemplate, photoWidth, photoHeight);

            comments.Controls.Add(new LiteralControl(photoSize));
        }

        /// <summary>
        /// Checks the action panels in a fixed order (reset, change, unlock, enable, disable,
        /// advanced) and tags only the first visible one as "last". If none is visible, nothing is
        /// tagged.
        /// </summary>
        private void MarkLastUserActionPanel()
        {
            if (ResetPasswordPanel.Visible)
            {
                MarkPanelAsLast(ResetPasswordPanel);
                return;
            }

            if (ChangePasswordPanel.Visible)
            {
                MarkPanelAsLast(ChangePasswordPanel);
                return;
            }

            if (UnlockAccountPanel.Visible)
            {
                MarkPanelAsLast(UnlockAccountPanel);
                return;
            }

            if (EnableAccountPanel.Visible)
            {
                MarkPanelAsLast(EnableAccountPanel);
                return;
            }

            if (DisableAccountPanel.Visible)
            {
                MarkPanelAsLast(DisableAccountPanel);
                return;
            }

            if (AdvancedPanel.Visible)
            {
                MarkPanelAsLast(AdvancedPanel);
                return;
            }
        }

        /// <summary>
        /// Appends "last" to any existing class attribute. For example, "action" becomes "action
        /// last", and an empty or missing class becomes "last".
        /// </summary>
        private static void MarkPanelAsLast(HtmlGenericControl panel)
        {
            string lastClassName = "last";
            string className = panel.Attributes["class"];
            if (string.IsNullOrEmpty(className))
            {
                panel.Attributes["class"] = lastClassName;
            }
            else
            {
                panel.Attributes["class"] = className + " " + lastClassName;
            }
        }

        /// <summary>
        /// Emits script only while photo editing is visible. The five client IDs fill the {0}..{4}
        /// placeholders, and an empty string stands in for a radio button that was never created.
        /// Doubled braces in the template are format escapes for single JavaScript braces.
        /// </summary>
        private void RegisterClientScript()
        {
            if (!this.ChangePhotoPanel.Visible)
            {
                return;
            }

            // Order must match placeholders: set-new radio, delete radio, file upload, required
            // validator, regex validator.
            object[] p = new object[]
            {
                this.setNewPhotoRadioButton == null ? string.Empty : this.setNewPhotoRadioButton.ClientID,
                this.deletePhotoRadioButton == null ? string.Empty : this.deletePhotoRadioButton.ClientID,
                this.photoFileUpload.ClientID,
                this.photoRequiredValidator.ClientID,
                this.photoRegExpValidator.ClientID,
            };

            // The browser-side radioButtonClick mirrors AdjustPhotoControlsEnableState: choosing
            // "delete" disables the file input and both validators. The load handler attaches the
            // clicks only on full loads, and unload detaches them.
            ScriptManager.RegisterStartupScript(
                this,
                typeof (PersonHeader),
                "PersonHeaderScriptBlock",
                string.Format(
                    CultureInfo.InvariantCulture,
                    @"
var PersonHeader = {{
    setNewPhotoRadioButton : $get(""{0}""),
    deletePhotoRadioButton : $get(""{1}""),
    photoFileUpload : $get(""{2}""),
    photoReqValidator : $get(""{3}""),
    photoRegexpValidator : $get(""{4}""),

    load : function(source, args)
    {{
        if (args.get_isPartialLoad()) {{ return; }}
        if (PersonHeader.setNewPhotoRadioButton != null && PersonHeader.deletePhotoRadioButton != null)
        {{
            $addHandler(PersonHeader.setNewPhotoRadioButton, ""click"", PersonHeader.radioButtonClick);
            $addHandler(PersonHeader.deletePhotoRadioButton, ""click"", PersonHeader.radioButtonClick);
        }}
    }},
    unload : function(source, args)
    {{
        if (PersonHeader.setNewPhotoRadioButton != null && PersonHeader.deletePhotoRadioButton != null)
        {{
            $removeHandler(PersonHeader.setNewPhotoRadioButton, ""click"", PersonHeader.radioButtonClick);
            $removeHandler(PersonHeader.deletePhotoRadioButton, ""click"", PersonHeader.radioButtonClick);
        }}
    }},
    radioButtonClick : function(eventObj)
    {{
        PersonHeader.photoFileUpload.disabled = PersonHeader.deletePhotoRadioButton.checked;
        PersonHeader.photoReqValidator.enabled = !PersonHeader.deletePhotoRadioButton.checked;
        PersonHeader.photoRegexpValidator.enabled = !PersonHeader.deletePhotoRadioButton.checked;
    }}
}};

Sys.Application.add_load(PersonHeader.load);
Sys.Application.add_unload(PersonHeader.unload);
",
                    p),
                true);
        }

        /// <summary>
        /// Hides the first column once mail, position and city are all hidden.
        /// </summary>
        private void SetFirstColumnPanelVisiblity()
        {
            FirstColumnPanel.Visible = (MailPanel.Visible || PositionPanel.Visible || CityPanel.Visible);
        }

        private void SetSecondColumnPanelVisibility()
        {
            SecondColumnPanel.Visible = WorkPhoneRow.Visible || MobilePhoneRow.Visible || FaxRow.Visible;
        }

        #endregion  Page Handlers

        #region Components Handlers

        /// <summary>
        /// First re-applies the enable state so that disabled validators are skipped, then
        /// validates only the Save button's group. "Delete" takes priority over an uploaded file.
        /// If neither is chosen, nothing is sent to the presenter.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            this.AdjustPhotoControlsEnableState();

            this.Page.Validate(((Button)sender).ValidationGroup);
            if (!this.Page.IsValid)
            {
                return;
            }

            PersonHeaderPresenter presenter = (PersonHeaderPresenter)Presenter;

            if (deletePhotoRadioButton != null && deletePhotoRadioButton.Checked)
            {
                presenter.DeletePhoto();
            }
            else if (photoFileUpload.HasFile)
            {
                presenter.SavePhoto(photoFileUpload.FileBytes);
            }
        }

        /// <summary>
        /// Each of these handlers calls the presenter only when the page's validation state is
        /// valid.
        /// </summary>
        private void EnableAccountButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                ((PersonHeaderPresenter)Presenter).EnableAccount();
            }
        }
        private void DisableAccountButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                ((PersonHeaderPresenter)Presenter).DisableAccount();
            }
        }
        private void UnlockAccountButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                ((PersonHeaderPresenter)Presenter).UnlockAccount();
            }
        }
        /// <summary>
        /// Reads the old and new password from text boxes inside the ChangePwdButton template and
        /// passes both to the presenter.
        /// </summary>
        private void ChangePasswordButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                ((PersonHeaderPresenter)Presenter).ChangePassword(((TextBox)ChangePwdButton.FindControl("OldPasswordTextBox")).Text, ((TextBox)ChangePwdButton.FindControl("PasswordTextBox")).Text);
            }
        }
        /// <summary>
        /// Each flag stays null when its checkbox is disabled, so the presenter gets a value only
        /// for options the user could change. For example, with only "never expires" enabled and
        /// checked, it receives (null, null, true).
        /// </summary>
        private void ResetPasswordButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                bool? mustChangePassword = null;
                bool? canNotChangePassword = null;
                bool? passwordNeverExpires = null;
                
                CheckBox resetPasswordMustChange = this.ResetPwdMustChangeCheckBox;
                if (resetPasswordMustChange.Enabled)
                {
                    mustChangePassword = resetPasswordMustChange.Checked;
                }

                CheckBox resetPwdCanNotChange = this.ResetPwdCanNotChangeCheckBox;
                if (resetPwdCanNotChange.Enabled)
                {
                    canNotChangePassword = resetPwdCanNotChange.Checked;
                }

                CheckBox resetPwdNeverExpire = this.ResetPwdNeverExpireCheckBox;
                if (resetPwdNeverExpire.Enabled)
                {
                    passwordNeverExpires = resetPwdNeverExpire.Checked;
                }

                ((PersonHeaderPresenter)Presenter).ResetPassword(((TextBox)ResetPwdButton.FindControl("PasswordTextBox")).Text, mustChangePassword, canNotChangePassword, passwordNeverExpires);
            }

        }
        #endregion Components Handlers

        #endregion Handlers
    }
}
