/*
 * Renders a weekly logon-hours grid and a legend. The grid has seven day rows of 24 hour cells. It
 * carries the schedule between server and client script as a 168-character string of '1' and '0'.
 * The schedule is held in a 21-byte array where each bit is one hour and a set bit means logon is
 * allowed. SaveClientState turns the array into the string and LoadClientState parses a posted
 * string back. Both rotate the string so it starts on the current culture's first day of week,
 * which matches the row order built from DayNames. In read-only mode Render may print a single
 * word instead of the grid.
 */
using System;
using System.Web.UI;
using System.Globalization;
using Daldalio.Adaxes.Web.UI.Common;
using ScriptControlBase = Daldalio.Adaxes.Web.UI.Common.Controls.ScriptControlBase;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Text;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    [ClientScriptComponentType("Daldalio.Adaxes.LogonHoursControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/LogonHoursControl.js")]
    [ParseChildren(false)]
    [RequiredScript(typeof(CommonScripts))]
    [PersistChildren(true)]
    public class LogonHours : ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// Server ID of the grid table; its generated ClientID is what BuildScriptDescriptor hands
        /// to the client script.
        /// </summary>
        private const string logonHoursTableID = "lh";
        private const string logonHoursTableCssClass = "logonHoursTable";
        private const string cellCssClass = "logonHours";
        private const string legendCellCssClass = "logonHoursLegend";
        private const string legendTableID = "lt";
        private const string legendTableCssClass = "legendTable";
        /// <summary>
        /// 21 bytes times 8 bits gives 168 bits, one per hour of the week, matching hoursPerWeek.
        /// </summary>
        private const int logonHoursSizeInBytes = 21;
        private const int hoursPerWeek = 168;
        private const int hoursPerDay = 24;
        /// <summary>
        /// A byte with all eight bits set, meaning all eight hours it covers are allowed;
        /// ResetValue fills the array with it.
        /// </summary>
        private const int allowedLogonHourConst = 255;

        /// <summary>
        /// Built in CreateLogonHoursTable; Render, BuildScriptDescriptor and
        /// LogonHoursTableCssClass dereference it, so the child controls must exist before they
        /// run.
        /// </summary>
        private Table logonHoursTable;
        private Table legendTable;

        /// <summary>
        /// Direction passed to HandleFirstDayOfWeek: Include rotates a Sunday-based string to start
        /// at the culture's first day, and Restore rotates it back.
        /// </summary>
        internal enum FirstDayOfWeekOffset
        {
            Include,
            Restore
        }

        /// <summary>
        /// Lazily filled caches for DayNames and Hours, built from the culture that is current at
        /// first access.
        /// </summary>
        private string[] dayNames;
        private string[] hours;
        /// <summary>
        /// The schedule; bit d of byte i is hour i*8+d of the week, counted from the start of the
        /// Sunday-based string.
        /// </summary>
        private byte[] logonHours;
        /// <summary>
        /// Holds the value given to the Enabled setter; it is sent to the client as "enabled" and
        /// decides the cursor style in Render.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Turns on client state for the schedule string; the array starts with every hour allowed.
        /// </summary>
        public LogonHours()
        {
            EnabledClientState = true;
            logonHours = new byte[logonHoursSizeInBytes];
            ResetValue();
        }

        [ClientProperty]
        [ClientPropertyName("allowedHoursCssClass")]
        [DefaultValue("")]
        public string AllowedHoursCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("AllowedHoursCssClass", string.Empty);; }
            set { ViewStateAccessor.SetValue<string>("AllowedHoursCssClass", value); }
        }

        /// <summary>
        /// The getter reports true whatever was set; the set value reaches only the private enabled
        /// field.
        /// </summary>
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

        [ClientProperty]
        [ClientPropertyName("deniedHoursCssClass")]
        [DefaultValue("")]
        public string DeniedHoursCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("DeniedHoursCssClass", string.Empty); ; }
            set { ViewStateAccessor.SetValue<string>("DeniedHoursCssClass", value); ; }
        }

        /// <summary>
        /// Reads and writes the grid table's own CssClass, so it forces the child controls to be
        /// built first; CreateLogonHoursTable sets the starting class from the
        /// logonHoursTableCssClass constant.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("logonHoursTableCssClass")]
        [DefaultValue("")]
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
        /// The getter returns null when every byte is 255, that is when all 168 hours are allowed,
        /// and otherwise a copy the caller can change freely; the setter treats null as all hours
        /// allowed and otherwise stores a copy.
        /// </summary>
        public byte[] Value
        {
            get
            {
                for (int i = 0; i < logonHoursSizeInBytes; i++)
                {
                    if (logonHours[i] != allowedLogonHourConst)
                    {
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

                    return;
                }

                logonHours = (byte[])value.Clone();
            }
        }

        [ClientProperty]
        [ClientPropertyName("columnHeaderCssClass")]
        [DefaultValue("")]
        public string ColumnHeaderCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("ColumnHeaderCssClass", string.Empty); ; }
            set { ViewStateAccessor.SetValue<string>("ColumnHeaderCssClass", value); ; }
        }

        [ClientProperty]
        [ClientPropertyName("rowHeaderCssClass")]
        [DefaultValue("")]
        public string RowHeaderCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("RowHeaderCssClass", string.Empty); ; }
            set { ViewStateAccessor.SetValue<string>("RowHeaderCssClass", value); ; }
        }

        [ClientProperty]
        [ClientPropertyName("readOnly")]
        [DefaultValue("false")]
        public bool ReadOnly
        {
            get { return ViewStateAccessor.GetValue<bool>("ReadOnly", false); }
            set { ViewStateAccessor.SetValue<bool>("ReadOnly", value); }
        }

        /// <summary>
        /// The outer element is a div that wraps the layout table.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Day names of the current culture in display order, starting at the culture's first day
        /// of week; with Monday first the order is Monday through Saturday, then Sunday.
        /// </summary>
        private string[] DayNames
        {
            get
            {
                if (dayNames == null)
                {
                    string[] names = new string[7];
                    DateTimeFormatInfo dateFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;

                    names[(int)DayOfWeek.Sunday] = dateFormatInfo.GetDayName(DayOfWeek.Sunday);
                    names[(int)DayOfWeek.Monday] = dateFormatInfo.GetDayName(DayOfWeek.Monday);
                    names[(int)DayOfWeek.Tuesday] = dateFormatInfo.GetDayName(DayOfWeek.Tuesday);
                    names[(int)DayOfWeek.Wednesday] = dateFormatInfo.GetDayName(DayOfWeek.Wednesday);
                    names[(int)DayOfWeek.Thursday] = dateFormatInfo.GetDayName(DayOfWeek.Thursday);
                    names[(int)DayOfWeek.Friday] = dateFormatInfo.GetDayName(DayOfWeek.Friday);
                    names[(int)DayOfWeek.Saturday] = dateFormatInfo.GetDayName(DayOfWeek.Saturday);

                    // Sunday is 0 in DayOfWeek, so any non-zero value needs the names rotated.
                    int firstDayOfWeek = (int)(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);

                    if (firstDayOfWeek != 0)
                    {
                        dayNames = new string[7];
                        int nameIndex = firstDayOfWeek;

                        // Copies seven names starting at firstDayOfWeek and wraps past Saturday;
                        // for firstDayOfWeek 1 the indexes run 1 to 6, then 0.
                        for (int i = 0; i < 7; i++)
                        {
                            dayNames[i] = names[nameIndex++];

                            if (nameIndex >= 7)
                            {
                                nameIndex -= 7;
                            }
                        }
                    }
                    else
                    {
                        dayNames = names;
                    }
                }

                return dayNames;
            }
        }

        /// <summary>
        /// 25 labels for hours 0 through 23 plus a repeat of midnight at index 24, so a cell for
        /// hour i can show the range Hours[i] to Hours[i+1].
        /// </summary>
        private string[] Hours
        {
            get
            {
                if (hours == null)
                {
                    hours = new string[hoursPerDay + 1];

                    // A default DateTime is midnight, so step i formats hour i of a day in the
                    // culture's short time pattern.
                    DateTime dateTime = new DateTime();
                    for (int i = 0; i < hoursPerDay; i++)
                    {
                        string hour = dateTime.ToString("t", CultureInfo.CurrentCulture);

                        // Drops one leading zero from a two-digit hour, so "09:00" becomes "9:00";
                        // "0:00" is kept because its second character is ':'.
                        hours[i] = hour.IndexOf("0") == 0 && hour[1] != ':' ? hour.Remove(0, 1) : hour;

                        dateTime = dateTime.AddHours(1.0);
                    }

                    // The last boundary wraps to midnight of the next day.
                    hours[hoursPerDay] = hours[0];
                }

                return hours;
            }
        }

        /// <summary>
        /// Passes the grid table's client ID as an element property, named by the
        /// logonHoursTableCssClass constant, and the enabled flag to the client component.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            base.BuildScriptDescriptor(descriptor);

            descriptor.AddElementProperty(logonHoursTableCssClass, logonHoursTable.ClientID);

            descriptor.AddProperty("enabled", enabled);
        }

        /// <summary>
        /// Lays out a two-row outer table: the grid in the first row and the centred legend in the
        /// second, in a cell spanning two columns; both cells have zero border and padding.
        /// </summary>
        protected override void CreateChildControls()
        {
            Table mainTable = new Table();
            Controls.Add(mainTable);

            TableRow row = new TableRow();
            mainTable.Rows.Add(row);

            TableCell currentCell = new TableCell();
            currentCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            currentCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            row.Cells.Add(currentCell);

            CreateLogonHoursTable(currentCell);

            row = new TableRow();
            mainTable.Rows.Add(row);

            currentCell = new TableCell();
            currentCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            currentCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            currentCell.ColumnSpan = 2;
            currentCell.HorizontalAlign = HorizontalAlign.Center;
            row.Cells.Add(currentCell);

            CreateLegendTable(currentCell);
        }

        /// <summary>
        /// Ignores empty or wrong-length input and leaves the current schedule unchanged; otherwise
        /// it undoes the first-day rotation and rebuilds the bits from scratch.
        /// </summary>
        protected override void LoadClientState(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            if (source.Length != hoursPerWeek)
            {
                return;
            }

            string originalString = HandleFirstDayOfWeek(source, FirstDayOfWeekOffset.Restore);

            // Every bit starts set, so the loop below only needs to clear bits for characters that
            // are not '1'.
            ResetValue();

            for (int i = 0; i < logonHoursSizeInBytes; i++)
            {
                for (int d = 0; d < 8; d++)
                {
                    int position = i * 8 + d;

                    // A '1' leaves the byte as it is, and any other character clears bit d; for
                    // example, if position 9 is '0', byte 1 is ANDed with 255 ^ 2 = 253.
                    int val = originalString[position].Equals('1') ? allowedLogonHourConst : allowedLogonHourConst ^ (1 << d);

                    logonHours[i] &= (byte)val;
                }
            }
        }

        /// <summary>
        /// Sets the cursor again because ReadOnly or enabled may have changed since the table was
        /// built. In read-only mode, a schedule with all hours allowed or none allowed is written
        /// as a single word instead of the grid.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!ReadOnly && enabled)
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
            }
            else
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "default");
            }

            if (ReadOnly)
            {
                // manualy check if the logon hours are allowed or denied
                byte[] bytes = Value;
                bool isAllowedLogon = true;
                bool isDeniedLogon = false;

                if (bytes != null)
                {
                    // it means, that some bites preset in LH string (used, when field is in ReadOnly mode)
                    isDeniedLogon = true;

                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // If at least one bit is 0 then logon can't be allowed
                        if (bytes[i] != allowedLogonHourConst)
                        {
                            isAllowedLogon = false;
                        }

                        if (bytes[i] != 0)
                        {
                            // If at least one bit is not 0 then logon can't be denied
                            isDeniedLogon = false;
                        }
                    }
                }

                // A null Value keeps isAllowedLogon true; an all-zero array leaves only
                // isDeniedLogon true; a mixed schedule falls through to the grid.
                if (isAllowedLogon)
                {
                    writer.WriteLine(Strings.Anytime);
                    return;
                }
                if (isDeniedLogon)
                {
                    writer.WriteLine(Strings.Never);
                    return;
                }
            }

            base.Render(writer);
        }

        /// <summary>
        /// Writes one character per hour, byte by byte and bit 0 first; logonHours[0] = 1 gives
        /// "10000000" as the first eight characters. It then rotates the string to the culture's
        /// first day.
        /// </summary>
        protected override string SaveClientState()
        {
            StringBuilder allLogonHours = new StringBuilder();

            for (int i = 0; i < logonHoursSizeInBytes; i++)
            {
                for (int d = 0; d < 8; d++)
                {
                    allLogonHours.Append(((logonHours[i] >> d) & 1) == 1 ? '1' : '0');
                }
            }

            return HandleFirstDayOfWeek(allLogonHours.ToString(), FirstDayOfWeekOffset.Include);
        }

        /// <summary>
        /// Builds a 25-column grid in DayNames order: a header row of two-hour labels, a row of
        /// per-hour header cells, then one row per day with a name cell and 24 hour cells.
        /// </summary>
        private void CreateLogonHoursTable(TableCell cell)
        {
            logonHoursTable = new Table();
            logonHoursTable.ID = logonHoursTableID;
            logonHoursTable.CssClass = logonHoursTableCssClass;
            cell.Controls.Add(logonHoursTable);

            // Set cursor depending on editing permissions
            if (!ReadOnly)
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
            }
            else
            {
                logonHoursTable.Style.Add(HtmlTextWriterStyle.Cursor, "default");
            }

            // The first row
            TableRow hourRow = new TableRow();
            logonHoursTable.Rows.Add(hourRow);

            // Create all hour header columns. 2-hours duration each.
            String timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            // i runs 0, 2, ..., 24, giving 13 cells: an empty corner for 0 and twelve two-column
            // labels, filling 1 + 24 columns.
            for (int i = 0; i <= hoursPerDay; i += 2)
            {
                hourRow.Cells.Add(CreateColumnHeaderCell(i, timeSeparator));
            }

            // The second row
            TableRow cellRow = new TableRow();
            logonHoursTable.Rows.Add(cellRow);

            // All "hour" columns. 1-hour duration each.
            for (int i = 0; i < hoursPerDay + 1; i++)
            {
                cellRow.Cells.Add(CreateHourColumnHeaderCell(i));
            }

            // All remaining rows
            foreach (string dayName in DayNames)
            {
                TableRow tableRow = new TableRow();
                logonHoursTable.Rows.Add(tableRow);
                tableRow.Cells.Add(CreateRowHeaderCell(dayName));

                for (int i = 0; i < hoursPerDay; i++)
                {
                    tableRow.Cells.Add(CreateLogonHoursCell(dayName, i));
                }
            }
        }

        /// <summary>
        /// Index 0 is the blank corner above the day names. Any other index labels the two hours
        /// starting at Hours[columnIndex - 2], keeping only the text before the culture's time
        /// separator, so "9:00" gives "9".
        /// </summary>
        private TableCell CreateColumnHeaderCell(int columnIndex, string timeSeparator)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            cell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            cell.Style.Add(HtmlTextWriterStyle.Cursor, "default");
            cell.Style.Add(HtmlTextWriterStyle.VerticalAlign, "bottom");

            if (columnIndex != 0)
            {
                cell.ColumnSpan = 2;
                cell.CssClass = cellCssClass + " " + ColumnHeaderCssClass;
                Label lbl = new Label();
                lbl.Text = Hours[columnIndex - 2].Substring(0, Hours[columnIndex - 2].IndexOf(timeSeparator));
                cell.Controls.Add(lbl);
            }

            return cell;
        }

        /// <summary>
        /// Cell 0 sits above the day-name column and carries the always tooltip. Cell i covers hour
        /// i - 1, with a tooltip running from the first to the last day name and from Hours[i - 1]
        /// to Hours[i].
        /// </summary>
        private TableCell CreateHourColumnHeaderCell(int columnIndex)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");

            if (columnIndex == 0)
            {
                cell.ToolTip = Strings.LogonHoursAlways;
            }
            else
            {
                cell.CssClass = cellCssClass + " " + ColumnHeaderCssClass;
                cell.ToolTip = String.Format(
                    CultureInfo.CurrentCulture, Strings.LogonHoursDaysPeriodTemplate, 
                    DayNames[0], DayNames[DayNames.Length - 1],
                    Hours[columnIndex - 1],
                    Hours[columnIndex]);
            }

            return cell;
        }

        /// <summary>
        /// One hour of one day; the tooltip shows the day and the range Hours[cellIndex] to
        /// Hours[cellIndex + 1], where index 24 is the repeated midnight.
        /// </summary>
        private TableCell CreateLogonHoursCell(string dayName, int cellIndex)
        {
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            cell.CssClass = cellCssClass;
            cell.ToolTip = String.Format(
                CultureInfo.CurrentCulture, Strings.LogonHoursDayTemplate, dayName, 
                Hours[cellIndex],
                Hours[cellIndex + 1]);

            return cell;
        }
        /// <summary>
        /// Day-name cell at the start of each day row, with the all-day tooltip.
        /// </summary>
        private TableCell CreateRowHeaderCell(string dayName)
        {
            // Left hours table cell style
            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            cell.Style.Add(HtmlTextWriterStyle.PaddingLeft, "3px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingRight, "3px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingTop, "0px");
            cell.Style.Add(HtmlTextWriterStyle.PaddingBottom, "0px");
            cell.HorizontalAlign = HorizontalAlign.Left;
            cell.ToolTip = Strings.LogonHoursAllDay;
            cell.CssClass = RowHeaderCssClass;
            Label lbl = new Label();
            lbl.Text = dayName;
            cell.Controls.Add(lbl);

            return cell;
        }

        /// <summary>
        /// One row with two cells: permitted in the right-aligned left cell and denied in the
        /// left-aligned right cell, so the two entries meet at the centre.
        /// </summary>
        private void CreateLegendTable(TableCell cell)
        {
            // Legend table
            legendTable = new Table();
            legendTable.ID = legendTableID;
            legendTable.CssClass = legendTableCssClass;
            legendTable.Width = new Unit(100.0, UnitType.Percentage);
            legendTable.HorizontalAlign = HorizontalAlign.Center;
            legendTable.Style.Add(HtmlTextWriterStyle.PaddingTop, "5px");
            legendTable.Style.Add("line-height", "1.3");
            cell.Controls.Add(legendTable);

            // One row
            TableRow row = new TableRow();
            legendTable.Rows.Add(row);

            // Left cell
            row.Cells.Add(CreateLegendTableCell(HorizontalAlign.Right,
                AllowedHoursCssClass, Strings.LogonPermitted));
            // Right cell
            row.Cells.Add(CreateLegendTableCell(HorizontalAlign.Left,
                DeniedHoursCssClass, Strings.LogonDenied));
        }

        /// <summary>
        /// Returns a cell holding a small nested table, aligned as given, with a colour swatch
        /// styled by the legend class plus the given class, followed by a description label.
        /// </summary>
        private static TableCell CreateLegendTableCell(HorizontalAlign tableAlign, string cssClass, string description)
        {
            // Generic part of cell style

            TableCell cell = new TableCell();
            cell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            cell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");

            // Internal cell table
            Table table = new Table();
            table.HorizontalAlign = tableAlign;
            cell.Controls.Add(table);

            // One single row
            TableRow row = new TableRow();
            table.Rows.Add(row);

            // Colored legend cell
            TableCell legendCell = new TableCell();
            legendCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            legendCell.CssClass = legendCellCssClass + ' ' + cssClass;
            row.Cells.Add(legendCell);

            // Right cell with legend's description

            legendCell = new TableCell();
            legendCell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingLeft, "3px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingRight, "3px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingTop, "0px");
            legendCell.Style.Add(HtmlTextWriterStyle.PaddingBottom, "0px");
            legendCell.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            legendCell.HorizontalAlign = HorizontalAlign.Left;
            Label lbl = new Label();
            lbl.Text = description;
            legendCell.Controls.Add(lbl);
            row.Cells.Add(legendCell);

            return cell;
        }

        /// <summary>
        /// Rotates a Sunday-based string by the first day of week times 24 characters. Include
        /// moves the leading days to the end and Restore moves the trailing days to the front, so
        /// each undoes the other. With Monday first, Include returns characters 24 to 167 then 0 to
        /// 23, and Restore moves the last 24 back to the front.
        /// </summary>
        private static string HandleFirstDayOfWeek(string logonHourString, FirstDayOfWeekOffset firstDayOfWeekOffset)
        {
            int firstDayOfWeek = (int)(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);

            if (firstDayOfWeek == 0)
            {
                return logonHourString;
            }

            int offset = firstDayOfWeek * hoursPerDay;

            if (firstDayOfWeekOffset == FirstDayOfWeekOffset.Include)
            {
                return logonHourString.Substring(offset) + logonHourString.Remove(offset);
            }

            if (firstDayOfWeekOffset == FirstDayOfWeekOffset.Restore)
            {
                int offset2 = logonHourString.Length - offset;
                return (logonHourString.Substring(offset2) + logonHourString.Remove(offset2));
            }

            return logonHourString;
        }

        /// <summary>
        /// Sets every byte to 255, meaning every hour is allowed.
        /// </summary>
        private void ResetValue()
        {
            for (int i = 0; i < logonHoursSizeInBytes; i++)
            {
                logonHours[i] = allowedLogonHourConst;
            }
        }
    }
}
