/*
 * Shows one restore task as a row: three text lines on the left, then a state icon, then a state
 * label with elapsed time, and a full-width error line beneath. The State setter chooses the icon,
 * the state wording and which labels are visible. Error only fills in the error text, and setting
 * State to Failed is what makes that text appear, so a failure needs both.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using ImageResources = Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    using Resources = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;
    internal partial class TaskInfoPane : UserControl, ITaskInfoPane
    {
        /// <summary>
        /// Holds the last value given to State. The setter compares against it before updating and
        /// writes it only after the switch succeeds.
        /// </summary>
        private TaskStates state;
        private Exception error;

        public TaskInfoPane()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the child controls have to exist
            // before handlers can be attached.
            SetupMouseClickHandler();
        }

        private void SetupMouseClickHandler()
        {
            foreach (Control control in this.FilterControls<Control>())
            {
                // Pressing the mouse on any control yielded here moves focus to the whole pane.
                control.MouseDown += (sender, args) => Focus();
            }
        }

        public TaskStates State
        {
            get { return state; }
            set
            {
                // Pending and Cancelled redo their display on every set. The other states update
                // only when the value changes, so setting the same state again keeps any StateText
                // written in between.
                switch (value)
                {
                    case TaskStates.Pending:
                        stateImage.Image = null;
                        stateLabel.Text = GetStateText(value);
                        elapsedLabel.Visible = false;
                        break;

                    case TaskStates.InProgress:
                        if (state != value)
                        {
                            stateImage.Image = ImageResources.InProgress16;
                            stateLabel.Text = GetStateText(value);
                            elapsedLabel.Visible = true;
                        }

                        break;

                    case TaskStates.Cancelling:
                        if (state != value)
                        {
                            stateImage.Image = ImageResources.InProgress16;
                            stateLabel.Text = GetStateText(value);
                            elapsedLabel.Visible = true;
                        }

                        break;

                    case TaskStates.Cancelled:
                        stateImage.Image = null;
                        stateLabel.Text = GetStateText(value);
                        elapsedLabel.Visible = false;
                        break;

                    case TaskStates.Failed:
                        if (state != value)
                        {
                            stateImage.Image = ImageResources.Error16;
                            stateLabel.Text = GetStateText(value);
                            // This is the only place that makes the error label visible. It shows
                            // whatever text the Error setter last put in it.
                            error1Label.Visible = true;
                            elapsedLabel.Visible = true;
                        }

                        break;

                    case TaskStates.Success:
                        if (state != value)
                        {
                            stateImage.Image = ImageResources.Success16;
                            stateLabel.Text = GetStateText(value);
                            elapsedLabel.Visible = true;
                        }

                        break;

                    default:
                        // An unknown value throws before the field is written, so State keeps its
                        // old value.
                        throw new ArgumentOutOfRangeException("value");
                }
                
                state = value;
            }
        }

        /// <summary>
        /// Maps each state to its resource string. Success uses the StateCompleted wording.
        /// </summary>
        private static string GetStateText(TaskStates taskState)
        {
            switch (taskState)
            {
                case TaskStates.Pending:
                    return Resources.StatePending;

                case TaskStates.InProgress:
                    return Resources.StateInProgress;

                case TaskStates.Cancelling:
                    return Resources.StateCancelling;

                case TaskStates.Cancelled:
                    return Resources.StateCancelled;

                case TaskStates.Failed:
                    return Resources.StateFailed;

                case TaskStates.Success:
                    return Resources.StateCompleted;

                default:
                    throw new ArgumentOutOfRangeException("taskState");
            }
        }

        /// <summary>
        /// Text11, Text12 and Text13 read and write the three left-hand lines, from top to bottom.
        /// </summary>
        public string Text11 
        {
            get { return text1Label.Text; }
            set { text1Label.Text = value; }
        }

        public string Text12
        {
            get { return text2Label.Text; }
            set { text2Label.Text = value; }
        }

        public string Text13
        {
            get { return text3Label.Text; }
            set { text3Label.Text = value; }
        }

        /// <summary>
        /// Writes go straight to the label, so a later State change to a new value, or any set to
        /// Pending or Cancelled, replaces them.
        /// </summary>
        public string StateText
        {
            get { return stateLabel.Text; }
            set { stateLabel.Text = value; }
        }

        public string ElapsedText
        {
            get { return elapsedLabel.Text; }
            set { elapsedLabel.Text = value; }
        }

        /// <summary>
        /// This is read-only. The Error setter supplies the text, and it is empty when Error is
        /// null.
        /// </summary>
        public string Error1Text
        {
            get { return error1Label.Text; }
        }

        public Exception Error
        {
            get { return error; }
            set
            {
                error = value;

                if (error == null)
                {
                    error1Label.Text = string.Empty;
                }
                else
                {
                    error1Label.Text = error.Message;
                }
            }
        }

        /// <summary>
        /// Caps the auto-sized error label at the panel's width and leaves its height unlimited
        /// with 0. A long message then wraps onto more lines and the pane grows taller instead of
        /// wider.
        /// </summary>
        private void error1Panel_ClientSizeChanged(object sender, EventArgs e)
        {
            error1Label.MaximumSize = new Size(error1Panel.Width, 0);
        }
    }
}
