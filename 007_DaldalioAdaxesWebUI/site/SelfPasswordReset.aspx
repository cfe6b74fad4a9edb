<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.SelfPasswordReset" MasterPageFile="~/Common/MasterPages/SimpleMasterPage.Master" %>
<%@ Register TagPrefix="uc" TagName="SelfPasswordResetFormView" Src="~/PasswordSelfService/UserControls/SelfPasswordResetFormView.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<uc:SelfPasswordResetFormView ID="MCtrl" runat="server" />
</asp:Content>
