<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.SearchSimple" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleSearchControl" Src="~/Search/UserControls/SimpleSearchControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:SimpleSearchControl ID="SCtrl" runat="server" />
</asp:Content>
