<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.PlainDirectoryObjectViewer" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SimpleDirectoryObjectHeader" Src="~/ManageDirectory/UserControls/SimpleDirectoryObjectHeader.ascx" %>
<uc:SimpleDirectoryObjectHeader ID="ObjectHeader" runat="server" />
<c1:DirectoryObjectDetailsView ID="DetailsView" runat="server" />
