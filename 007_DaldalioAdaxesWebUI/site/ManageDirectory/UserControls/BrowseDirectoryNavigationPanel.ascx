<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.BrowseDirectoryNavigationPanel" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="BrowseRollupButtonPanel" runat="server" />
<adx:PanelWithoutID ID="PathPanel" runat="server">
<adx:Repeater ID="PathRepeater" runat="server">
<ItemTemplate><adx:HyperLink ID="ItemLink" runat="server" /><adx:Label ID="ItemLabel" runat="server" /><asp:Label ID="SeparatorLabel" runat="server" Text=" &gt; " /></ItemTemplate>
</adx:Repeater>
</adx:PanelWithoutID>
