<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.MyManagedObjects" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="MyObjectsControl" Src="~/Common/UserControls/MyObjectsControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="Submenu" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:MyObjectsControl ID="MyObjectsControl" runat="server" />
</asp:Content>
