<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Reports.UserControls.ReportsNavigationPanel" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="ReportMenuPanel" runat="server" />
