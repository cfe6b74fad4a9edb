<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.PageSubHeader" %>
<asp:Literal ID="pageSubHeaderLiteral" runat="server" />
