/*
 * Lets the user pick a date and time: a month calendar chooses the date and an up-down time picker
 * chooses hours and minutes, both in local time. SetData parses the stored value and converts it
 * to local time, and falls back to the current time when parsing fails or the date is outside the
 * calendar range. It then splits the value between the two controls. GetDataFromControls joins the
 * calendar date with the picker's hour and minute, converts the result to UTC and serializes it.
 * Seconds and fractions are always lost on the way.
 */
using System;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using BaseHelper = Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls.Helper;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UtcTime
{
    /// <summary>
    /// UtcTimePanelEditor class allows to edit date and time value.
    /// </summary>
    internal class UtcTimePanelEditor : BasePanelEditor
    {
        private string configType;
        private string propertyName;
        private string data;
        private IAdmServiceSchema serviceSchema;
        private System.ComponentModel.IContainer components;
        private Label dateLabel;
        private Label timeLabel;
        private MonthCalendar calendar;
        private DateTimePicker timePicker;
        private Panel containerPanel;

        public UtcTimePanelEditor()
        {
            this.InitializeComponent();
            this.InitControls();
        }

        internal override void SetData(string configTypeArg, string objectTypeArg,
            string propertyNameArg, string dataArg)
        {
            configType = configTypeArg;
            propertyName = propertyNameArg;
            data = dataArg;

			serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configType);

            DateTime convertedTime;
            // Unparsable input, such as value references, opens the editor on the current time.
            if (!Helper.TryConvertAsUtc(data, out convertedTime))
            {
				convertedTime = DateTime.UtcNow;
            }
            // Both controls show local wall-clock time, so the UTC value is shifted before it is
            // split.
            convertedTime = convertedTime.ToLocalTime();

			// Dates outside the range set in InitControls are replaced with the current local
			// time, so the calendar is only given dates within its bounds.
			if (convertedTime.Date < calendar.MinDate)
			{
				convertedTime = DateTime.Now;
			}
			if (convertedTime.Date > calendar.MaxDate)
			{
				convertedTime = DateTime.Now;
			}
			calendar.SetDate(convertedTime.Date);

            CultureInfo culture = BaseHelper.GetSystemCultureInfo();
			// Time display follows the short time pattern of the system culture; for example,
			// "HH:mm" shows 14:37.
			timePicker.Format = DateTimePickerFormat.Custom;
			timePicker.CustomFormat = culture.DateTimeFormat.ShortTimePattern;

            // Only the picker's hour and minute are read back, so today's date is used for its
            // date part and seconds are zeroed. For example, 14:37:52 appears as 14:37.
            var now = DateTime.Now;
			now = new DateTime(now.Year, now.Month, now.Day,
				convertedTime.Hour, convertedTime.Minute, 0,
                DateTimeKind.Local);

            timePicker.Value = now;
            timePicker.Invalidate(true);
        }

        internal override string GetDataFromControls()
        {
            // MaxSelectionCount is 1, so SelectionStart alone is the chosen date.
            var selectedDate = calendar.SelectionStart;
            var selectedTime = timePicker.Value;

            var selectedDateTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day,
                selectedTime.Hour, selectedTime.Minute, 0, DateTimeKind.Local);
            // The local pick is converted to UTC before serializing. For example, 09:15 at offset
            // +02:00 is saved as 07:15 with a trailing "Z".
            selectedDateTime = selectedDateTime.ToUniversalTime();

            string result = Helper.GetSerializedValue(serviceSchema, propertyName, selectedDateTime);

            return result;
        }

        /// <summary>
        /// No validation is done, and ShowError has nothing to display.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<IErrorInfo> GetErrors()
        {
            yield break;
        }

        internal override void ShowError(IErrorInfo error)
        {
        }

        internal override Control GetControlToFocus()
        {
            return this.calendar;
        }

        /// <summary>
        /// Both controls are bounded by the DateTimePicker limits, the same range Helper.IsValid
        /// accepts.
        /// </summary>
        private void InitControls()
        {
            CultureInfo culture = BaseHelper.GetSystemCultureInfo();
			DateTime min = DateTimePicker.MinimumDateTime;
			DateTime max = DateTimePicker.MaximumDateTime;

			calendar.MinDate = min;
			calendar.MaxDate = max;

			timePicker.MinDate = min;
			timePicker.MaxDate = max;

			timePicker.Format = DateTimePickerFormat.Custom;
			timePicker.CustomFormat = culture.DateTimeFormat.ShortTimePattern;
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from the resource file; the time picker uses the up-down spinner
        /// instead of a drop-down calendar.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UtcTimePanelEditor));
			this.dateLabel = new System.Windows.Forms.Label();
			this.timeLabel = new System.Windows.Forms.Label();
			this.calendar = new System.Windows.Forms.MonthCalendar();
			this.timePicker = new System.Windows.Forms.DateTimePicker();
			this.containerPanel = new System.Windows.Forms.Panel();
			this.containerPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// dateLabel
			//
			resources.ApplyResources(this.dateLabel, "dateLabel");
			this.dateLabel.Name = "dateLabel";
			//
			// timeLabel
			//
			resources.ApplyResources(this.timeLabel, "timeLabel");
			this.timeLabel.Name = "timeLabel";
			//
			// calendar
			//
			resources.ApplyResources(this.calendar, "calendar");
			this.calendar.MaxSelectionCount = 1;
			this.calendar.Name = "calendar";
			//
			// timePicker
			//
			resources.ApplyResources(this.timePicker, "timePicker");
			this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;
			this.timePicker.Value = new System.DateTime(2014, 5, 23, 0, 0, 0, 0);
			//
			// containerPanel
			//
			this.containerPanel.Controls.Add(this.timePicker);
			this.containerPanel.Controls.Add(this.calendar);
			this.containerPanel.Controls.Add(this.timeLabel);
			this.containerPanel.Controls.Add(this.dateLabel);
			resources.ApplyResources(this.containerPanel, "containerPanel");
			this.containerPanel.Name = "containerPanel";
			//
			// UtcTimePanelEditor
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.containerPanel);
			this.Name = "UtcTimePanelEditor";
			this.containerPanel.ResumeLayout(false);
			this.containerPanel.PerformLayout();
			this.ResumeLayout(false);
		}
    }
}
