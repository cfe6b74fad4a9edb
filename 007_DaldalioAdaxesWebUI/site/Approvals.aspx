<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.Approvals" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="ApprovalRequestsControl" Src="~/ApprovalRequests/UserControls/ApprovalRequestsControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:ApprovalRequestsControl ID="ApprovalsCtrl" runat="server" />
</asp:Content>
