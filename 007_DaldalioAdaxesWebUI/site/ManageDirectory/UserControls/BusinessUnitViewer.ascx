<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.BusinessUnitViewer" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SimpleDirectoryObjectHeader" Src="~/ManageDirectory/UserControls/SimpleDirectoryObjectHeader.ascx" %>
<uc:SimpleDirectoryObjectHeader ID="BusinessUnitHeader" runat="server" />
<c1:DirectoryGridView ID="Grid" runat="server" />
