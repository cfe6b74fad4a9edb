<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.DirectoryObjectWithGridViewer" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c2" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="CreateNewRepeater" Src="~/ManageDirectory/UserControls/CreateNewRepeater.ascx" %>
<%@ Register TagPrefix="uc" TagName="SimpleDirectoryObjectHeader" Src="~/ManageDirectory/UserControls/SimpleDirectoryObjectHeader.ascx" %>
<uc:CreateNewRepeater ID="CObjRep" runat="server" />
<uc:SimpleDirectoryObjectHeader ID="HeaderCtrl" runat="server" />
<asp:Panel ID="DVPanel" runat="server" />
<c1:DirectoryObjectDetailsView ID="DV" runat="server" />
<c2:DirectoryGridView ID="Grid" runat="server" />
