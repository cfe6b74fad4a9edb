<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.SearchAlphabetical" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="AlphabeticalSearchControl" Src="~/Search/UserControls/AlphabeticalSearchControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:AlphabeticalSearchControl ID="SCtrl" runat="server" />
</asp:Content>
