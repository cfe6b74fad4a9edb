<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Reports.UserControls.ReportViewer" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="grid" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<h1 id="NameHeader" runat="server"></h1>
<table><tr><td id="SearchInCell" runat="server">
<adx:Panel ID="PrintViewSearchInPnl" runat="server"><adx:Label ID="SearchInLabel" runat="server" /></adx:Panel>
<adx:DirectorySearchBaseObjectEditor ID="BOEditor" runat="server" />
</td></tr></table>
<adx:PanelWithoutID ID="DescriptionPanel" runat="server"><adx:Label ID="DescriptionLabel" runat="server" /></adx:PanelWithoutID>
<adx:Panel ID="LinksPanel" runat="server">
<adx:Panel ID="PrintReportPanel" runat="server"><adx:HyperLink ID="PrintReportLink" runat="server" /></adx:Panel>
<adx:Panel ID="ShowReportOptionsPanel" runat="server"><adx:HyperLink ID="ShowReportOptionsLink" runat="server" /></adx:Panel>
<adx:Panel ID="HideReportOptionsPanel" runat="server"><adx:HyperLink ID="HideReportOptionsLink" runat="server" /></adx:Panel>
</adx:Panel>
<adx:Panel ID="ReportOptionsPanel" runat="server">
<adx:UpdatePanel ID="ReportOptionsUpdatePanel" runat="server"><ContentTemplate>
<adx:Panel ID="ReportOptionsBodyPanel" runat="server" />
<adx:Button ID="GenerateButton" runat="server" />
</ContentTemplate></adx:UpdatePanel>
</adx:Panel>
<adx:Panel ID="UpdateProgressPanel" runat="server" />
<grid:DirectoryGridView ID="Gr" runat="server" />
