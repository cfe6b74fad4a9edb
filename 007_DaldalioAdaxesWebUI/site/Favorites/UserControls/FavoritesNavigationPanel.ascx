<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Favorites.UserControls.FavoritesNavigationPanel" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="BrowsePanel" runat="server" />
<adx:Repeater ID="SubMenuPathRepeater" runat="server" />
