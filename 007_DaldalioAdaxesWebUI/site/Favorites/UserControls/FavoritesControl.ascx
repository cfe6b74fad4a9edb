<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Favorites.UserControls.FavoritesControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Favorites.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Panel ID="CreateNewPanel" runat="server" />
<adx:RollupButton ID="CRBtn" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:Panel ID="ActionsPanel" runat="server" />
<adx:RollupButton ID="RRBtn" runat="server" />
<c1:FavoritesRollupButton ID="MoveContainerRollupButton" runat="server" />
<div id="DeleteItem" runat="server"></div>
<asp:LinkButton ID="DeleteCurrentContainerLinkButton" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
<c1:FavoritesGridView ID="Grid" runat="server" />
