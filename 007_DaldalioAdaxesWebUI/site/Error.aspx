<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Error" %>
<head runat="server"></head>
<form id="ErrorForm" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<asp:Label ID="MessageLabel" runat="server" />
<asp:Panel ID="DetailsPanel" runat="server" />
</form>
