<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Home.UserControls.CopyObjectHomeActionControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Home.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c3" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<c1:HomeActionTitleControl ID="TitleCtrl" runat="server" />
<adx:SelectDirectoryObjectControl ID="SOCtrl" runat="server" />
<adx:Panel ID="CObjPnl" runat="server" />
<c3:CopyObjectControl ID="CObjCtrl" runat="server" />
