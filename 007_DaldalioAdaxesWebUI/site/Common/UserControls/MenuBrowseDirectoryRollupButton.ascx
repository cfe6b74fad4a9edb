<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.MenuBrowseDirectoryRollupButton" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:BrowseDirectoryTreeViewRollupButton ID="RBtn" runat="server" />
