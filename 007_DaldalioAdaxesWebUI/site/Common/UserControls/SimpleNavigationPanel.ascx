<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleNavigationPanel" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="NamePanel" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<adx:PanelWithoutID ID="BrowsePanel" runat="server" />
