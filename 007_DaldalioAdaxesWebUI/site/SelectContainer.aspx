<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.SelectContainer" MasterPageFile="~/Common/MasterPages/Dialog.Master" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<adx:SelectDirectoryContainerControl ID="SCtrl" runat="server" />
</asp:Content>
