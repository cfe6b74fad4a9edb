<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.PrintObjects" MasterPageFile="~/Common/MasterPages/Print.Master" %>
<%@ Register TagPrefix="grid" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
<grid:DirectoryGridView ID="Gr" runat="server" />
</asp:Content>
