namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Timestamp
{
    partial class TimestampPanelEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimestampPanelEditor));
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.calendar = new System.Windows.Forms.MonthCalendar();
            this.timeLabel = new System.Windows.Forms.Label();
            this.unspecifiedRb = new System.Windows.Forms.RadioButton();
            this.neverRb = new System.Windows.Forms.RadioButton();
            this.dateRb = new System.Windows.Forms.RadioButton();
            this.calendarHidePanel = new TransparentPanel();
            this.timePickerHidePanel = new TransparentPanel();
            this.containerPanel = new System.Windows.Forms.Panel();
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // timePicker
            // 
            resources.ApplyResources(this.timePicker, "timePicker");
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowUpDown = true;
            this.timePicker.Value = new System.DateTime(2014, 5, 23, 0, 0, 0, 0);
            // 
            // calendar
            // 
            resources.ApplyResources(this.calendar, "calendar");
            this.calendar.MaxSelectionCount = 1;
            this.calendar.Name = "calendar";
            // 
            // timeLabel
            // 
            resources.ApplyResources(this.timeLabel, "timeLabel");
            this.timeLabel.Name = "timeLabel";
            // 
            // unspecifiedRb
            // 
            resources.ApplyResources(this.unspecifiedRb, "unspecifiedRb");
            this.unspecifiedRb.Name = "unspecifiedRb";
            this.unspecifiedRb.TabStop = true;
            this.unspecifiedRb.UseVisualStyleBackColor = true;
            // 
            // neverRb
            // 
            resources.ApplyResources(this.neverRb, "neverRb");
            this.neverRb.Name = "neverRb";
            this.neverRb.TabStop = true;
            this.neverRb.UseVisualStyleBackColor = true;
            // 
            // dateRb
            // 
            resources.ApplyResources(this.dateRb, "dateRb");
            this.dateRb.Name = "dateRb";
            this.dateRb.TabStop = true;
            this.dateRb.UseVisualStyleBackColor = true;
            // 
            // calendarHidePanel
            // 
            this.calendarHidePanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.calendarHidePanel, "calendarHidePanel");
            this.calendarHidePanel.Name = "calendarHidePanel";
            // 
            // timePickerHidePanel
            // 
            this.timePickerHidePanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.timePickerHidePanel, "timePickerHidePanel");
            this.timePickerHidePanel.Name = "timePickerHidePanel";
            // 
            // containerPanel
            // 
            this.containerPanel.Controls.Add(this.timePickerHidePanel);
            this.containerPanel.Controls.Add(this.calendarHidePanel);
            this.containerPanel.Controls.Add(this.dateRb);
            this.containerPanel.Controls.Add(this.neverRb);
            this.containerPanel.Controls.Add(this.unspecifiedRb);
            this.containerPanel.Controls.Add(this.timePicker);
            this.containerPanel.Controls.Add(this.calendar);
            this.containerPanel.Controls.Add(this.timeLabel);
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Name = "containerPanel";
            // 
            // TimestampPanelEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.Controls.Add(this.containerPanel);
            this.Name = "TimestampPanelEditor";
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DateTimePicker timePicker;
        private System.Windows.Forms.MonthCalendar calendar;
        private System.Windows.Forms.Label timeLabel;
        private System.Windows.Forms.RadioButton unspecifiedRb;
        private System.Windows.Forms.RadioButton neverRb;
        private System.Windows.Forms.RadioButton dateRb;
        private TransparentPanel calendarHidePanel;
        private TransparentPanel timePickerHidePanel;
        private System.Windows.Forms.Panel containerPanel;
    }
}
