<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.PersonViewer" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="PersonHeader" Src="~/ManageDirectory/UserControls/PersonHeader.ascx" %>
<uc:PersonHeader ID="UserHeader" runat="server" />
<c1:DirectoryObjectDetailsView ID="DetailsView" runat="server" />
