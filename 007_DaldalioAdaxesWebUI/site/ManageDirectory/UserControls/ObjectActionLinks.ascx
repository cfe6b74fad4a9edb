<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ObjectActionsLinks" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c2" Namespace="Daldalio.Adaxes.Web.UI.Favorites.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:PanelWithoutID ID="OperationsPanel" runat="server" />
<adx:OperationPanel ID="EditPanel" runat="server" />
<adx:PanelWithoutID ID="RenamePanel" runat="server" />
<adx:RollupButton ID="RenameRBtn" runat="server" />
<adx:HyperLinkWithoutID ID="RenameLink" runat="server" />
<adx:PanelWithoutID ID="MovePanel" runat="server" />
<c1:MoveObjectTargetContainerSelector ID="MCSelector" runat="server" />
<adx:PanelWithoutID ID="CopyPanel" runat="server" />
<adx:HyperLink ID="CopyLink" runat="server" />
<adx:Panel ID="ExportPanel" runat="server" />
<adx:ExportRollupButton ID="ExportRollupButton" runat="server" />
<adx:Panel ID="DeletePanel" runat="server" />
<adx:LinkButton ID="DeleteLBtn" runat="server" />
<adx:OperationIcon ID="DeleteIcon" runat="server" />
<adx:PanelWithoutID ID="SendMailPanel" runat="server" />
<adx:LinkButton ID="SendMailLinkButton" runat="server" />
<adx:OperationIcon ID="SendMailIcon" runat="server" />
<adx:PanelWithoutID ID="PrintPanel" runat="server" />
<adx:HyperLinkWithoutID ID="PrintLink" runat="server" />
<adx:OperationIcon ID="PrintIcon" runat="server" />
<adx:PanelWithoutID ID="StarPanel" runat="server" />
<c2:FavoriteSwitch ID="FSwitch" runat="server" />
