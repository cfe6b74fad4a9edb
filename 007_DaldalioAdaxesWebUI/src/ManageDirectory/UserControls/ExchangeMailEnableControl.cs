/*
 * Form control for mail-enabling one or more directory objects with an alias, an e-mail address
 * and address type, and an administrative group, driven by the ExchangeMailEnableControlPresenter
 * made in CreatePresenter. The presenter reads entered values through the
 * _IExchangeMailEnableControl members, which find child controls of the property editors by ID.
 * OnInit puts the e-mail validators into the form view's validation group and hooks the e-mail
 * editor's data binding. That binding fills and enables the address box only for a single target;
 * with several targets a substitution placeholder is shown and its validator is off. Server
 * validation checks SMTP addresses by regex and X400 addresses through the presenter, and accepts
 * any other type.
 */
using System;
using System.Configuration.Provider;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.Utils;
using WebControls = System.Web.UI.WebControls;
using TextBox = System.Web.UI.WebControls.TextBox;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
using ScriptManager = System.Web.UI.ScriptManager;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.UI.ClientSide;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{

    public class ExchangeMailEnableControl : ExchangeTaskFormViewBaseControl, ExchangeMailEnableControlPresenter._IExchangeMailEnableControl
    {

        #region public layout controls

        protected WebControls.Localize TitleLocalize;

        protected DirectoryObjectFormView FV;

        protected DirectoryObjectFormViewPropertiesSection GeneralSection;

        protected AliasPropertyEditor AliasEditor;
        protected TemplatePropertyEditor EmailEditor;
        protected TemplatePropertyEditor AdminGroupEditor;

        protected PendingOperationPanel POPanel;

        protected OperationInfoViewer ResultViewer;

        #endregion // public layout controls

        #region ExchangeMailEnableControlPresenter._IExchangeMailEnableControl

        string ExchangeMailEnableControlPresenter._IExchangeMailEnableControl.Alias
        {
            get
            {
                return AliasEditor.AliasValue;
            }
        }

        string ExchangeMailEnableControlPresenter._IExchangeMailEnableControl.MailAddress
        {
            get
            {
                // A hidden editor yields null, telling the presenter that no address was entered.
                if (!this.EmailAddressEditorVisible)
                {
                    return null;
                }

                // With exactly one target the typed address is used; with several, the presenter's
                // substitution placeholder is returned instead of the disabled box's text.
                if (FV.TargetObjects.Count == 1)
                {
                    TextBox mailAddr = (TextBox) EmailEditor.FindControl("MailAddress");

                    return mailAddr.Text;
                }

                return ExchangeMailEnableControlPresenter.MailAddressSubstitution;
            }
        }

        public string MailAddressType
        {
            get
            {
                if (!this.EmailAddressEditorVisible)
                {
                    return null;
                }

                TextBox mailType = (TextBox) EmailEditor.FindControl("MailType");
                // An empty type falls back to SMTP, the same value shown as cue text in the box.
                if (string.IsNullOrEmpty(mailType.Text))
                {
                    return ExchangeMailEnableControl.DefaultMailType;
                }
                else
                {
                    return mailType.Text;
                }

            }
        }

        IPropertyEditor ExchangeMailEnableControlPresenter._IExchangeMailEnableControl.AdministrativeGroupPropertyEditor
        {
            get { return this.AdminGroupEditor; }
        }

        IDropDownList ExchangeMailEnableControlPresenter._IExchangeMailEnableControl.AdministrativeGroupDropDownList
        {

            get
            {
                return (DropDownList) this.AdminGroupEditor.FindControl("AdminGroupList");
            }
        }

        #endregion // ExchangeMailEnableControlPresenter._IExchangeMailEnableControl

        #region other public members

        /// <summary>
        /// Used as the cue text of the type box, as the fallback for an empty type, and by the
        /// validator to pick the regex check (compared case-insensitively).
        /// </summary>
        protected const string DefaultMailType = "SMTP";

        private const string adminGroupEditorCssClass = "adminGroupEditor";

        #endregion // other public members

        #region events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.AliasEditor.PropertyNameCellCssClass = HtmlUtils.AddCssClass(this.AliasEditor.PropertyNameCellCssClass, "bold");
            this.EmailEditor.PropertyNameCellCssClass = HtmlUtils.AddCssClass(this.EmailEditor.PropertyNameCellCssClass, "bold");

            CueTextExtender typeTextEx = (CueTextExtender)this.EmailEditor.FindControl("MailTypeCueEx");
            typeTextEx.CueText = DefaultMailType;

            ExternalEmailAddressValidator emailAddressVal = (ExternalEmailAddressValidator)this.EmailEditor.FindControl("MailAddressVal");
            // Validators join the form view's group so they run with the rest of the form's
            // validators when it is submitted.
            emailAddressVal.ValidationGroup = this.FV.ValidatorValidationGroup;
            emailAddressVal.ServerValidate += this.EmailAddressValidator_ServerValidate;

            CustomValidator emailTypeVal = (CustomValidator)this.EmailEditor.FindControl("MailTypeVal");
            emailTypeVal.ValidationGroup = this.FV.ValidatorValidationGroup;

            // Hooked here so EmailEditor_DataBinding sets the address box whenever the editor
            // binds.
            this.EmailEditor.DataBinding += this.EmailEditor_DataBinding;

            this.AdminGroupEditor.CssClass = HtmlUtils.AddCssClass(this.AdminGroupEditor.CssClass, adminGroupEditorCssClass);
            this.AdminGroupEditor.PropertyNameCellCssClass = HtmlUtils.AddCssClass(this.AdminGroupEditor.PropertyNameCellCssClass, "bold");

            ResultViewer.Visualizer = new ExchangeOperationInfoTargetObjectVisualizer();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The title is built from whatever TitleLocalize holds at load time, which Load*Object
            // sets per target count.
            Page.Title = string.Format(
                CultureInfo.CurrentCulture,
                Strings.TitleTemplate,
                this.TitleLocalize.Text);
        }

        #endregion // events

        #region properties

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.FV;
            }
        }

        protected override PendingOperationPanel PendingOperationPanel
        {
            get
            {
                return this.POPanel;
            }
        }

        protected override OperationInfoViewer OperationResultsViewer
        {
            get
            {
                return this.ResultViewer;
            }
        }

        #endregion // properties

        #region overridden members

        protected override IPresenter CreatePresenter()
        {
            return new ExchangeMailEnableControlPresenter(this);
        }

        protected override void LoadControlForMultipleObjects()
        {
            this.TitleLocalize.Text = ManageDirectoryStrings.EstablishEmailAddress;

            // Remark carries the number of selected targets, e.g. three targets fill the template
            // with 3.
            this.GeneralSection.Remark = string.Format(
                CultureInfo.CurrentCulture,
                ManageDirectoryStrings.RecipientsSelected,
                this.FV.TargetObjects.Count);
        }

        protected override void LoadControlForSingleObject()
        {
            // Single-target title names TargetObjects[0].
            this.TitleLocalize.Text = string.Format(
                CultureInfo.CurrentCulture,
                ManageDirectoryStrings.EstablishEmailAddressTemplate,
                this.FV.TargetObjects[0].Name);
        }

        #endregion // overridden members

        #region public properties

        public bool EmailAddressEditorVisible
        {
            get
            {
                return this.EmailEditor.Visible;
            }
            set
            {
                // Hiding the editor also makes MailAddress and MailAddressType return null.
                this.EmailEditor.Visible = value;
            }
        }

        #endregion // public properties

        #region private misc

        private bool IsFirstLoad
        {
            get
            {
                // True only on the first request; on postbacks the box keeps what the user typed.
                return (!Page.IsPostBack);
            }
        }

        #endregion // private misc

        #region event handlers

        private void EmailEditor_DataBinding(object sender, EventArgs e)
        {
            TextBox mailAddr = (TextBox) this.EmailEditor.FindControl("MailAddress");
            ExternalEmailAddressValidator emailAddressVal = (ExternalEmailAddressValidator) this.EmailEditor.FindControl("MailAddressVal");

            if (this.FV.TargetObjects.Count == 1)
            {
                // Seeded from the object's mail property only on the first request, so a postback
                // does not overwrite the user's edit.
                if (IsFirstLoad)
                {
                    mailAddr.Text = this.FV.TargetObjects[0].GetPropertyValue<string>(
                        "mail");
                }

                mailAddr.Enabled = true;
                emailAddressVal.Enabled = true;
            }
            else
            {
                if (IsFirstLoad)
                {
                    mailAddr.Text = ExchangeMailEnableControlPresenter.MailAddressSubstitution; 
                }

                // Box and validator are disabled together so the placeholder is never checked as
                // an address.
                mailAddr.Enabled = false;
                emailAddressVal.Enabled = false;
            }

        }

        private static readonly Regex validateEmailRegex = new Regex(
            @"^[a-zA-Z0-9_.\-]+@([a-zA-Z0-9_\-]+\.)+[a-zA-Z0-9]{1,}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private void EmailAddressValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            TextBox mailType = (TextBox) this.EmailEditor.FindControl("MailType");
            ValidatorCalloutExtender emailAddressValEx = (ValidatorCalloutExtender) this.EmailEditor.FindControl("MailAddressValEx");

            // An empty address is invalid whatever the type is.
            if (string.IsNullOrEmpty(args.Value))
            {
                args.IsValid = false;
                emailAddressValEx.ErrorDescription = string.Format(
                    CultureInfo.CurrentCulture, ClientStrings.ErrorSpecifyEmailAddr, args.Value);
                return;
            }

            // An empty type counts as SMTP; the comparison ignores case, so smtp also gets the
            // regex check.
            if ((string.IsNullOrEmpty(mailType.Text))
                || (StringComparer.OrdinalIgnoreCase.Equals(mailType.Text, ExchangeMailEnableControl.DefaultMailType)))
            {
                args.IsValid = validateEmailRegex.IsMatch(args.Value);

                if (!args.IsValid)
                {
                    emailAddressValEx.ErrorDescription = string.Format(
                        CultureInfo.CurrentCulture, ClientStrings.ErrorEmailAddrIsInvalid, args.Value);
                }

                return;
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(mailType.Text, "X400"))
            {
                // The presenter signals an invalid X400 address by throwing; the exception's
                // message becomes the callout text.
                try
                {
                    ((ExchangeMailEnableControlPresenter)this.Presenter).ValidateX400MailAddress(args.Value);
                    args.IsValid = true;
                }
                catch (Exception ex)
                {
                    args.IsValid = false;
                    emailAddressValEx.ErrorDescription = ex.Message;
                }
            }
            else
            {
                // Any other address type is accepted without a check.
                args.IsValid = true;
            }
            
        }

        #endregion // event handlers

    }

}
