<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.AdvancedUserSettings" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="BrowseDirectoryNavigationPanel" Src="~/ManageDirectory/UserControls/BrowseDirectoryNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="AdvancedUserSettingsControl" Src="~/ManageDirectory/UserControls/AdvancedUserSettingsControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:BrowseDirectoryNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:AdvancedUserSettingsControl ID="MainCtrl" runat="server" />
</asp:Content>
