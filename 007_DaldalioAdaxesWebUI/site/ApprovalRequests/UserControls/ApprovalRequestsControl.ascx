<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls.ApprovalRequestsControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SimpleHeader" Src="~/Common/UserControls/SimpleHeader.ascx" %>
<uc:SimpleHeader ID="Header" runat="server" />
<adx:DropDownList ID="StatusDropDown" runat="server" />
<c1:ApprovalRequestGridView ID="Gr" runat="server" />
<adx:Panel ID="ApproveDenyPanel" runat="server" />
<adx:Button ID="ApproveButton" runat="server" />
<adx:Button ID="DenyButton" runat="server" />
<adx:TextBox ID="DenialReasonTextBox" runat="server" />
<adx:CueTextExtender ID="DenialReasonCueExtender" runat="server" />
<adx:Panel ID="CancelPanel" runat="server" />
<adx:Button ID="CancelButton" runat="server" />
<adx:TextBox ID="CancellationReasonTextBox" runat="server" />
<adx:CueTextExtender ID="CancellationReasonCueExtender" runat="server" />
