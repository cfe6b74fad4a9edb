<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.FavoritesPage" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="FavoritesNavigationPanel" Src="~/Favorites/UserControls/FavoritesNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="FavoritesControl" Src="~/Favorites/UserControls/FavoritesControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:FavoritesNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:FavoritesControl ID="Ctrl" runat="server" />
</asp:Content>
