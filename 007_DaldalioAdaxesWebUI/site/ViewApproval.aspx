<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.ViewApproval" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SimpleNavigationPanel" Src="~/Common/UserControls/SimpleNavigationPanel.ascx" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<uc:SimpleNavigationPanel ID="NavPanel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<asp:Panel ID="ApprovalRequestDetailsPanel" runat="server" />
<asp:Image ID="RequestTypeImage" runat="server" />
<adx:OperationDescriptionViewer ID="XmlDescriptionViewer" runat="server" />
<asp:Label ID="PlainDescriptionLabel" runat="server" />
<asp:Image ID="RequestorIconImage" runat="server" />
<asp:HyperLink ID="RequestorNameLink" runat="server" />
<asp:Label ID="RequestorNameLabel" runat="server" />
<asp:Label ID="RequestDateLabel" runat="server" />
<asp:Image ID="ProcessorIconImage" runat="server" />
<asp:HyperLink ID="ProcessorNameLink" runat="server" />
<asp:Label ID="ProcessorNameLabel" runat="server" />
<asp:Label ID="RequestStatusLabel" runat="server" />
<asp:Label ID="ReasonLabel" runat="server" />
<c1:RequestApproversViewer ID="ApproversViewer" runat="server" />
<asp:Panel ID="ApproveDenyPanel" runat="server" />
<asp:Button ID="ApproveButton" runat="server" />
<asp:Button ID="DenyButton" runat="server" />
<asp:TextBox ID="DenialReasonTextBox" runat="server" />
<adx:CueTextExtender ID="DenialReasonCueExtender" runat="server" />
<asp:Panel ID="CancelPanel" runat="server" />
<asp:Button ID="CancelButton" runat="server" />
<asp:TextBox ID="CancellationReasonTextBox" runat="server" />
<adx:CueTextExtender ID="CancellationReasonCueExtender" runat="server" />
</asp:Content>
