<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Home.UserControls.HomePageMainControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Home.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<c1:ActionHomePagePanel ID="HomeActionPanel" runat="server" />
<c1:DirectoryObjectHomePagePanel ID="ADPanel" runat="server" />
<c1:DirectoryObjectHomePagePanel ID="BusinessUnitPanel" runat="server" />
