<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.Footer" %>
<asp:Panel ID="FooterPnl" runat="server" />
<asp:Panel ID="FooterContentPnl" runat="server" />
