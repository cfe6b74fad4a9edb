<%@ Page Language="C#" Inherits="Daldalio.Adaxes.Web.UI.PrintReport" MasterPageFile="~/Common/MasterPages/Print.Master" %>
<%@ Register TagPrefix="uc" TagName="OperationResultViewer" Src="~/Common/UserControls/OperationResultViewer.ascx" %>
<%@ Register TagPrefix="uc" TagName="ReportViewer" Src="~/Reports/UserControls/ReportViewer.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
<uc:OperationResultViewer ID="OperationResultViewer" runat="server" />
<uc:ReportViewer ID="ReportViewer" runat="server" />
</asp:Content>
