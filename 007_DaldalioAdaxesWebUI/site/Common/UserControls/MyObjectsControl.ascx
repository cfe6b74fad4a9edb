<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.MyObjectsControl" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SimpleHeader" Src="~/Common/UserControls/SimpleHeader.ascx" %>
<uc:SimpleHeader ID="Header" runat="server" />
<c1:DirectoryGridView ID="Gr" runat="server" />
<adx:Panel ID="MessagePanel" runat="server" />
