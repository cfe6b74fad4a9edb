<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.OperationResultViewer" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:CollapsiblePanelExtender ID="CPanelEx" runat="server" TargetControlID="DetailsPanel" TriggerElementID="DetailsLink" />
<asp:Panel ID="MainPanel" runat="server" />
<asp:Panel ID="HeaderPanel" runat="server" />
<asp:Image ID="HIcon" runat="server" />
<asp:Label ID="MessageLabel" runat="server" />
<asp:Panel ID="HelpInfoPanel" runat="server" />
<asp:Label ID="HelpInfoLabel" runat="server" />
<asp:Panel ID="AdditionalInfoPanel" runat="server" />
<asp:Label ID="AdditionalInfoLabel" runat="server" />
<asp:HyperLink ID="DetailsLink" runat="server" />
<asp:Panel ID="DetailsPanel" runat="server" />
<asp:Repeater ID="MessagesRepeater" runat="server" />
<asp:Repeater ID="OperationsRepeater" runat="server">
<ItemTemplate>
<asp:Image ID="OperationResultIcon" runat="server" />
<asp:Panel ID="MessagesPanel" runat="server" />
<asp:Repeater ID="SubMessagesRepeater" runat="server" />
</ItemTemplate>
</asp:Repeater>
