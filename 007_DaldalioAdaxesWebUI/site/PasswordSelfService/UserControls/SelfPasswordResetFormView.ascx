<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls.SelfPasswordResetFormView" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="bfp" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="md" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="pss" Namespace="Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:Panel ID="TitlePnl" runat="server"><asp:Localize ID="TitleLocalize" runat="server" /></adx:Panel>
<adx:Panel ID="FormPnl" runat="server">
<adx:Panel ID="UsernameStepPnl" runat="server">
<adx:TextBox ID="UserNameTBox" runat="server" />
<adx:Label ID="UserNameExampleLbl" runat="server" />
<adx:RequiredValidator ID="UserNameTBoxRVal" runat="server" ControlToValidate="UserNameTBox" />
<adx:ValidatorCalloutExtender ID="UserNameTBoxRValEx" runat="server" TargetControlID="UserNameTBoxRVal" />
<adx:RegExpValidator ID="UsernameRegexpValidator" runat="server" ControlToValidate="UserNameTBox" />
<adx:ValidatorCalloutExtender ID="UsernameRegexpValidatorEx" runat="server" TargetControlID="UsernameRegexpValidator" />
<bfp:BruteForceProtectionControl ID="BruteForceProtectionCtrl" runat="server" />
<adx:Panel ID="CaptchaPnl" runat="server"><adx:CaptchaControl ID="CaptchaCtrl" runat="server" /></adx:Panel>
</adx:Panel>
<adx:Panel ID="SmsVerificationPnl" runat="server">
<adx:Label ID="SmsVerificationDescrLbl" runat="server" />
<adx:Label ID="SmsVerificationDescrLblSm" runat="server" />
<adx:TextBox ID="SmsCodeTBox" runat="server" />
<adx:RequiredValidator ID="SmsCodeTBoxRVal" runat="server" ControlToValidate="SmsCodeTBox" />
<adx:ValidatorCalloutExtender ID="SmsCodeTBoxRValEx" runat="server" TargetControlID="SmsCodeTBoxRVal" />
<adx:LinkButton ID="ResendSmsCodeLBtn" runat="server" />
</adx:Panel>
<adx:Panel ID="EmailVerificationPnl" runat="server">
<adx:Label ID="EmailVerificationDescrLbl" runat="server" />
<adx:Label ID="EmailVerificationDescrLblSm" runat="server" />
<adx:TextBox ID="EmailCodeTBox" runat="server" />
<adx:RequiredValidator ID="EmailCodeTBoxRVal" runat="server" ControlToValidate="EmailCodeTBox" />
<adx:ValidatorCalloutExtender ID="EmailCodeTBoxRValEx" runat="server" TargetControlID="EmailCodeTBoxRVal" />
<adx:LinkButton ID="ResendEmailCodeBtn" runat="server" />
</adx:Panel>
<adx:Panel ID="QAndAPnl" runat="server">
<adx:Label ID="QDescrLbl" runat="server" />
<adx:Label ID="QDescrLblSm" runat="server" />
<adx:Label ID="QLbl" runat="server" />
<adx:DisablePasswordAutocompleteTextBox ID="AnswerTBoxDisableAutocomplete" runat="server" />
<adx:SecurePasswordBox ID="AnswerTBox" runat="server" />
<md:ShowHidePasswordExtender ID="AnswerTBoxEx" runat="server" TargetControlID="AnswerTBox" />
<adx:RequiredValidator ID="AnswerTBoxRVal" runat="server" ControlToValidate="AnswerTBox" />
<adx:ValidatorCalloutExtender ID="AnswerTBoxRValEx" runat="server" TargetControlID="AnswerTBoxRVal" />
<adx:Label ID="AnswerDescrLbl" runat="server" />
</adx:Panel>
<adx:Panel ID="ResetPwdPnl" runat="server">
<adx:Label ID="RPwdDescrLbl" runat="server" />
<pss:SelfPasswordResetControl ID="ResetPwdCtrl" runat="server" />
</adx:Panel>
<adx:Panel ID="FinishPnl" runat="server">
<adx:Label ID="FinishTextLbl" runat="server" />
<pss:SelfPasswordResetFinishControl ID="FinishStepCtrl" runat="server" />
</adx:Panel>
<adx:Button ID="NextBtn" runat="server" />
<adx:Button ID="CancelBtn" runat="server" />
<adx:FormSubmitComponent ID="FSubmitComponent" runat="server" />
</adx:Panel>
