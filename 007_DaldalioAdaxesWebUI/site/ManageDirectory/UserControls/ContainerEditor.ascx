<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ContainerEditor" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="CreateNewRepeater" Src="~/ManageDirectory/UserControls/CreateNewRepeater.ascx" %>
<%@ Register TagPrefix="uc" TagName="SimpleDirectoryObjectHeader" Src="~/ManageDirectory/UserControls/SimpleDirectoryObjectHeader.ascx" %>
<table><tr id="NewObjRow" runat="server"><td></td></tr></table>
<uc:CreateNewRepeater ID="CObjRep" runat="server" />
<table><tr id="ObjHeaderRow" runat="server"><td></td></tr></table>
<uc:SimpleDirectoryObjectHeader ID="HeaderCtrl" runat="server" />
<c1:DirectoryObjectFormView ID="MainView" runat="server" />
