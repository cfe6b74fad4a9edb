<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Search.UserControls.AlphabeticalSearchControl" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls.GridView" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ObjectTypeCheckBoxesPanel" Src="~/Search/UserControls/ObjectTypeCheckBoxesPanel.ascx" %>
<adx:DirectorySearchBaseObjectEditor ID="BOEditor" runat="server" />
<asp:UpdatePanel ID="GridUpdatePanel" runat="server" />
<asp:Panel ID="LettersPanel" runat="server" />
<asp:Repeater ID="LettersRepeater" runat="server" />
<asp:DropDownList ID="LanguagesDropDownList" runat="server" />
<asp:Panel ID="ObjectTypeCheckBoxesPanel" runat="server" />
<uc:ObjectTypeCheckBoxesPanel ID="CBPanel" runat="server" />
<adx:PanelWithoutID ID="Separator" runat="server" />
<c1:DirectoryGridView ID="Gr" runat="server" />
