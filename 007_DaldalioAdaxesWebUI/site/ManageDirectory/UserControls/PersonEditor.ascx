<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.PersonEditor" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="PersonHeader" Src="~/ManageDirectory/UserControls/PersonHeader.ascx" %>
<table><tr id="ObjHeaderRow" runat="server"><td></td></tr></table>
<uc:PersonHeader ID="UserHeader" runat="server" />
<c1:DirectoryObjectFormView ID="MV" runat="server" />
