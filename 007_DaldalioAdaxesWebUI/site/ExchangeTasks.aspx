<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.ExchangeTasks" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<adx:CrossPageDataPinger ID="Pinger" runat="server" />
<adx:Panel ID="CtrlContainer" runat="server" />
</asp:Content>
