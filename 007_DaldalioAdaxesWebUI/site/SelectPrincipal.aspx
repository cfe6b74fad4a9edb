<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.SelectPrincipal" MasterPageFile="~/Common/MasterPages/Dialog.Master" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<adx:SelectPrincipalControl ID="SCtrl" runat="server" />
</asp:Content>
