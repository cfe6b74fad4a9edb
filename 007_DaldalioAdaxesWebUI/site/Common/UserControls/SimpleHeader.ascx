<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleHeader" %>
<asp:Panel ID="IconPanel" runat="server" />
<asp:Image ID="IconImg" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
