<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.ChangePassword" MasterPageFile="~/Common/MasterPages/SimpleMasterPage.Master" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="bfp" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<adx:Panel ID="ChangePwdPanel" runat="server">
<asp:Panel ID="ChangePasswordMessagePanel" runat="server"><asp:Literal ID="ChangePasswordMessage" runat="server" /></asp:Panel>
<adx:TextBox ID="UsernameTextBox" runat="server" />
<adx:RequiredValidator ID="UsernameRequiredValidator" runat="server" ControlToValidate="UsernameTextBox" />
<adx:ValidatorCalloutExtender ID="UsernameRequiredValidatorEx" runat="server" TargetControlID="UsernameRequiredValidator" />
<adx:RegExpValidator ID="UsernameRegexpValidator" runat="server" ControlToValidate="UsernameTextBox" />
<adx:ValidatorCalloutExtender ID="UsernameRegexpValidatorEx" runat="server" TargetControlID="UsernameRegexpValidator" />
<adx:SecurePasswordBox ID="OldPasswordTextBox" runat="server" />
<adx:SecurePasswordBox ID="NewPasswordTextBox" runat="server" />
<adx:SecurePasswordBox ID="NewPasswordConfirmTextBox" runat="server" />
<adx:CompareValidator ID="PasswordCompareValidator" runat="server" ControlToValidate="NewPasswordConfirmTextBox" ControlToCompare="NewPasswordTextBox" />
<adx:ValidatorCalloutExtender ID="PasswordCompareValidatorEx" runat="server" TargetControlID="PasswordCompareValidator" />
<bfp:BruteForceProtectionControl ID="BruteForceProtectionCtrl" runat="server" />
<adx:Button ID="ChangeButton" runat="server" />
</adx:Panel>
</asp:Content>
