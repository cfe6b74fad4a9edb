<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.CreateNewRepeater" %>
<asp:Repeater ID="Repeater" runat="server" />
