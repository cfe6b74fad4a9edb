/*
 * Shows one task's progress as a row of text lines, a state icon with its label, an elapsed-time
 * line and an error message. Callers set State to switch the icon, state label and elapsed-time
 * visibility, and set Error to fill the error label. The constructor builds the designer controls
 * first and then hooks MouseDown on every control in the tree, so a click anywhere in the row
 * focuses the pane. FilterControls walks the control tree recursively for that hookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Daldalio.Adaxes.Web.Migration.UI.Properties;
using Daldalio.Adaxes.Web.Migration.UI.Resources;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
	/// <summary>
	/// Pane control, made for <see cref="TaskInfo"/> object.
	/// Displays info about parent <see cref="TaskInfo"/> object.
	/// </summary>
	partial class TaskInfoPane : UserControl, ITaskInfoPane
	{
		#region Fields

		/// <summary>
		/// Last applied state; the setter compares against it to skip repeated UI updates for the
		/// same state.
		/// </summary>
		private TaskStates state;
		private Exception error;

		#endregion

		#region Constructors

		public TaskInfoPane()
		{
			InitializeComponent();

            // Must run after InitializeComponent, because it only hooks controls that already
            // exist in the tree; controls added later get no handler.
            SetupMouseClickHandler();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Depth-first, parent before children, starting with the pane itself, so the pane is a
        /// candidate and is listed first when it matches.
        /// </summary>
        public Control[] FilterControls(Func<Control, bool> isMatch)
        {
            var matches = new List<Control>();
            // Declared as null first so the lambda can call itself recursively through the
            // variable.
            Action<Control> filter = null;
            filter = c =>
            {
                if (isMatch(c))
                {
                    matches.Add(c);
                }

                foreach (var child in c.Controls)
                {
                    filter((Control)child);
                }
            };
            filter(this);
            return matches.ToArray();
        }

        public TControl[] FilterControls<TControl>()
        {
            // With TControl = Control every control matches, so the result is the pane plus all
            // its descendants.
            return FilterControls(c => c is TControl).Cast<TControl>().ToArray();
        }

        #endregion

        private void SetupMouseClickHandler()
        {
            foreach (var control in FilterControls<Control>())
            {
                control.MouseDown += (sender, args) => Focus();
            }
        }

        #region Properties

        public TaskStates State
		{
			get { return state; }
			set
			{
				switch (value)
				{
					// Pending and Cancelled reapply their visuals on every set, even when the
					// state is unchanged.
					case TaskStates.Pending:
						stateImage.Image = null;
						stateLabel.Text = GetStateText(value);
						elapsedLabel.Visible = false;
						break;

					case TaskStates.InProgress:
						// Skips the update when already in this state, so repeated sets do not
						// reload the image or reset the label text.
						if (this.state != value)
						{
							stateImage.Image = Properties.Resources.InProgress16;
							stateLabel.Text = GetStateText(value);
							elapsedLabel.Visible = true;
						}
						break;

					case TaskStates.Cancelling:
						if (this.state != value)
						{
							stateImage.Image = Properties.Resources.InProgress16;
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
						if (this.state != value)
						{
							stateImage.Image = Properties.Resources.Error16;
							stateLabel.Text = GetStateText(value);
							// Only this case touches error1Label; it makes the label visible, and
							// nothing in this setter hides it.
							error1Label.Visible = true;
							elapsedLabel.Visible = true;
						}
						break;

                    case TaskStates.Success:
                        if (this.state != value)
                        {
                            stateImage.Image = Properties.Resources.Success16;
                            stateLabel.Text = GetStateText(value);
                            elapsedLabel.Visible = true;
                        }
                        break;

					default:
						// An undefined enum value throws before the field is written, so the
						// stored state stays as it was.
						throw new ArgumentOutOfRangeException("value");
				}

				// Written after the switch so the guards above compare against the previous state.
				this.state = value;
			}
		}

		private static string GetStateText(TaskStates taskState)
		{
			switch (taskState)
			{
				case TaskStates.Pending:
					return Strings.StatePending;

				case TaskStates.InProgress:
					return Strings.StateInProgress;

				case TaskStates.Cancelling:
					return Strings.StateCancelling;

				case TaskStates.Cancelled:
					return Strings.StateCancelled;

				case TaskStates.Failed:
					return Strings.StateFailed;

				case TaskStates.Success:
					return Strings.StateCompleted;

				default:
					// Same set of six states as the State setter, so both throw on the same
					// undefined values.
					throw new ArgumentOutOfRangeException("taskState");
			}
		}



		public string Text11
		{
			get { return this.text1Label.Text; }
			set { this.text1Label.Text = value; }
		}

		public string Text12
		{
			get { return this.text2Label.Text; }
			set { this.text2Label.Text = value; }
		}



		public string StateText
		{
			get { return this.stateLabel.Text; }
			set { this.stateLabel.Text = value; }
		}

		public string ElapsedText
		{
			get { return this.elapsedLabel.Text; }
			set { this.elapsedLabel.Text = value; }
		}

		public string Error1Text
		{
			get { return error1Label.Text; }
		}

		public Exception Error
		{
			get { return error; }
			set
			{
				// Null clears the label to an empty string; otherwise the label shows only the
				// exception's Message, not inner exceptions.
				error = value;

				if (error == null)
				{
					this.error1Label.Text = string.Empty;
				}
				else
				{
					this.error1Label.Text = error.Message;
				}
			}
		}

		#endregion

		// Private methods

		private void error1Panel_ClientSizeChanged(object sender, EventArgs e)
		{
			// Make sure the error message label gets its MaximumSize right
			// after the container element was resized
			error1Label.MaximumSize = new Size(error1Panel.Width, 0);
		}
	}
}
