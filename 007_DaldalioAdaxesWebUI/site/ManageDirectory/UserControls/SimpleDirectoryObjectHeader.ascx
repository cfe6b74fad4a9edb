<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.SimpleDirectoryObjectHeader" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ObjectActionsLinks" Src="~/ManageDirectory/UserControls/ObjectActionLinks.ascx" %>
<adx:Image ID="ObjectIcon" runat="server" />
<adx:LabelWithoutID ID="NameLabel" runat="server" />
<uc:ObjectActionsLinks ID="ALinks" runat="server" />
<adx:LabelWithoutID ID="DescriptionLabel" runat="server" />
<c1:AdditionalOperationsPanel ID="AOpsPanel" runat="server" />
