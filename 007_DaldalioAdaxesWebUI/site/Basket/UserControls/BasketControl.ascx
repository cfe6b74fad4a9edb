<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Basket.UserControls.BasketControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Basket.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:CheckBox ID="PersistBasketCheckBox" runat="server" />
<c1:BasketGridView ID="Grid" runat="server" />
