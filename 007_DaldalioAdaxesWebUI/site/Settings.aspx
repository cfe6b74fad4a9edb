<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.Settings" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="SimpleHeader" Src="~/Common/UserControls/SimpleHeader.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="Submenu" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:SimpleHeader ID="HeaderCtrl" runat="server" />
<asp:DropDownList ID="LanguageDropDownList" runat="server" />
<table><tr id="StartPageRow" runat="server"><td></td></tr></table>
<asp:DropDownList ID="StartPageDropDownList" runat="server" />
<asp:CheckBox ID="DoNotShowExecutionLogForSuccessOprationCheckBox" runat="server" />
<asp:Button ID="SaveButton" runat="server" />
</asp:Content>
