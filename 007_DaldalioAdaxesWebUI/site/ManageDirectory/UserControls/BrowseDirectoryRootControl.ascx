<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.BrowseDirectoryRootControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="ActiveDirectoryPanel" runat="server" />
<adx:Label ID="DomainCountLabel" runat="server" />
<adx:HyperLink ID="ActiveDirectoryWhatIsThisLink" runat="server" />
<adx:Repeater ID="ForestRepeater" runat="server"><ItemTemplate>
<adx:Label ID="ForestNameLabel" runat="server" Text='<%# Eval("Name") %>' />
<adx:Repeater ID="ManagedDomainRepeater" runat="server" DataSource='<%# Eval("Domains") %>'><ItemTemplate>
<adx:Panel ID="ItemPanel" runat="server"><asp:Image ID="DomainImage" runat="server" /> <%# Eval("Name") %></adx:Panel>
</ItemTemplate></adx:Repeater>
</ItemTemplate></adx:Repeater>
<adx:Panel ID="NoDomainsPanel" runat="server" />
<adx:PanelWithoutID ID="BusinessUnitPanel" runat="server" />
<adx:Label ID="BusinessUnitCountLabel" runat="server" />
<adx:HyperLink ID="BusinessUnitsWhatIsThisLink" runat="server" />
<adx:Repeater ID="BusinessUnitContainerRepeater" runat="server"><ItemTemplate>
<adx:HyperLink ID="Link" runat="server" Text='<%# Eval("Name") %>' />
</ItemTemplate></adx:Repeater>
<adx:Repeater ID="BusinessUnitRepeater" runat="server"><ItemTemplate>
<adx:HyperLink ID="Link" runat="server" Text='<%# Eval("Name") %>' />
</ItemTemplate></adx:Repeater>
<adx:Panel ID="NoBusinessUnitPanel" runat="server" />
<adx:Label ID="NoBusinessUnitLabel" runat="server" />
