<%@ Page Language="C#" Async="true" Inherits="Daldalio.Adaxes.Web.UI.SendMail" MasterPageFile="~/Common/MasterPages/Skeleton.master" %>
<%@ Register TagPrefix="uc" TagName="SendMailControl" Src="~/Mail/UserControls/SendMailControl.ascx" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
</asp:Content>
<asp:Content ContentPlaceHolderID="C1" runat="server">
<uc:SendMailControl ID="SendMailCtrl" runat="server" />
</asp:Content>
