<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.PlainRenameControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SimpleDirectoryObjectHeader" Src="~/ManageDirectory/UserControls/SimpleDirectoryObjectHeader.ascx" %>
<table><tr id="ObjHeaderRow" runat="server"><td></td></tr></table>
<uc:SimpleDirectoryObjectHeader ID="GroupHeader" runat="server" />
<c1:DirectoryObjectFormView ID="MainView" runat="server" />
