<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.CopyObject" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="BrowseDirectoryNavigationPanel" Src="~/ManageDirectory/UserControls/BrowseDirectoryNavigationPanel.ascx" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:BrowseDirectoryNavigationPanel ID="BrowseSubmenu" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<adx:Panel ID="MainPnl" runat="server" />
<adx:Label ID="TitleTextLbl" runat="server" />
<adx:Label ID="StepLbl" runat="server" />
<c1:CopyObjectControl ID="COCtrl" runat="server" />
</asp:Content>
