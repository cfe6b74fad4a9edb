<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ExchangeAggregatePropertiesEditor" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<h1><asp:Localize ID="TitleLocalize" runat="server" /></h1>
<adx:Panel ID="FormPnl" runat="server">
<c1:DirectoryObjectSectionNavigationMenu ID="NavMenu" runat="server" />
<adx:Panel ID="SectionsPnl" runat="server" />
<adx:Panel ID="ExPropertiesBottom" runat="server">
<adx:Button ID="OkBtn" runat="server" Text="<%$ Resources:Strings, Ok %>" />
<adx:Button ID="CancelBtn" runat="server" CausesValidation="false" Text="<%$ Resources:Strings, Cancel %>" />
<adx:FormSubmitComponent ID="FSubmitComponent" runat="server" />
</adx:Panel>
<c1:FormButtonsQuickPanelExtender ID="QPanelExtender" runat="server" TargetControlID="ExPropertiesBottom" FormSubmitComponentID="FSubmitComponent" />
</adx:Panel>
<adx:PendingOperationPanel ID="POPanel" runat="server" Visible="false" />
<adx:OperationInfoViewer ID="ResultViewer" runat="server" Visible="false" />
