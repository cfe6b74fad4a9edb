<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Home.UserControls.ManageGroupMembershipHomeActionControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Home.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c3" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<c1:HomeActionTitleControl ID="TitleCtrl" runat="server" />
<adx:SelectDirectoryObjectControl ID="SGroupCtrl" runat="server" />
<c3:DirectoryObjectMembersControl ID="GrMembersCtrl" runat="server" />
