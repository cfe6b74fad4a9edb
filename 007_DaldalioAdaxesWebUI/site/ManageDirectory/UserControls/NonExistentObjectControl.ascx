<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.NonExistentObjectControl" %>
<asp:Label ID="MessageLabel" runat="server" />
