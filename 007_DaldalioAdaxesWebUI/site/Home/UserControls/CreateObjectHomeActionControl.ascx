<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Home.UserControls.CreateObjectHomeActionControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Home.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<c1:HomeActionTitleControl ID="TitleCtrl" runat="server" />
<adx:Panel ID="SelectContainerPnl" runat="server" />
<adx:SelectDirectoryContainerControl ID="SContainerCtrl" runat="server" />
<adx:Panel ID="ObjectCreatorPanel" runat="server" />
