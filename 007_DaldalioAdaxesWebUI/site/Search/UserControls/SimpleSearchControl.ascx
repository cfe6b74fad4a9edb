<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Search.UserControls.SimpleSearchControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ObjectTypeCheckBoxesPanel" Src="~/Search/UserControls/ObjectTypeCheckBoxesPanel.ascx" %>
<div id="HideOptionsPnl" runat="server"></div>
<adx:HyperLink ID="HideOptionsLink" runat="server" />
<div id="ShowOptionsPnl" runat="server"></div>
<adx:HyperLink ID="ShowOptionsLink" runat="server" />
<div id="SearchInPnl" runat="server"></div>
<adx:Image ID="AddValueSampleImg" runat="server" />
<adx:Image ID="RemoveValueSampleImg" runat="server" />
<adx:DirectorySearchBaseObjectEditor ID="BOEditor" runat="server" />
<div id="SearchFormContentPanel" runat="server"></div>
<adx:Panel ID="CriteriasPanel" runat="server" />
<adx:HyperLink ID="AddCriteriaLink" runat="server" />
<div id="SearchFormFooterPanel" runat="server"></div>
<adx:Button ID="SearchButton" runat="server" />
<uc:ObjectTypeCheckBoxesPanel ID="CBPanel" runat="server" />
<adx:RequiredValidator ID="CBPanelRValidator" runat="server" />
<adx:ValidatorCalloutExtender ID="CBPanelRValidatorEx" runat="server" />
<div id="SeparatorPanel" runat="server"></div>
<c1:DirectoryGridView ID="Gr" runat="server" />
