<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Search.UserControls.SearchNavigationPanel" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="SimpleSearchPanel" runat="server" />
<adx:HyperLink ID="SimpleSearchLink" runat="server" />
<adx:Label ID="SimpleSearchLabel" runat="server" />
<adx:PanelWithoutID ID="AlphabetSearchPanel" runat="server" />
<adx:HyperLink ID="AlphabeticalSearchLink" runat="server" />
<adx:Label ID="AlphabeticalSearchLabel" runat="server" />
<adx:PanelWithoutID ID="BrowsePanel" runat="server" />
