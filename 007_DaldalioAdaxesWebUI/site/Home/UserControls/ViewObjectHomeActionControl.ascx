<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Home.UserControls.ViewObjectHomeActionControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Home.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<c1:HomeActionTitleControl ID="TitleCtrl" runat="server" />
<adx:SelectDirectoryObjectControl ID="SOCtrl" runat="server" />
<adx:Panel ID="ViewerPnl" runat="server" />
