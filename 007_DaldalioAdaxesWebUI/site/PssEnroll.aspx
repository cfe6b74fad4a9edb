<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.PssEnroll" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="EnrollFormView" Src="~/PasswordSelfService/UserControls/EnrollFormView.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:EnrollFormView ID="EFView" runat="server" />
</asp:Content>
