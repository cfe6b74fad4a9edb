<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.BasketPage" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="BasketControl" Src="~/Basket/UserControls/BasketControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:BasketControl ID="BCtrl" runat="server" />
</asp:Content>
