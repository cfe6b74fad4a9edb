<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.SignInPage" MasterPageFile="~/Common/MasterPages/SimpleMasterPage.Master" %>
<%@ Register TagPrefix="adx1" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx2" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.BruteForceProtection" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<adx1:Panel ID="SignInPanel" runat="server" />
<adx1:TextBox ID="UsernameTextBox" runat="server" />
<adx1:Label ID="UsernameExampleLbl" runat="server" />
<adx1:RequiredValidator ID="UsernameRequiredValidator" runat="server" ControlToValidate="UsernameTextBox" />
<adx1:ValidatorCalloutExtender ID="UsernameRequiredValidatorEx" runat="server" TargetControlID="UsernameRequiredValidator" />
<adx1:RegExpValidator ID="UsernameRegexpValidator" runat="server" ControlToValidate="UsernameTextBox" ValidationExpression="[^@\\]+@[^@\\]+|[^@\\]+\\[^@\\]+" />
<adx1:ValidatorCalloutExtender ID="UsernameRegexpValidatorEx" runat="server" TargetControlID="UsernameRegexpValidator" />
<adx1:SecurePasswordBox ID="PasswordTextBox" runat="server" />
<adx1:Panel ID="ForgotPwdPnl" runat="server" />
<adx1:HyperLink ID="ForgotPwdLink" runat="server" />
<adx2:BruteForceProtectionControl ID="BruteForceProtectionCtrl" runat="server" />
<adx1:Button ID="SignInButton" runat="server" />
<adx1:FormSubmitComponent ID="SFComponent" runat="server" />
</asp:Content>
