<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Search.UserControls.ObjectTypeCheckBoxesPanel" %>
<asp:Panel ID="MainPanel" runat="server" />
<asp:Repeater ID="MainRepeater" runat="server" />
