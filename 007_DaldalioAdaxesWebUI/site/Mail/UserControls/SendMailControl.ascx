<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Mail.UserControls.SendMailControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:TextBox ID="ToTextBox" runat="server" />
<asp:RequiredFieldValidator ID="ToTextBoxRequiredValidator" runat="server" ControlToValidate="ToTextBox" />
<adx:ValidatorCalloutExtender ID="ToTextBoxRequiredValidatorEx" runat="server" TargetControlID="ToTextBoxRequiredValidator" />
<asp:RegularExpressionValidator ID="ToTextBoxRegExValidator" runat="server" ControlToValidate="ToTextBox" />
<adx:ValidatorCalloutExtender ID="ToTextBoxRegExValidatorEx" runat="server" TargetControlID="ToTextBoxRegExValidator" />
<table><tr id="CcRow" runat="server"><td></td></tr></table>
<adx:TextBox ID="CcTextBox" runat="server" />
<asp:RegularExpressionValidator ID="CcTextBoxRegExValidator" runat="server" ControlToValidate="CcTextBox" />
<adx:ValidatorCalloutExtender ID="CcTextBoxRegExValidatorEx" runat="server" TargetControlID="CcTextBoxRegExValidator" />
<table><tr id="BccRow" runat="server"><td></td></tr></table>
<adx:TextBox ID="BccTextBox" runat="server" />
<asp:RegularExpressionValidator ID="BccTextBoxRegExValidator" runat="server" ControlToValidate="BccTextBox" />
<adx:ValidatorCalloutExtender ID="BccTextBoxRegExValidatorEx" runat="server" TargetControlID="BccTextBoxRegExValidator" />
<table><tr id="LinksRow" runat="server"><td></td></tr></table>
<adx:HyperLink ID="AddCcLink" runat="server" />
<adx:Label ID="CcBccSeparatorLabel" runat="server" />
<adx:HyperLink ID="AddBccLink" runat="server" />
<adx:TextBox ID="SubjectTextBox" runat="server" />
<adx:TextBox ID="TextTextBox" runat="server" />
<adx:Button ID="SendButton" runat="server" />
<adx:FormSubmitComponent ID="FSComponent" runat="server" />
