<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.PrintObject" MasterPageFile="~/Common/MasterPages/Print.Master" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
<asp:Panel ID="ViewerContainerPanel" runat="server" />
</asp:Content>
