<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ExchangeMailEnableControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<h1><asp:Localize ID="TitleLocalize" runat="server" /></h1>
<c1:DirectoryObjectFormView ID="FV" runat="server" />
<c1:DirectoryObjectFormViewPropertiesSection ID="GeneralSection" runat="server" />
<c1:AliasPropertyEditor ID="AliasEditor" runat="server" />
<c1:TemplatePropertyEditor ID="EmailEditor" runat="server">
<InputControlsTemplate>
<asp:TextBox ID="MailType" runat="server" />
<adx:CueTextExtender ID="MailTypeCueEx" runat="server" TargetControlID="MailType" />
<adx:CustomValidator ID="MailTypeVal" runat="server" ControlToValidate="MailType" />
<asp:TextBox ID="MailAddress" runat="server" />
<c1:ExternalEmailAddressValidator ID="MailAddressVal" runat="server" ControlToValidate="MailAddress" />
<adx:ValidatorCalloutExtender ID="MailAddressValEx" runat="server" TargetControlID="MailAddressVal" />
</InputControlsTemplate>
</c1:TemplatePropertyEditor>
<c1:TemplatePropertyEditor ID="AdminGroupEditor" runat="server">
<InputControlsTemplate>
<adx:DropDownList ID="AdminGroupList" runat="server" />
</InputControlsTemplate>
</c1:TemplatePropertyEditor>
<adx:PendingOperationPanel ID="POPanel" runat="server" Visible="false" />
<adx:OperationInfoViewer ID="ResultViewer" runat="server" Visible="false" />
