<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Support" MasterPageFile="~/Common/MasterPages/SimpleMasterPage.Master" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
</asp:Content>
