/*
 * Collects CSS class names as string constants, so code can refer to a class by name instead of
 * repeating the literal. Related names are grouped: button states, calendar parts, pane and form
 * templates, property editor panels, and show/hide helpers. Each member is a const, so its value
 * is copied into every use at compile time, and callers in other assemblies see a changed value
 * only after they are rebuilt.
 */
namespace Daldalio.Adaxes.Web.Utils
{
    public static class CommonCssClasses
    {
        /// <summary>
        /// Hyphenated values such as align-right differ from the camel-case style of most later
        /// values, so check the exact literal rather than deriving it from the member name.
        /// </summary>
        public const string AlignRight = "align-right";
        public const string Bold = "bold";
        public const string Normal = "normal";

        //One template: 'BTN' - button states
        public const string Button = "button";
        /// <summary>
        /// The values of DefaultButton and SelectedButton do not begin with the button value, so
        /// they are standalone classes.
        /// </summary>
        public const string DefaultButton = "defaultButton";
        public const string SelectedButton = "selectedButton";

        //One template: 'CALENDAR' - calendar states
        public const string Calendar = "calendar";
        /// <summary>
        /// Calendar part values follow a calendar- prefix with camel case after the hyphen, as in
        /// calendar-dayHover.
        /// </summary>
        public const string CalendarMonth = "calendar-month";
        public const string CalendarTitle = "calendar-title";
        public const string CalendarDay = "calendar-day";
        public const string CalendarDayHeader = "calendar-dayHeader";
        public const string CalendarDayHover = "calendar-dayHover";
        public const string CalendarNextPrev = "calendar-nextPrev";
        public const string CalendarOtherMonthDay = "calendar-otherMonthDay";
        public const string CalendarSelectedDay = "calendar-selectedDay";
        public const string CalendarSelector = "calendar-selector";

        public const string CheckBox = "checkbox";
        public const string Clear = "clear";
        public const string Content = "content";

        public const string DialogTextBox = "dialogTextBox";
        /// <summary>
        /// The ExchangeDialog value is shortened to exchangeDlg, so the member name and the class
        /// string differ.
        /// </summary>
        public const string ExchangeDialog = "exchangeDlg";
        public const string First = "first";
        public const string FlagEditor = "flagEditor";
        public const string FloatRight = "float-right";
        public const string FloatLeft = "float-left";
        public const string Last = "last";
        public const string Link = "link";
        public const string Loading = "loading";
        public const string LoadingPanel = "loadingPanel";
        /// <summary>
        /// ReadOnlyTextBox maps to readonlyTextBox, with a lower-case o, so the literal cannot be
        /// built from the member name.
        /// </summary>
        public const string ReadOnlyTextBox = "readonlyTextBox";
        public const string Quiet = "quiet";
        public const string TextBox = "textBox";

        public const string Menu = "menu";
        public const string Item = "item";
        public const string ItemWithRollupButton = "itemWithRollupButton";

        /// <summary>
        /// RadioButton maps to the shortened radioBtn.
        /// </summary>
        public const string RadioButton = "radioBtn";

        public const string ToolTip = "toolTip";

        public const string Title = "title";

        //Pane template
        public const string Pane = "pane";
        /// <summary>
        /// Pane part values use a pane- prefix, while DefaultPane and AttentionPane are whole-pane
        /// variants without it.
        /// </summary>
        public const string PaneHeader = "pane-header";
        public const string PaneTitle = "pane-title"; 
        public const string PaneDescription = "pane-description";
        public const string PaneContent = "pane-content";
        public const string PaneFooter = "pane-footer";        
        public const string DefaultPane = "defaultPane";
        public const string AttentionPane = "attentionPane";

        //Form template
        public const string Form = "form";
        public const string FormSection = "form-section";
        /// <summary>
        /// FormMainTable and FormControlCell map to the abbreviated values form-mainTbl and
        /// form-ctrlCell.
        /// </summary>
        public const string FormMainTable = "form-mainTbl";
        public const string FormCell = "form-cell";
        public const string FormNameCell = "form-nameCell";
        public const string FormControlCell = "form-ctrlCell";
        public const string FormButtons = "form-buttons";

        public const string FieldName = "fieldName";
        /// <summary>
        /// The -sm suffix marks a variant of FieldName and matches the naming of ShowSm and HideSm
        /// at the end.
        /// </summary>
        public const string FieldNameSm = "fieldName-sm";
        public const string InlineBlock = "inline-block";

        public const string AccountOverlaySmallIcon = "accountOverlaySmall";
        public const string AccountOverlayBigIcon = "accountOverlayBig";  
        public const string SearchExtendedTextBox = "searchExTBox";

        public const string Append1 = "append-1";
        public const string Append2 = "append-2";
        public const string Prepend1 = "prepend-1";
        public const string Prepend2 = "prepend-2";

        public const string LongTextCorrectWrap = "long-text-correct-wrap";

        public const string CustomHtmlContainer = "customHtmlContainer";

        /// <summary>
        /// ExAutoRepliesIcons and ExPropertyAutoRepliesIcons hold the same string, so either name
        /// yields the class exPropertyAutoReplies-icon.
        /// </summary>
        public const string ExAutoRepliesIcons = "exPropertyAutoReplies-icon";
        public const string ExPropertyAutoRepliesIcons = "exPropertyAutoReplies-icon";
        public const string ExPropertyIcons = "exProperty-icon";

        //For PropertyEditors
        public const string ShiftedPanel = "shiftedPanel";
        public const string SeparatorPanel = "separatorPanel";
        public const string EditorPanel = "editorPanel";
        public const string WarningPanel = "warningPanel";
        public const string TitlePanel = "titlePanel";
        public const string TitlePanelTip = "titlePanel-tip";

        /// <summary>
        /// These three member names end in CssClass while their neighbours do not, and that suffix
        /// is not part of the value.
        /// </summary>
        public const string SeparatorTitleCssClass = "separatorTitle";
        public const string DefaultValueLabelCssClass = "defaultValueLabel";
        public const string ColoredTitle = "coloredTitle";
        public const string HelpPanelCssClass = "helpPanel";
        public const string TitleIconLabel = "titleIconLabel";
        public const string HelpTipLabel = "helpTipLabel";

        public const string FirstRow = "firstRow";

        /// <summary>
        /// ShowSm and HideSm form a show/hide pair of classes.
        /// </summary>
        public const string ShowSm = "show-sm";
        public const string HideSm = "hide-sm";
    }
}
