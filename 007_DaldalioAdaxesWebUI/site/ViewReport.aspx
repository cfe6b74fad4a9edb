<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.ViewReport" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ReportViewer" Src="~/Reports/UserControls/ReportViewer.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<adx:Panel ID="LinksPanel" runat="server" />
<adx:Panel ID="ReportPanel" runat="server" />
<uc:ReportViewer ID="Viewer" runat="server" />
</asp:Content>
