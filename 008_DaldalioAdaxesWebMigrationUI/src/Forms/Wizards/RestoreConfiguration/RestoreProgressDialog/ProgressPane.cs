/*
 * Shows the progress of a configuration restore in a dialog pane: one task row is built per map
 * item of a MigrateContext, and the items are restored one after another on a BackgroundWorker.
 * Initialize must be called first; it moves the pane from None to Init, which builds the task rows
 * and starts the worker. The worker sends progress reports back to the UI thread, where they
 * update the task rows, the overall progress bar and the State property. Every state change goes
 * through ChangingState, which accepts only the listed pairs and shows or hides the matching
 * panels, while a timer refreshes the elapsed times until the worker completes.
 */
namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Daldalio.Adaxes.Web.Migration.UI.Utils;

    /// <summary>
    /// Configuration migration progress pane.
    /// </summary>
    internal class ProgressPane : UserControl
    {
        /// <summary>
        /// The container of migration info pane.
        /// </summary>
        private List<TaskInfo> tasks = new List<TaskInfo>();

        /// <summary>
        /// Current migration process context.
        /// </summary>
        private MigrateContext processContext;

        /// <summary>
        /// Time the whole run started; SafeUIUpdatePane subtracts it from the current time to get
        /// the overall elapsed time.
        /// </summary>
        private DateTime startedDate;
        /// <summary>
        /// Overall elapsed time, kept only so the Elapsed property can return it; the label is the
        /// visible copy.
        /// </summary>
        private TimeSpan elapsed;
        /// <summary>
        /// 0 or 1 flag changed through Interlocked; timer_Tick uses it as a guard so a tick that
        /// arrives while an update is still pending returns at once.
        /// </summary>
        private int timerEnabled;

        /// <summary>
        /// Written only by the State setter, after ChangingState has accepted the transition.
        /// </summary>
        private ProcessState state;

        /// <summary>
        /// Progress value used in reports that should move the bar to the start of a task's section
        /// without any animation.
        /// </summary>
        private const int InitProgress = -1;

        /// <summary>
        /// The last displayed schema nitem info pane.
        /// </summary>
        private int lastTaskInView = -1;

        private IContainer components;
        private Panel panel1;
        private Panel bottomPanel;
        private Label elapsedLabel;
        private Panel midPanel;
        private Panel scrollPanel;
        private ProgressBar progressBar;
        private Panel progressBarPanel;
        private BackgroundWorker worker;
        private Panel summaryPanel;
        private Label summaryLabel;
        private Panel buttonsPanel;
        private Panel closeButtonPanel;
        internal Button CloseButton;
        private Panel cancelButtonPanel;
        internal Button CancelButton;
        private System.Windows.Forms.Timer timer;
        private Button copyButton;
        private ImageList imageList;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressPane"/> class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ProgressPane()
        {
            // Designer layout must exist before the button captions are set.
            this.InitializeComponent();
            this.CancelButton.Text = Resources.Strings.Cancel;
            this.CloseButton.Text = Resources.Strings.Close;

            // The setter passes the current field value, and the None-to-None pair is the branch
            // that hides every panel and stops the timer.
            this.State = ProcessState.None;
        }

        /// <summary>
        /// Gets or sets progress pane state.
        /// </summary>
        internal ProcessState State
        {
            get
            {
                return this.state;
            }

            set
            {
                // A rejected pair leaves the state as it was, so callers cannot assume the
                // assignment took effect.
                if (!this.ChangingState(this.state, value))
                {
                    return;
                }

                this.state = value;
            }
        }

        /// <summary>
        /// Gets or sets the elapsed time value.
        /// </summary>
        internal TimeSpan Elapsed
        {
            get
            {
                return this.elapsed;
            }

            set
            {
                // The label is rewritten on every assignment, including the Zero reset done by
                // ChangingState.
                this.elapsed = value;
                this.elapsedLabel.Text = GetElapsedText(this.elapsed);
            }
        }

        /// <summary>
        /// Gets or sets overall migration process progress value.
        /// </summary>
        internal int OverallProgress
        {
            get
            {
                return this.progressBar.Value;
            }

            set
            {
                // Values below the current one are ignored, so the bar never moves backwards;
                // InitProgressBar resets it by writing progressBar.Value directly.
                if (value < this.progressBar.Value)
                {
                    return;
                }

                // Values above the maximum are clamped; for example, with a maximum of 302, a
                // value of 350 sets 302.
                if (value > this.progressBar.Maximum)
                {
                    value = this.progressBar.Maximum;
                }

                // Assigning only when larger skips redundant writes once the value has been
                // clamped to the current one.
                if (value > this.progressBar.Value)
                {
                    this.progressBar.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cancel button state is enabled.
        /// </summary>
        private bool CancelButtonEnabled
        {
            get
            {
                // Counts as enabled only when both the panel and the button are enabled, because
                // ShowFirst can disable the panel without touching the button.
                return this.cancelButtonPanel.Enabled
                    && this.CancelButton.Enabled;
            }

            set
            {
                // Panel and button are set together so that StartCancelling's check sees the same
                // value the user sees.
                this.cancelButtonPanel.Enabled = value;
                this.CancelButton.Enabled = value;
            }
        }

        /// <summary>
        /// Initializes the component with the specified import context.
        /// </summary>
        /// <param name="context">The import context.</param>
        internal void Initialize(MigrateContext context)
        {
            // Must be assigned before the state change below, since the Init branch reads the map
            // from this context and hands it to the worker.
            this.processContext = context;

            // Init is accepted only from None; any other current state is rejected by
            // ChangingState.
            this.State = ProcessState.Init;
        }

        /// <summary>
        /// Adjusts progress pane controls on changing the specified state.
        /// </summary>
        /// <param name="prevState">The current state value.</param>
        /// <param name="nextState">The new state value.</param>
        /// <returns>
        /// <see langword="true"/> if state was changed; <see langword="false"/> if the specified state pair was rejected.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "the method is a switch-by-case statement with minimum complexity")]
        private bool ChangingState(ProcessState prevState, ProcessState nextState)
        {
            // Reset state used by the constructor: the timer is stopped and, because the first
            // argument passed to ShowFirst is null, every panel is hidden.
            if (prevState == ProcessState.None && nextState == ProcessState.None)
            {
                this.timerEnabled = 0;
                this.timer.Enabled = false;

                this.Elapsed = TimeSpan.Zero;
                this.startedDate = DateTime.Now;

                // Null as the first panel means nothing is shown and all the listed panels are
                // hidden.
                ShowFirst(
                    null,
                    this.cancelButtonPanel,
                    this.closeButtonPanel,
                    this.progressBarPanel,
                    this.summaryPanel,
                    this.scrollPanel);

                return true;
            }

            // Start of a run: resets the timers, builds one task row per map item and launches the
            // worker.
            if (prevState == ProcessState.None && nextState == ProcessState.Init)
            {
                // reset all controls
                this.Elapsed = TimeSpan.Zero;

                this.startedDate = DateTime.Now;
                // Flag and timer are switched on together; timer_Tick returns at once while the
                // flag is 0.
                this.timerEnabled = 1;
                this.timer.Enabled = true;

                // Marquee style is used until the first report arrives, because the number of
                // progress units is not set until InProgressBar runs.
                ShowFirst(this.cancelButtonPanel, this.closeButtonPanel);
                this.progressBar.Style = ProgressBarStyle.Marquee;
                ShowFirst(this.progressBarPanel, this.summaryPanel);

                // Layout is suspended and the panel hidden while rows are removed and added, so it
                // is laid out once at the end.
                this.scrollPanel.SuspendLayout();
                this.scrollPanel.Visible = false;

                // cleanup current tasks
                List<Control> c = new List<Control>(this.scrollPanel.Controls.Count);
                // Controls are copied out first and disposed only after Clear, so the collection
                // is not changed while it is being enumerated.
                foreach (Control subControl in this.scrollPanel.Controls)
                {
                    c.Add(subControl);
                }

                this.scrollPanel.Controls.Clear();
                foreach (Control subControl in c)
                {
                    subControl.Dispose();
                }

                c.Clear();

                // create new tasks
                foreach (var x in this.processContext.Map.AsEnumerable())
                {
                    // Each row gets an Id equal to its position, which later selects its section
                    // of the progress bar and decides scrolling.
                    TaskInfoPane p = new TaskInfoPane();
                    this.tasks.Add(this.CreateTask(p, x));
                    this.scrollPanel.Controls.Add(p);
                    // BringToFront moves each new row to the front of the z-order; with top
                    // docking, the row added last is placed lowest, so rows appear in map order
                    // from top to bottom.
                    p.Dock = DockStyle.Top;
                    p.BringToFront();
                }

                this.scrollPanel.Visible = true;
                this.scrollPanel.ResumeLayout(true);
                // The worker started next receives the context as its argument, and its first
                // report moves the state to InProgress.
                ShowFirst(this.scrollPanel);

                // run the process in background
                this.worker.RunWorkerAsync(this.processContext);
                return true;
            }

            // Reached from the worker's first report: the bar switches to continuous style and
            // Cancel becomes usable.
            if (ProcessState.Init == prevState &&
                ProcessState.InProgress == nextState)
            {
                // The bar's current value is already 0 or higher, so this assignment leaves it
                // unchanged; InitProgressBar, called right after the state change, sets the range
                // and value.
                this.OverallProgress = 0;
                this.progressBar.Style = ProgressBarStyle.Continuous;
                ShowFirst(this.progressBarPanel, this.summaryPanel);
                ShowFirst(this.scrollPanel); // displays progress items
                ShowFirst(this.cancelButtonPanel, this.closeButtonPanel);
                this.CancelButtonEnabled = true;
                return true;
            }

            // Normal end: the bar is filled, the summary replaces the progress bar and Close
            // replaces Cancel.
            if (ProcessState.InProgress == prevState &&
                ProcessState.Completed == nextState)
            {
                this.OverallProgress = this.progressBar.Maximum;
                this.progressBar.Style = ProgressBarStyle.Continuous;
                this.UpdateTotalSummary();

                ShowFirst(this.summaryPanel, this.progressBarPanel);
                ShowFirst(this.closeButtonPanel, this.cancelButtonPanel); // hide this.cancelButtonPanel
                this.CloseButton.Enabled = true;
                return true;
            }

            // Cancel stays visible but disabled while the worker finishes its current task.
            if (ProcessState.InProgress == prevState &&
                ProcessState.Cancelling == nextState)
            {
                ShowFirst(this.cancelButtonPanel, this.closeButtonPanel); // hide this.closeButtonPanel
                this.CancelButtonEnabled = false;
                return true;
            }

            // Reached from worker_RunWorkerCompleted, or directly from StartCancelling when the
            // worker is not busy.
            if (ProcessState.Cancelling == prevState &&
                ProcessState.Cancelled == nextState)
            {
                ShowFirst(this.closeButtonPanel, this.cancelButtonPanel);
                this.CloseButton.Enabled = true;
                return true;
            }

            // Failure before any task started; only Close is offered.
            if (ProcessState.Init == prevState &&
                ProcessState.Failed == nextState)
            {
                ShowFirst(this.closeButtonPanel, this.cancelButtonPanel); // hide this.cancelButtonPanel
                this.CloseButton.Enabled = true;
                return true;
            }

            // Chosen by worker_RunWorkerCompleted when at least one task ended as Failed.
            if (ProcessState.InProgress == prevState &&
                ProcessState.Failed == nextState)
            {
                ShowFirst(this.closeButtonPanel, this.cancelButtonPanel); // hide this.cancelButtonPanel
                this.CloseButton.Enabled = true;
                return true;
            }

            // Any other pair asserts in debug builds and is rejected, so the state field keeps its
            // old value.
            Debug.Assert(false, "State transition wasn't inspected by the ProgressPane.ChangingState");
            return false;
        }

        /// <summary>
        /// Creates migration task info.
        /// </summary>
        /// <param name="pane">The task info progress pane.</param>
        /// <param name="item">The payload data associated with the task.</param>
        /// <returns>The migration task info.</returns>
        private TaskInfo CreateTask(ITaskInfoPane pane, ConfigurationMapItem item)
        {
            // Id is taken before the task is added to the list, so it is the zero-based position
            // of the row.
            TaskInfo task = new TaskInfo
            {
                Id = this.tasks.Count,
                State = TaskStates.Pending,
                WhenStarted = DateTime.MinValue,
                Error = null,
                Pane = pane,
                PayloadData = item
            };

            // A null destination config is shown as an empty name.
            string fromConfigName = item.SourceConfigName;
            string toConfigName = string.Empty;
            if (item.DestinationConfig != null)
            {
                toConfigName = item.DestinationConfig.DisplayName;
            }

            // Adjust UI
            pane.Text11 = GetRestoreToConfigText(toConfigName);
            // Text11 holds the destination name and Text12 the source line; GetReport writes them
            // in that order.
            pane.Text12 = GetRestoreFromConfigText(fromConfigName);
            pane.Error = task.Error;
            pane.State = task.State;
            pane.ElapsedText = GetElapsedText(TimeSpan.Zero);

            return task;
        }

        /// <summary>
        /// Forms the formatted text of the destination configuration.
        /// </summary>
        /// <param name="configType">The configuration type.</param>
        /// <returns>The formatted string.</returns>
        private static string GetRestoreToConfigText(string configType)
        {
            // Formats the name unchanged; a null name becomes an empty string.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}",
                configType);
        }

        /// <summary>
        /// Forms the formatted text of the source configuration.
        /// </summary>
        /// <param name="configType">The configuration type.</param>
        /// <returns>The formatted string.</returns>
        private static string GetRestoreFromConfigText(string configType)
        {
            // Resource template with one placeholder for the source configuration name.
            return string.Format(
                CultureInfo.InvariantCulture,
                Resources.Strings.MigrateFromTextTemplate,
                configType);
        }

        /// <summary>
        /// Gets elapsed time text.
        /// </summary>
        /// <param name="timeSpan">The time span to display.</param>
        /// <returns>The elapsed time text.</returns>
        private static string GetElapsedText(TimeSpan timeSpan)
        {
            // Fills the resource template with the time in HH:MM:SS form.
            return string.Format(
                CultureInfo.InvariantCulture,
                Resources.Strings.ElapsedTimeTextTemplate,
                ToStringHHMMSS(timeSpan, ':'));
        }

        /// <summary>
        /// Formats the specified <see cref="TimeSpan"/> value.
        /// </summary>
        /// <param name="ts">The timespan to format.</param>
        /// <param name="separator">The separator to use for concatenating hours minutes and seconds.</param>
        /// <returns>The string formatted time.</returns>
        private static string ToStringHHMMSS(TimeSpan ts, char separator)
        {
            // Uses only the Hours, Minutes and Seconds components, so whole days are not shown; 1
            // h 5 min 9 s gives 01:05:09.
            return
                ts.Hours.ToString("00", CultureInfo.InvariantCulture) +
                separator.ToString() +
                ts.Minutes.ToString("00", CultureInfo.InvariantCulture) +
                separator.ToString() +
                ts.Seconds.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shows the first panel and hides the other ones.
        /// </summary>
        /// <param name="panels">The list of panels.</param>
        /// <remarks>
        /// <para>The first panel is the one to be displayed.</para>
        /// <para>The other panels are the ones to be hidden.</para>
        /// </remarks>
        private static void ShowFirst(params Panel[] panels)
        {
            // An empty call does nothing.
            if (panels.Length < 1)
            {
                return;
            }

            // The other panels are hidden first, so the first panel can take the Fill dock without
            // competing with them; null entries are skipped.
            foreach (Panel p in panels.Skip(1))
            {
                if (p != null)
                {
                    p.SuspendLayout();
                    p.Enabled = false;
                    p.Visible = false;
                    p.Dock = DockStyle.None;
                    p.SendToBack();
                    p.ResumeLayout(true);
                }
            }

            // If the first entry is null, only the hiding above takes place.
            Panel firstPanel = panels.FirstOrDefault();
            if (firstPanel == null)
            {
                return;
            }

            // Fill dock and BringToFront let the shown panel take all the space left in its
            // parent.
            firstPanel.SuspendLayout();
            firstPanel.Enabled = true;
            firstPanel.Visible = true;
            firstPanel.Dock = DockStyle.Fill;
            firstPanel.BringToFront();
            firstPanel.ResumeLayout(true);
        }

        /// <summary>
        /// Runs the migration process asynchronously.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "this member has a minimal cyclomatic complexity")]
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; it talks to the UI only through ReportProgress.
            BackgroundWorker bw = sender as BackgroundWorker;
            MigrateContext mc = e.Argument as MigrateContext;
            // This first report carries a ProcessState, which worker_ProgressChanged turns into
            // the Init-to-InProgress transition and the progress bar setup.
            bw.ReportProgress(InitProgress, ProcessState.InProgress);

            // start the restore sequence
            foreach (var task in this.tasks.Where(t => t.State == TaskStates.Pending))
            {
                // Cancellation is checked only between tasks; a task that has started always runs
                // to its end.
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // Start time and state are set before the report, so the UI computes the row's
                // elapsed time from this moment.
                task.WhenStarted = DateTime.Now;
                task.State = TaskStates.InProgress;
                bw.ReportProgress(InitProgress, task);

                // 10% notification
                bw.ReportProgress(10, task);

                // The callback passes each percentage reported during the restore on to the UI,
                // tagged with this task.
                TaskInfo currentTask = task;
                Exception ex = Daldalio.Adaxes.Web.Migration.UI.Utils.MigrationProgress.RestoreConfiguration(
                    task.PayloadData,
                    mc,
                    pc => { bw.ReportProgress(pc, currentTask); });

                // RestoreConfiguration returns null on success and the exception on failure, so
                // failure does not stop the loop and the next pending task still runs.
                if (ex == null)
                {
                    // task succeeded
                    task.State = TaskStates.Success;
                    bw.ReportProgress(100, task);
                }
                else
                {
                    // task failed
                    task.State = TaskStates.Failed;
                    task.Error = ex;
                    // The result holds the error of the last failed task.
                    e.Result = ex;
                    bw.ReportProgress(100, task);
                }
            }

            // Set again after the loop so that a cancellation requested during the last task is
            // still reported as Cancelled.
            e.Cancel = bw.CancellationPending;
        }

        /// <summary>
        /// Handles migration progress updates by adjusting controls' and task data with state and progress data received from the process worker.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "the method is complex enough, but not too")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = ".NET Async pattern reports exceptions from the DoWork method using the ErrorEvent argument")]
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A ProcessState payload is the start signal: change state, then size the bar for the
            // current number of tasks.
            if (e.UserState is ProcessState)
            {
                this.State = (ProcessState)e.UserState;
                this.InitProgressBar(this.tasks.Count);
                return;
            }

            // Other payloads are tasks; anything else is ignored.
            TaskInfo task = e.UserState as TaskInfo;
            if (task == null)
            {
                return;
            }

            // The pane must also be a Control so it can be scrolled into view.
            Control paneControl = task.Pane as Control;
            if (paneControl == null)
            {
                return;
            }

            // Scrolls only when reports switch to another task, not on every report from the same
            // task.
            if (this.lastTaskInView != task.Id)
            {
                this.lastTaskInView = task.Id;
                this.scrollPanel.ScrollControlIntoView(paneControl);
            }

            // When a running task is marked as cancelling, all rows still pending are shown as
            // cancelled.
            if (task.State == TaskStates.Cancelling)
            {
                foreach (var t in this.tasks.Where(t => t.State == TaskStates.Pending))
                {
                    t.State = TaskStates.Cancelled;
                    t.Pane.State = TaskStates.Cancelled;
                }
            }

            // The row shows the task's state and error as they are when the report is handled.
            TimeSpan ts = DateTime.Now - task.WhenStarted;
            task.Pane.ElapsedText = GetElapsedText(ts);
            task.Pane.Error = task.Error;
            task.Pane.State = task.State;

            // Each task owns 101 units of the bar: start is Id times 101 and end is start plus
            // 100; task 2 uses 202 to 302.
            int sectionStart = task.Id * 100 + task.Id;
            int sectionEnd = sectionStart + 100;

            // Init reports move the bar to the start of the section, for example to 101 when the
            // second task begins.
            if (e.ProgressPercentage == InitProgress)
            {
                // do not animate
                this.OverallProgress = sectionStart;
                return;
            }

            // Catches up to the section start if earlier reports for this task were not applied.
            if (this.OverallProgress < sectionStart)
            {
                this.OverallProgress = sectionStart;
            }

            // Moves by the given percentage of the distance still left to the section end, not to
            // a fixed point: at 0, a 10 moves to 10; a following 50 adds (100 - 10) * 0.5 = 45 and
            // gives 55; a 100 always reaches the end.
            double kSection = sectionEnd - this.OverallProgress;
            double kWholeSection = kSection * (double)e.ProgressPercentage / (double)100.0;

            // The cast truncates, and the OverallProgress setter drops any value that would move
            // backwards.
            this.OverallProgress = (int)(this.OverallProgress + kWholeSection);
        }

        /// <summary>
        /// Initializes progress bar by setting up the <see cref="ProgressBar.Maximum"/> and <see cref="ProgressBar.Minimum"/> values.
        /// </summary>
        /// <param name="tasksCount">The number of tasks for processing.</param>
        private void InitProgressBar(int tasksCount)
        {
            // The value is reset directly because the OverallProgress setter does not accept
            // smaller values.
            this.progressBar.Minimum = 0;
            this.progressBar.Value = 0;

            // initialize the maximum
            int max = tasksCount * 100 + tasksCount - 1;
            // The maximum is tasks times 101 minus 1, matching the last section end; 3 tasks give
            // 302, and 0 tasks give -1, which is clamped up to 0.
            if (max < this.progressBar.Minimum)
            {
                max = this.progressBar.Minimum;
            }

            this.progressBar.Maximum = max;
        }

        /// <summary>
        /// Handles the on completion of the background process.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork returns; the timer is stopped first so no tick
            // updates rows after this point.
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.timer.Enabled = false;
            // Interlocked keeps this write in step with the flag operations in timer_Tick.
            Interlocked.Exchange(ref this.timerEnabled, 0);

            // The bar is filled whatever the outcome.
            this.progressBar.Value = this.progressBar.Maximum;

            this.UpdateTotalSummary();

            ShowFirst(this.summaryPanel, this.progressBarPanel);

            // A failed task is checked first, so a run that had a failure ends as Failed rather
            // than Completed.
            if (ProcessState.InProgress == this.State)
            {
                if (this.tasks.Any(t => TaskStates.Failed == t.State))
                {
                    this.State = ProcessState.Failed;
                    return;
                }
            }

            // switch state
            if (e.Cancelled || ProcessState.Cancelling == this.State)
            {
                // Accepted only from Cancelling; ChangingState rejects other current states.
                this.State = ProcessState.Cancelled;
                return;
            }

            // Valid only from InProgress; any other current state is rejected by ChangingState.
            this.State = ProcessState.Completed;
        }

        /// <summary>
        /// Updates current task control data on the overall timer tick.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Changes the flag from 1 to 0 and returns if it was already 0, so a tick that arrives
            // during the wait below, or while the timer is off, does no work.
            if (0 == Interlocked.CompareExchange(ref this.timerEnabled, 0, 1))
            {
                return;
            }

            // Posts the update to this control's message queue and then waits for it to run.
            var r = this.BeginInvoke(new Action(this.SafeUIUpdatePane));
            // DoEvents pumps messages so the posted update can run on this same thread; the short
            // sleep keeps the loop from spinning.
            while (!r.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }

            // Restores the flag to 1 only if it is still 0.
            Interlocked.CompareExchange(ref this.timerEnabled, 1, 0);
        }

        /// <summary>
        /// Updates the total summary.
        /// </summary>
        private void UpdateTotalSummary()
        {
            // Pending, cancelled and in-progress tasks are counted in neither total.
            int successCount = this.tasks.Count(t => t.State == TaskStates.Success);
            int failedCount = this.tasks.Count(t => t.State == TaskStates.Failed);
            // Example: 3 succeeded and 0 failed uses the succeeded template with 3.
            if (failedCount == 0 && successCount > 0)
            {
                this.summaryLabel.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.Strings.ProgressSummaryTextSucceededTemplate,
                    successCount);
                return;
            }

            // Example: 0 succeeded and 2 failed uses the failed template with 2.
            if (successCount == 0 && failedCount > 0)
            {
                this.summaryLabel.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.Strings.ProgressSummaryTextFailedTemplate,
                    failedCount);
                return;
            }

            // Covers mixed results and also the case where neither count is above zero, which
            // prints 0 and 0.
            this.summaryLabel.Text = string.Format(
                CultureInfo.InvariantCulture,
                Resources.Strings.ProgressSummaryTextMixedTemplate,
                successCount,
                failedCount);
        }

        /// <summary>
        /// Safely updates current task elapsed time to provide correct UI updates.
        /// </summary>
        private void SafeUIUpdatePane()
        {
            // Runs on the UI thread through timer_Tick's BeginInvoke; the Elapsed setter refreshes
            // the overall label.
            this.Elapsed = DateTime.Now - this.startedDate;

            // update elapsed time 
            TaskInfo task = this.tasks.FirstOrDefault(t => t.State == TaskStates.InProgress);
            // Only the first in-progress task gets its elapsed time refreshed; the worker runs one
            // task at a time.
            if (task != null)
            {
                task.Pane.ElapsedText = GetElapsedText(DateTime.Now - task.WhenStarted);
            }

            // The rest only applies while a cancellation is under way.
            if (this.State != ProcessState.Cancelling)
            {
                return;
            }

            // adjust all other tasks that were cancelled before they started to process
            foreach (var t in this.tasks.Where(t => t.State == TaskStates.Pending))
            {
                // The worker's loop filters for Pending as it advances, so tasks switched to
                // Cancelled here are skipped when it reaches them.
                t.State = TaskStates.Cancelled;
                t.Pane.State = TaskStates.Cancelled;
            }

            // The running task is shown as cancelling; the worker later sets it to Success or
            // Failed when it finishes.
            foreach (var t in this.tasks.Where(t => t.State == TaskStates.InProgress))
            {
                t.State = TaskStates.Cancelling;
                t.Pane.State = TaskStates.Cancelling;
            }
        }

        /// <summary>
        /// Determines whether the dialog window is allowed to close in the current state.
        /// </summary>
        /// <returns><see langword="true"/> if it's allowed to close; <see langword="false"/> if the dialog should remain opened.</returns>
        internal bool CanClose()
        {
            // Closing is allowed only in the three final states, so the dialog stays open during
            // Init, InProgress and Cancelling.
            if (new[] { 
                     ProcessState.Cancelled,
                     ProcessState.Completed,
                     ProcessState.Failed }.Contains(this.State))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts cancelling the overall process.
        /// </summary>
        internal void StartCancelling()
        {
            // Cancel is possible only while tasks run and the Cancel button is usable.
            if (this.State != ProcessState.InProgress)
            {
                return;
            }

            if (!this.CancelButtonEnabled)
            {
                return;
            }

            // Default button is No; both No and Cancel leave the process running.
            DialogResult res = MessageBox.Show(
                this.ParentForm,
                Resources.Strings.QuestionCancelProcessText,
                Resources.Strings.QuestionCancelProcessCaption,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2,
                Program.CurrentCultureMessageBoxOptions);

            // ask user for the confirmation message
            if (DialogResult.Yes != res)
            {
                return;
            }

            // Checked again because the worker can finish while the modal box is open and change
            // the state.
            if (this.State != ProcessState.InProgress)
            {
                return;
            }

            if (!this.CancelButtonEnabled)
            {
                return;
            }

            // Cancelling is set before CancelAsync, so SafeUIUpdatePane and
            // worker_RunWorkerCompleted see it.
            this.State = ProcessState.Cancelling;

            // tell the background worker to cancel the process
            if (this.worker.IsBusy)
            {
                // worker_RunWorkerCompleted later moves Cancelling to Cancelled once the current
                // task ends.
                this.worker.CancelAsync();
                return;
            }

            // With no worker running, nothing will complete, so the final state is set here.
            this.State = ProcessState.Cancelled;
        }

        /// <summary>
        /// Handles Copy Report button click.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void copyButton_Click(object sender, EventArgs e)
        {
            // Copies the report as Unicode text to the clipboard.
            Clipboard.SetText(
                this.GetReport(),
                TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Exports progress report for analysis.
        /// </summary>
        /// <returns>The progress report.</returns>
        private string GetReport()
        {
            string newLine = Environment.NewLine;
            // Each line pads the first value to 50 characters, then adds a tab and the second
            // value.
            string taskDataTemplate =
                "{0,-50}\t{1}" + newLine;

            string report = string.Empty;

            DateTime now = DateTime.Now;
            // Header with the local date and time followed by a blank line.
            report = now.ToLongDateString() + " " + now.ToLongTimeString() + newLine + newLine;

            // Walks the controls from the last index to the first, which is the order the rows
            // were created in, matching the map order.
            for (int k = this.scrollPanel.Controls.Count - 1; k >= 0; k--)
            {
                TaskInfoPane p = this.scrollPanel.Controls[k] as TaskInfoPane;
                if (p != null)
                {
                    report += string.Format(
                        CultureInfo.InvariantCulture,
                        taskDataTemplate,
                        p.Text11,
                        p.StateText);
                    report += string.Format(
                        CultureInfo.InvariantCulture,
                        taskDataTemplate,
                        p.Text12,
                        p.ElapsedText);

                    // Exception.ToString output, including the stack trace, goes into the report
                    // under the row's two lines.
                    if (p.Error != null)
                    {
                        report += p.Error?.ToString() + newLine;
                    }
                    report += "---" + newLine + newLine;
                }
            }

            // The report ends with the summary and overall elapsed texts as they are currently
            // displayed.
            report += this.summaryLabel.Text + newLine;
            report += this.elapsedLabel.Text + newLine;
            return report;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container holds the timer and the image list created with it in
            // InitializeComponent.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressPane));
            this.panel1 = new Panel();
            this.elapsedLabel = new Label();
            this.bottomPanel = new Panel();
            this.summaryPanel = new Panel();
            this.copyButton = new Button();
            this.summaryLabel = new Label();
            this.progressBarPanel = new Panel();
            this.progressBar = new ProgressBar();
            this.imageList = new ImageList(this.components);
            this.midPanel = new Panel();
            this.scrollPanel = new Panel();
            this.worker = new BackgroundWorker();
            this.buttonsPanel = new Panel();
            this.cancelButtonPanel = new Panel();
            this.CancelButton = new Button();
            this.closeButtonPanel = new Panel();
            this.CloseButton = new Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.summaryPanel.SuspendLayout();
            this.progressBarPanel.SuspendLayout();
            this.midPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.cancelButtonPanel.SuspendLayout();
            this.closeButtonPanel.SuspendLayout();
            this.SuspendLayout();

            // panel1
            this.panel1.Controls.Add(this.elapsedLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";

            // elapsedLabel
            resources.ApplyResources(this.elapsedLabel, "elapsedLabel");
            this.elapsedLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.elapsedLabel.Name = "elapsedLabel";

            // bottomPanel
            this.bottomPanel.Controls.Add(this.summaryPanel);
            this.bottomPanel.Controls.Add(this.progressBarPanel);
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";

            // summaryPanel
            this.summaryPanel.Controls.Add(this.copyButton);
            this.summaryPanel.Controls.Add(this.summaryLabel);
            resources.ApplyResources(this.summaryPanel, "summaryPanel");
            this.summaryPanel.Name = "summaryPanel";

            // copyButton
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.Image = Properties.Resources.Copy16;
            this.copyButton.Name = "copyButton";
            this.copyButton.UseVisualStyleBackColor = true;
            this.copyButton.Click += new EventHandler(this.copyButton_Click);

            // summaryLabel
            resources.ApplyResources(this.summaryLabel, "summaryLabel");
            this.summaryLabel.CausesValidation = false;
            this.summaryLabel.Name = "summaryLabel";
            this.summaryLabel.UseMnemonic = false;

            // progressBarPanel
            this.progressBarPanel.Controls.Add(this.progressBar);
            resources.ApplyResources(this.progressBarPanel, "progressBarPanel");
            this.progressBarPanel.Name = "progressBarPanel";

            // progressBar
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.MarqueeAnimationSpeed = 7;
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 1;
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.Value = 77;

            // imageList
            this.imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            this.imageList.TransparentColor = System.Drawing.Color.Black;
            this.imageList.Images.SetKeyName(0, "Edit.Copy.bmp");

            // midPanel
            this.midPanel.Controls.Add(this.scrollPanel);
            resources.ApplyResources(this.midPanel, "midPanel");
            this.midPanel.Name = "midPanel";

            // scrollPanel
            resources.ApplyResources(this.scrollPanel, "scrollPanel");
            this.scrollPanel.BackColor = System.Drawing.SystemColors.Window;
            this.scrollPanel.BorderStyle = BorderStyle.Fixed3D;
            this.scrollPanel.Name = "scrollPanel";
            this.scrollPanel.TabStop = true;

            // worker
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);

            // buttonsPanel
            this.buttonsPanel.Controls.Add(this.cancelButtonPanel);
            this.buttonsPanel.Controls.Add(this.closeButtonPanel);
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.Name = "buttonsPanel";

            // cancelButtonPanel
            this.cancelButtonPanel.Controls.Add(this.CancelButton);
            resources.ApplyResources(this.cancelButtonPanel, "cancelButtonPanel");
            this.cancelButtonPanel.Name = "cancelButtonPanel";

            // CancelButton
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;

            // closeButtonPanel
            this.closeButtonPanel.Controls.Add(this.CloseButton);
            resources.ApplyResources(this.closeButtonPanel, "closeButtonPanel");
            this.closeButtonPanel.Name = "closeButtonPanel";

            // CloseButton
            resources.ApplyResources(this.CloseButton, "CloseButton");
            this.CloseButton.DialogResult = DialogResult.OK;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.UseVisualStyleBackColor = true;

            // timer
            this.timer.Tick += new EventHandler(this.timer_Tick);

            // ProgressPane
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.midPanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.panel1);
            this.Name = "ProgressPane";
            this.panel1.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.summaryPanel.ResumeLayout(false);
            this.summaryPanel.PerformLayout();
            this.progressBarPanel.ResumeLayout(false);
            this.midPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.cancelButtonPanel.ResumeLayout(false);
            this.closeButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
