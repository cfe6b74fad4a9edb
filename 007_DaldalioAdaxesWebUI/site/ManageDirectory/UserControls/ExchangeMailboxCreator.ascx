<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ExchangeMailboxCreator" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<h1><asp:Localize ID="TitleLocalize" runat="server" /></h1>
<c1:DirectoryObjectFormView ID="FV" runat="server" />
<c1:DirectoryObjectFormViewPropertiesSection ID="GeneralSection" runat="server" />
<c1:AliasPropertyEditor ID="AliasEditor" runat="server" />
<c1:ExchangeMailboxStoragePropertyEditor ID="StorageEditor" runat="server" />
<adx:PendingOperationPanel ID="POPanel" runat="server" Visible="false" />
<adx:OperationInfoViewer ID="ResultViewer" runat="server" Visible="false" />
