/*
 * Dialog page that picks a timestamp with three radio options: unspecified, never, or a date from
 * a calendar plus a time picker. SetData maps a serialized value onto the controls, and
 * GetDataFromControls maps them back to 0, long.MaxValue or a file-time tick count, the same
 * values Helper uses. The date controls are enabled only while the date option is checked. When
 * they are disabled, transparent panels cover them, so a click there switches to the date option.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Timestamp
{
    /// <summary>
    /// This is a PanelEditor for Timestamp properties.
    /// </summary>
    internal partial class TimestampPanelEditor : BasePanelEditor
    {
        private string data;


        public TimestampPanelEditor()
        {
            InitializeComponent();
            InitControls();
        }

        internal override void SetData(string configTypeArg, string objectTypeArg, string propertyNameArg, string dataArg)
        {
            data = dataArg;

            bool unspecified, never, selected;
            long val;

            // define default timestemp state
            var localNow = DateTime.Now;
            var selectedDateTime = localNow.ToLocalTime();
            // Text that does not convert shows as unspecified, and the calendar then defaults to
            // today.
            if (!Helper.TryConvert(data, out val))
            {
                unspecified = true;
                never = false;
                selected = false;
            }
            else
            {
                unspecified = AdsLargeInteger.IsUnspecified(val);
                // The conditions exclude each other, so exactly one radio option ends up checked.
                never = !unspecified && AdsLargeInteger.IsNever(val);
                selected = !unspecified && !never;

                if (selected)
                    selectedDateTime = Helper.ToUtcDateTime(val).ToLocalTime();
            }

            // set default 
            if (selectedDateTime.Date < calendar.MinDate)
                selectedDateTime = DateTime.Now;
            // A date outside the calendar range falls back to now, because calendar.SetDate throws
            // for dates outside MinDate and MaxDate.
            if (selectedDateTime.Date > calendar.MaxDate)
                selectedDateTime = DateTime.Now;

            // update calendar
            calendar.SetDate(selectedDateTime.Date);

            // update care about time zone differences
            var provider = BaseControls.Helper.GetSystemCultureInfo();
            timePicker.Format = DateTimePickerFormat.Custom;
            timePicker.CustomFormat = provider.DateTimeFormat.ShortTimePattern;

            // Only the picker's time part is used; its date is set to today, GetDataFromControls
            // takes the date from the calendar, and seconds are dropped.
            var tempDate = DateTime.Now;
            var currentDate = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day,
                                           selectedDateTime.Hour, selectedDateTime.Minute, 0, DateTimeKind.Local);
            timePicker.Value = currentDate;

            // update time radio button
            unspecifiedRb.Checked = unspecified;
            neverRb.Checked = never;
            dateRb.Checked = selected;
            // Called explicitly because setting Checked raises CheckedChanged only when the state
            // actually changes.
            UpdateControlsEnable();
            timePicker.Invalidate(true);
        }

        /// <summary>
        /// Example: calendar day D with the picker at 14:30 builds D 14:30:00 local time, converts
        /// it to UTC and then to a tick count, which is written as invariant digits.
        /// </summary>
        internal override string GetDataFromControls()
        {
            long result;

            if (unspecifiedRb.Checked)
            {
                result = 0;
            }
            else if (neverRb.Checked)
            {
                result = long.MaxValue;
            }
            else
            {
                var dateArg = calendar.SelectionStart;
                var time = timePicker.Value;
                var selectedDate = new DateTime(dateArg.Year, dateArg.Month, dateArg.Day,
                                                time.Hour, time.Minute, 0, DateTimeKind.Local);

                selectedDate = selectedDate.ToUniversalTime();

                result = selectedDate.ToFileTime();
            }

            var data = Helper.GetSerializedValue(result);
            return data;
        }

        /// <summary>
        /// Every combination of control states maps to a value, so there is nothing to report, and
        /// ShowError has nothing to show.
        /// </summary>
        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            yield break;
        }

        internal override void ShowError(IErrorInfo error)
        {
            // no errors here
        }

        internal override Control GetControlToFocus()
        {
            if (unspecifiedRb.Checked)
                return unspecifiedRb;

            if (neverRb.Checked)
                return neverRb;

            return calendar;
        }

        /// <summary>
        /// Both pickers get the DateTimePicker limits, the same range Helper.TryConvert enforces,
        /// so any accepted stored date can be displayed.
        /// </summary>
        private void InitControls()
        {
            var provider = BaseControls.Helper.GetSystemCultureInfo();

            var minValidDateTime = DateTimePicker.MinimumDateTime;
            var maxValidDateTime = DateTimePicker.MaximumDateTime;

            calendar.MinDate = minValidDateTime;
            calendar.MaxDate = maxValidDateTime;

            timePicker.MinDate = minValidDateTime;
            timePicker.MaxDate = maxValidDateTime;
            timePicker.Format = DateTimePickerFormat.Custom;
            timePicker.CustomFormat = provider.DateTimeFormat.ShortTimePattern;

            unspecifiedRb.CheckedChanged += (s, e) => UpdateControlsEnable();
            neverRb.CheckedChanged += (s, e) => UpdateControlsEnable();
            dateRb.CheckedChanged += (s, e) => UpdateControlsEnable();

            // Clicks on the covering panels select the date option.
            calendarHidePanel.Click += (s, e) => UpdateRadioSelection(s);
            timePickerHidePanel.Click += (s, e) => UpdateRadioSelection(s);
        }

        /// <summary>
        /// The covers are sized to the disabled controls and brought to the front so they receive
        /// clicks. Once the date option is checked, the covers are sent behind the live controls.
        /// </summary>
        private void UpdateControlsEnable()
        {
            timePicker.Enabled = dateRb.Checked;
            calendar.Enabled = timePicker.Enabled;
            timeLabel.Enabled = timePicker.Enabled;
            calendarHidePanel.Enabled = !timePicker.Enabled;
            timePickerHidePanel.Enabled = !timePicker.Enabled;

            if (calendarHidePanel.Enabled)
            {
                calendarHidePanel.Location = calendar.Location;
                calendarHidePanel.Size = calendar.Size;
                calendarHidePanel.BringToFront();

                timePickerHidePanel.Location = timePicker.Location;
                timePickerHidePanel.Size = timePicker.Size;
                timePickerHidePanel.BringToFront();
            }
            else
            {
                calendarHidePanel.SendToBack();
                timePickerHidePanel.SendToBack();
            }
        }

        /// <summary>
        /// Checking dateRb raises CheckedChanged, which re-enables the date controls and lowers the
        /// covers. The active control then becomes the clicked time-picker cover, or the calendar
        /// for any other sender. Focus stays put when the sender is not a Control or there is no
        /// parent form.
        /// </summary>
        private void UpdateRadioSelection(object sender)
        {
            if (dateRb.Checked)
                return;

            dateRb.Checked = true;
            var control = sender as Control;

            if (control == null)
                return;

            if (ParentForm == null)
                return;

            // do not change active control if clicked calendar, else will cause latency
            if (ReferenceEquals(timePickerHidePanel, control))
                ParentForm.ActiveControl = control;
            else
                ParentForm.ActiveControl = calendar;
        }
    }
}
