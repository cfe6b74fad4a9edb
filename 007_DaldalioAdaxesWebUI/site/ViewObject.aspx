<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.ViewObject" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="BrowseDirectoryNavigationPanel" Src="~/ManageDirectory/UserControls/BrowseDirectoryNavigationPanel.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:BrowseDirectoryNavigationPanel ID="browseNavigationPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<asp:Panel ID="ControlPanel" runat="server" />
</asp:Content>
