using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents a user interface logon hours editor component that can be put
    /// in a page.
    /// </summary>
    [ClientScriptComponentType("Daldalio.Adaxes.LogonHoursEditor")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/LogonHoursEditor.js")]
    [RequiredScript(typeof(CommonScripts))]
    [RequiredScript(typeof(BalloonExtender))]
    [PersistChildren(true), ValidationProperty("Value"), ParseChildren(false)]
    public class LogonHoursEditor : ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// Id of the table that represents logon hours.
        /// </summary>
        private const string logonHoursTableID = "lh";
        /// <summary>
        /// CSS of the table that represents logon hours.
        /// </summary>
        private const string logonHoursTableCssClass = "logonHoursTable";
        /// <summary>
        /// Fixed css class of the table cell.
        /// </summary>
        private const string cellCssClass = "logonHours";
        /// <summary>
        /// Fixed css class of the legend table cell.
        /// </summary>
        private const string legendCellCssClass = "logonHoursLegend";
        /// <summary>
        /// Id of the legend table.
        /// </summary>
        private const string legendTableID = "lt";
        /// <summary>
        /// Fixed css class of the table legend.
        /// </summary>
        private const string legendTableCssClass = "legendTable";
        /// <summary>
        /// Logon hours table size per byte.
        /// </summary>
        private const int logonHoursSizeInBytes = 21;
        /// <summary>
        /// Number of hours per week.
        /// </summary>
        private const int hoursPerWeek = 24 * 7;
        /// <summary>
        /// Number of hours per day.
        /// </summary>
        private const int hoursPerDay = 24;
        /// <summary>
        /// Logon permitted hour mask.
        /// </summary>
        private const int allowedLogonHourConst = 0xff;

        /// <summary>
        /// Table that represents actual logon hour values.
        /// </summary>
        private Table logonHoursTable;
        /// <summary>
        /// Logon hours value.
        /// </summary>
        private byte[] logonHours;
        /// <summary>
        /// Table that represents logon hours legend.
        /// </summary>
        private Table legendTable;
        /// <summary>
        /// Stores the assigned value for the client script only; the Enabled getter always reports
        /// true, so the server never disables the control itself.
        /// </summary>
        private bool enabled;

        #region  Information about day of the week
        /// <summary>
        /// Names of the days week according to the selected culture and first day of the week.
        /// </summary>
        private string[] dayNames;
        #endregion

        #region  Information about day hours
        /// <summary>
        /// Information about day hours in the selected culture.
        /// </summary>
        private HourInfo[] hours;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="LogonHoursEditor"/> class.
        /// </summary>
        public LogonHoursEditor()
        {
            EnabledClientState = true;
            // The 21 bytes hold 168 bits, one per hour of the week (21 x 8 = 24 x 7).
            logonHours = new byte[logonHoursSizeInBytes];
            // A new editor starts with every hour allowed.
            ResetValue();
        }

        /// <summary>
        /// Gets or sets the cascading styles sheet of the allowed hours.
        /// </summary>
        /// <value>The cascading styles sheet of the allowed hours.</value>
        [ClientProperty, ClientPropertyName("allowedHoursCssClass"), DefaultValue("")]
        public string AllowedHoursCssClass
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("AllowedHoursCssClass", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("AllowedHoursCssClass", value);
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public override bool Enabled
        {
            get
            {
                return true;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the cascading styles sheet of the denied hours.
        /// </summary>
        /// <value>The cascading styles sheet of the denied hours.</value>
        [ClientProperty, ClientPropertyName("deniedHoursCssClass"), DefaultValue("")]
        public string DeniedHoursCssClass
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("DeniedHoursCssClass", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("DeniedHoursCssClass", value);
            }
        }

        /// <summary>
        /// Sets the css class for the logon hours table.
        /// </summary>
        /// <value>The css class for the logon hours table.</value>
        [ClientProperty, ClientPropertyName("logonHoursTableCssClass"), DefaultValue("")]
        public string LogonHoursTableCssClass
        {
            get
            {
                EnsureChildControls();

                return logonHoursTable.CssClass;
            }
            set
            {
                EnsureChildControls();
                logonHoursTable.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public byte[] Value
        {
            get
            {
                // A value with every byte 0xff (all hours allowed) is reported as null, and
                // setting null restores that all-allowed state.
                for (int blockIndex = 0; blockIndex < logonHoursSizeInBytes; blockIndex++)
                {
                    if (logonHours[blockIndex] != allowedLogonHourConst)
                    {
                        // A copy is returned so callers cannot change the editor's state through
                        // the array.
                        return (byte[])logonHours.Clone();
                    }
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    logonHours = new byte[logonHoursSizeInBytes];
                    ResetValue();
                }
                else
                {
                    // The array is copied, not kept; its length is not checked here, and the other
                    // methods read 21 bytes.
                    logonHours = (byte[])value.Clone();
                }
            }
        }

        /// <summary>
        /// Gets or sets the cascading styles sheet of the column headers.
        /// </summary>
        /// <value>The cascading styles sheet of the column headers.</value>
        [ClientProperty, ClientPropertyName("columnHeaderCssClass"), DefaultValue("")]
        public string ColumnHeaderCssClass
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("ColumnHeaderCssClass", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("ColumnHeaderCssClass", value);
            }
        }

        /// <summary>
        /// Gets or sets the cascading styles sheet of the row headers.
        /// </summary>
        /// <value>The cascading styles sheet of the row headers.</value>
        [ClientProperty, ClientPropertyName("rowHeaderCssClass"), DefaultValue("")]
        public string RowHeaderCssClass
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("RowHeaderCssClass", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("RowHeaderCssClass", value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        [ClientProperty, ClientPropertyName("readOnly"), DefaultValue("false")]
        public bool ReadOnly
        {
            get
            {
                return ViewStateAccessor.GetValue<bool>("ReadOnly", false);
            }
            set
            {
                ViewStateAccessor.SetValue<bool>("ReadOnly", value);
            }
        }

        /// <summary>
        /// Gets an System.Web.UI.HtmlTextWriterTag value that corresponds to this Web server control. This property is used primarily by control developers.
        /// </summary>
        /// <value></value>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Gets the names of the days week according to the selected culture and first day of the week.
        /// </summary>
        /// <value>The day names.</value>
        private string[] DayNames
        {
            get
            {
                // Built once per instance from the current culture and cached, so a later culture
                // change in the same request is not reflected.
                if (dayNames == null)
                {
                    string[] defaultDayNames = new string[7];
                    DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
                    defaultDayNames[0] = info.GetDayName(DayOfWeek.Sunday);
                    defaultDayNames[1] = info.GetDayName(DayOfWeek.Monday);
                    defaultDayNames[2] = info.GetDayName(DayOfWeek.Tuesday);
                    defaultDayNames[3] = info.GetDayName(DayOfWeek.Wednesday);
                    defaultDayNames[4] = info.GetDayName(DayOfWeek.Thursday);
                    defaultDayNames[5] = info.GetDayName(DayOfWeek.Friday);
                    defaultDayNames[6] = info.GetDayName(DayOfWeek.Saturday);
                    int firstDayOfWeek = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    // Rotates the Sunday-based names so the culture's first day comes first.
                    // Example: Monday (1) gives Monday..Saturday, then Sunday.
                    if (firstDayOfWeek != 0)
                    {
                        dayNames = new string[7];
                        int index = firstDayOfWeek;
                        for (int newIndex = 0; newIndex < 7; newIndex++)
                        {
                            dayNames[newIndex] = defaultDayNames[index];
                            index++;
                            if (index >= 7)
                            {
                                index -= 7;
                            }
                        }
                    }
                    else
                    {
                        dayNames = defaultDayNames;
                    }
                }
                return dayNames;
            }
        }

        /// <summary>
        /// Gets day hours in the selected culture.
        /// </summary>
        /// <value>Day hours in the selected culture.</value>
        private HourInfo[] Hours
        {
            get
            {
                if (hours == null)
                {
                    // One extra slot repeats midnight so hour 23's end time can be read as
                    // Hours[24].
                    hours = new HourInfo[hoursPerDay + 1];
                    // Starts at midnight of the default date; only the time of day is used.
                    DateTime time = new DateTime();
                    for (int hourIndex = 0; hourIndex < hoursPerDay; hourIndex++)
                    {
                        hours[hourIndex] = new HourInfo(time, CultureInfo.CurrentCulture);
                        time = time.AddHours(1);
                    }
                    hours[hoursPerDay] = hours[0];
                }
                return hours;
            }
        }

        /// <summary>
        /// Adds the client side properties of the logon hours editor to the script descriptor.
        /// </summary>
        /// <param name="descriptor">The script descriptor to populate.</param>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);
            // The table element is registered under the name held in the CSS class constant,
            // "logonHoursTable".
            descriptor.AddElementProperty(logonHoursTableCssClass, logonHoursTable.ClientID);

            descriptor.AddProperty("enabled", enabled);

            descriptor.AddProperty("disabledBalloonTitle", global::Resources.Strings.AccessDenied);
            descriptor.AddProperty("disabledBalloonText", global::Resources.ManageDirectoryStrings.YouAreNotAllowedToChangeProperty);
        }

        /// <summary>
        /// Creates child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            Table controlTable = new Table();
            Controls.Add(controlTable);
            TableRow mainTableRow = new TableRow();
            controlTable.Rows.Add(mainTableRow);
            TableCell mainTableLogonHoursCell = new TableCell();
            mainTableLogonHoursCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            mainTableLogonHoursCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            mainTableRow.Cells.Add(mainTableLogonHoursCell);
            CreateLogonHoursTable(mainTableLogonHoursCell);

            mainTableRow = new TableRow();
            controlTable.Rows.Add(mainTableRow);
            TableCell mainTableLegendCell = new TableCell();
            mainTableLegendCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            mainTableLegendCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            mainTableLegendCell.ColumnSpan = 2;
            mainTableLegendCell.HorizontalAlign = HorizontalAlign.Center;
            mainTableRow.Cells.Add(mainTableLegendCell);
            CreateLegendTable(mainTableLegendCell);
        }

        /// <summary>
        /// When overridden in a derived class loads the state of the client after restoring the client state saved during a previous page request for the client.
        /// </summary>
        /// <param name="source">The client state to be restored after being saved during a previous page request.</param>
        protected override void LoadClientState(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            // Client state must hold exactly one character per hour of the week (168); any other
            // length keeps the current value.
            if (source.Length != hoursPerWeek)
            {
                return;
            }
            // The client string is in display order, starting on the culture's first day; it is
            // rotated back to Sunday-first order before decoding.
            string hourString = HandleFirstDayOfWeek(source, FirstDayOfWeekOffset.Restore);
            // All bits are set first and then cleared for every hour whose character is not '1'.
            ResetValue();
            for (int blockIndex = 0; blockIndex < logonHoursSizeInBytes; blockIndex++)
            {
                for (int bitIndex = 0; bitIndex < 8; bitIndex++)
                {
                    // Hour n maps to byte n / 8, bit n % 8. Example: hour 10 is bit 2 of byte 1.
                    int hourIndex = blockIndex * 8 + bitIndex;
                    // Any character other than '1' denies the hour.
                    int mask = hourString[hourIndex].Equals('1') 
                        ? allowedLogonHourConst : allowedLogonHourConst ^ (1 << bitIndex);
                    logonHours[blockIndex] = (byte)(logonHours[blockIndex] & mask);
                }
            }
        }

        /// <summary>
        /// Sends server control content to a provided writer, which writes content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The System.Web.UI.HtmlTextWriter object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (!ReadOnly)
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
            }
            else //switch to default mouse cursor
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "default");
            }

            // In read-only mode an all-allowed or all-denied week is shown as a single word
            // instead of the grid.
            if (ReadOnly)
            {
                byte[] value = Value;
                bool anytime = true;
                bool never = false;
                // A null Value means every hour is allowed, so anytime stays true and never stays
                // false.
                if (value != null)
                {
                    never = true;
                    for (int index = 0; index < value.Length; index++)
                    {
                        if (value[index] != allowedLogonHourConst)
                        {
                            anytime = false;
                        }
                        if (value[index] != 0)
                        {
                            never = false;
                        }
                    }
                }

                if (anytime)
                {
                    writer.WriteLine(global::Resources.Strings.Anytime);
                    return;
                }
                if (never)
                {
                    writer.WriteLine(global::Resources.Strings.Never);
                    return;
                }
            }
            
            base.Render(writer);
        }

        /// <summary>
        /// When overridden in a derived class, saves any server control view-state changes that have occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// Returns the server control's current view state. If there is no view state associated with the control, it returns null.
        /// </returns>
        protected override string SaveClientState()
        {
            StringBuilder indicatorStringBuilder = new StringBuilder();
            for (int blockIndex = 0; blockIndex < logonHoursSizeInBytes; blockIndex++)
            {
                for (int bitIndex = 0; bitIndex < 8; bitIndex++)
                {
                    // Writes one '0' or '1' per hour, low bit first within each byte, matching the
                    // decoding in LoadClientState.
                    indicatorStringBuilder.Append((logonHours[blockIndex] >> bitIndex) & 1);
                }
            }
            // Rotated into display order so the client grid rows line up with the rotated DayNames
            // rows.
            return HandleFirstDayOfWeek(indicatorStringBuilder.ToString(), FirstDayOfWeekOffset.Include);
        }

        /// <summary>
        /// Creates logon hours table.
        /// </summary>
        /// <param name="cell">The cell where logon hours table must be placed.</param>
        private void CreateLogonHoursTable(TableCell cell)
        {
            logonHoursTable = new Table();
            logonHoursTable.ID = logonHoursTableID;
            logonHoursTable.CssClass = logonHoursTableCssClass;
            cell.Controls.Add(logonHoursTable);

            TableRow headRow = new TableRow();
            logonHoursTable.Rows.Add(headRow);

            DateTimeFormatInfo formatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            // The header row uses one cell per two hours after an empty first cell, giving 1 + 12
            // cells over the 1 + 24 columns.
            for (int columnIndex = 0; columnIndex <= hoursPerDay; columnIndex += 2)
            {
                headRow.Cells.Add(CreateColumnHeaderCell(columnIndex, formatInfo.TimeSeparator));
            }
            TableRow headHoursRow = new TableRow();
            logonHoursTable.Rows.Add(headHoursRow);
            // Index 0 is the corner cell above the day names; indexes 1 to 24 stand for the hour
            // columns.
            for (int columnIndex = 0; columnIndex <= hoursPerDay; columnIndex++)
            {
                headHoursRow.Cells.Add(CreateHourColumnHeaderCell(columnIndex));
            }

            foreach (string dayName in DayNames)
            {
                TableRow row = new TableRow();
                logonHoursTable.Rows.Add(row);
                row.Cells.Add(CreateRowHeaderCell(dayName));
                // The rows follow DayNames, so they start on the culture's first day, the same
                // order the client state uses.
                for (int cellIndex = 0; cellIndex < hoursPerDay; cellIndex++)
                {
                    row.Cells.Add(CreateLogonHoursCell(dayName, cellIndex));
                }
            }
        }

        /// <summary>
        /// Creates column header cell.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="timeSeparator">The time separator.</param>
        private TableCell CreateColumnHeaderCell(int columnIndex, string timeSeparator)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            cell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            cell.Style.Add(HtmlTextWriterStyle.Cursor, "default");
            cell.Style.Add(HtmlTextWriterStyle.VerticalAlign, "bottom");
            // Column 0 sits above the day-name column and has no label. Other columns span two
            // hours and show the hour that starts the span.
            if (columnIndex != 0)//0is empty
            {
                cell.ColumnSpan = 2;
                cell.CssClass = cellCssClass + " " + ColumnHeaderCssClass;
                Common.Controls.Label label = new Common.Controls.Label();
                // Example: columnIndex 2 shows hour 0 and columnIndex 24 shows hour 22.
                label.Text = Hours[columnIndex - 2].ShortString;
                cell.Controls.Add(label);
            }
            return cell;
        }

        /// <summary>
        /// Creates hour column header cell.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        private TableCell CreateHourColumnHeaderCell(int columnIndex)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            if (columnIndex == 0)
            {
                cell.ToolTip = global::Resources.Strings.LogonHoursAlways;
            }
            else
            {
            	cell.CssClass = cellCssClass + " " + ColumnHeaderCssClass;
                cell.ToolTip = String.Format(CultureInfo.CurrentCulture,
                    global::Resources.Strings.LogonHoursDaysPeriodTemplate, DayNames[0], DayNames[6], Hours[columnIndex - 1].LongString, Hours[columnIndex].LongString);
            }
            return cell;
        }

        /// <summary>
        /// Creates logon hours cell.
        /// </summary>
        /// <param name="dayName">Name of the day.</param>
        /// <param name="cellIndex">Index of the cell.</param>
        private TableCell CreateLogonHoursCell(string dayName, int cellIndex)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            cell.CssClass = cellCssClass;
            cell.ToolTip = String.Format(CultureInfo.CurrentCulture,
                global::Resources.Strings.LogonHoursDayTemplate, dayName, Hours[cellIndex].LongString, Hours[cellIndex + 1].LongString);
            return cell;
        }

        /// <summary>
        /// Creates row header cell.
        /// </summary>
        /// <param name="dayName">Name of the day.</param>
        private TableCell CreateRowHeaderCell(string dayName)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            cell.Style.Add(HtmlTextWriterStyle.PaddingLeft, "3px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingRight, "3px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingTop, "0px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingBottom, "0px");
            cell.HorizontalAlign = HorizontalAlign.Left;
            cell.ToolTip = global::Resources.Strings.LogonHoursAllDay;
            cell.CssClass = RowHeaderCssClass;

            Common.Controls.Label label = new Common.Controls.Label();
            label.Text = dayName + " ";
            cell.Controls.Add(label);
            return cell;
        }

        /// <summary>
        /// Creates the legend table.
        /// </summary>
        /// <param name="cell">The cell where the legend table must be placed.</param>
        private void CreateLegendTable(TableCell cell)
        {
            legendTable = new Table();
            legendTable.ID = legendTableID;
            legendTable.CssClass = legendTableCssClass;
            legendTable.HorizontalAlign = HorizontalAlign.Center;
            cell.Controls.Add(legendTable);

            TableRow legendTableRow = new TableRow();
            legendTable.Rows.Add(legendTableRow);

            legendTableRow.Cells.Add(CreateLegendTableCell(HorizontalAlign.Right, AllowedHoursCssClass, global::Resources.Strings.LogonPermitted));
            legendTableRow.Cells.Add(CreateLegendTableCell(HorizontalAlign.Left, DeniedHoursCssClass, global::Resources.Strings.LogonDenied));
        }

        private static TableCell CreateLegendTableCell(HorizontalAlign tableAlign, string cssClass, string description)
        {
            TableCell legendTableCell = new TableCell();
            legendTableCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            legendTableCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            Table legendColumn = new Table();
            legendColumn.HorizontalAlign = tableAlign;
            legendTableCell.Controls.Add(legendColumn);
            TableRow legendRow = new TableRow();
            legendColumn.Rows.Add(legendRow);
            TableCell legendCell = new TableCell();
            legendCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            legendCell.CssClass = legendCellCssClass + " " + cssClass;
            legendRow.Cells.Add(legendCell);
            legendCell = new TableCell();
            legendCell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingLeft, "3px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingRight, "3px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingTop, "0px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingBottom, "0px");
            legendCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            legendCell.HorizontalAlign = HorizontalAlign.Left;
            Common.Controls.Label label = new Common.Controls.Label();
            label.Text = description + " ";
            legendCell.Controls.Add(label);
            legendRow.Cells.Add(legendCell);
            return legendTableCell;
        }

        /// <summary>
        /// Locates the offset of day start.
        /// </summary>
        /// <param name="logonHourString">The logon hour string.</param>
        /// <param name="firstDayOfWeekOffset">The <see cref="FirstDayOfWeekOffset" /> value.</param>
        /// <returns>Day start offset related to the beginning of the string.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Simple logic")]
        private static string HandleFirstDayOfWeek(string logonHourString, FirstDayOfWeekOffset firstDayOfWeekOffset)
        {
            int firstDayOfWeek = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            if (firstDayOfWeek == 0)
            {
                return logonHourString;
            }
            // Moves whole days by hours. Example: Monday first (1) gives offset 24, so Include
            // moves the first 24 characters (Sunday) to the end.
            int offset = firstDayOfWeek * hoursPerDay;
            if (firstDayOfWeekOffset == FirstDayOfWeekOffset.Include)
            {
                return logonHourString.Substring(offset) + logonHourString.Remove(offset);
            }
            else if (firstDayOfWeekOffset == FirstDayOfWeekOffset.Restore)
            {
                // Reverses Include by moving the last offset characters back to the front.
                // Example: offset 24 moves the final 24 characters (Sunday) to the start.
                int stringOffset = logonHourString.Length - offset;
                return logonHourString.Substring(stringOffset) + logonHourString.Remove(stringOffset);
            }
            return logonHourString;
        }

        /// <summary>
        /// Resets all the hours to default value.
        /// </summary>
        private void ResetValue()
        {
            for (int blockIndex = 0; blockIndex < logonHoursSizeInBytes; blockIndex++)
            {
                logonHours[blockIndex] = allowedLogonHourConst;
            }
        }

        /// <summary>
        /// Offset starting from the first day of the week.
        /// </summary>
        internal enum FirstDayOfWeekOffset
        {
            /// <summary>
            /// All the elements are included in the offset.
            /// </summary>
            Include,
            /// <summary>
            /// All the elements in the offset are restored to the beginning of the string.
            /// All the other elements are shifted to the end.
            /// </summary>
            Restore
        }

        /// <summary>
        /// Represents hour information.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812")]
        private class HourInfo
        {
            /// <summary>
            /// Short string.
            /// </summary>
            private string shortString;
            /// <summary>
            /// Long string.
            /// </summary>
            private string longString;

            /// <summary>
            /// Initializes a new instance of the <see cref="HourInfo"/> class.
            /// </summary>
            /// <param name="value">The time.</param>
            /// <param name="cultureInfo">The culture info.</param>
            public HourInfo(DateTime value, CultureInfo cultureInfo)
            {
                longString = value.ToString("t", cultureInfo);
                // The short label uses a single-character pattern ("%H" or "%h") so it is read as
                // a custom format, giving "13" or "1" instead of a standard format.
                if (Is24HoursFormat(cultureInfo))
                {
                    shortString = value.ToString("%H", cultureInfo);
                }
                else
                {
                    shortString = value.ToString("%h", cultureInfo);
                }
            }

            /// <summary>
            /// Gets the short string.
            /// </summary>
            /// <value>The short string.</value>
            public string ShortString
            {
                get
                {
                    return shortString;
                }
            }

            /// <summary>
            /// Gets the long string.
            /// </summary>
            /// <value>The long string.</value>
            public string LongString
            {
                get
                {
                    return longString;
                }
            }

            /// <summary>
            /// Determines whether culture info uses 24 hours format.
            /// </summary>
            /// <param name="cultureInfo">The culture info.</param>
            /// <returns>
            /// 	<c>true</c> if culture info uses 24 hours format; otherwise, <c>false</c>.
            /// </returns>
            private static bool Is24HoursFormat(CultureInfo cultureInfo)
            {
                for (int index = 0; index < cultureInfo.DateTimeFormat.ShortTimePattern.Length; index++)
                {
                    char ch = cultureInfo.DateTimeFormat.ShortTimePattern[index];
                    // A backslash escapes the next character, so an escaped 'H' is skipped and
                    // does not mark the format as 24-hour.
                    if (ch == '\\')
                    {
                        index++;
                    }
                    else if (ch == 'H')
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
