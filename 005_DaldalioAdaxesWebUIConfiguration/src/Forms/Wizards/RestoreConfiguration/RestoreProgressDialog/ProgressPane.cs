/*
 * Shows the progress of restoring web interface configurations from a backup folder, with one row
 * pane per map entry, an overall progress bar, elapsed time, a summary line and Cancel/Close
 * buttons. Initialize stores a RestoreContext and moves the state to Init, which builds the task
 * rows and starts a BackgroundWorker. The worker restores each pending task on a pool thread and
 * sends either a ProcessState or a TaskInfo through ReportProgress. worker_ProgressChanged and
 * worker_RunWorkerCompleted then update panes, the bar and the final state on the UI thread. State
 * changes go through ChangingState, which accepts only listed pairs and ignores the rest, while a
 * timer refreshes elapsed times.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
	/// <summary>
	/// Input handed to the worker as its argument: the list of source-to-destination items and the
	/// two folders the restore reads from.
	/// </summary>
	internal class RestoreContext
	{
		public List<ConfigurationTypeMapItem> Map { get; set; }
		public string BackupFolderPath { get; set; }
		public string SampleFolderPath { get; set; }


		public List<string> GetUniqConfigTypes()
		{
			return GetUniqConfigTypes(this.Map);
		}

		/// <summary>
		/// Merges source and destination ids into one list without case-insensitive duplicates,
		/// keeping first-seen order; for items (A,b) and (a,C) the result is A, b, C.
		/// </summary>
		public static List<string> GetUniqConfigTypes(IList<ConfigurationTypeMapItem> map)
		{
			List<string> result = map.Select(i => i.SrcId).Union(map.Select(i => i.DstId), StringComparer.OrdinalIgnoreCase).ToList();

			return result;
		}
	}


	internal class ProgressPane : UserControl
	{
		private static readonly CultureInfo _ic = CultureInfo.InvariantCulture;
		/// <summary>
		/// Passed as the progress percentage to mean "move the bar to the start of this task's
		/// segment" rather than a percent.
		/// </summary>
		private const int _initProgress = -1;

		private RestoreContext _context;
		/// <summary>
		/// Id of the task last scrolled into view; -1 before any task has been shown.
		/// </summary>
		private int _lastTaskInView = -1;
		private DateTime _startedDate;
		private TimeSpan _elapsed;
		private readonly List<TaskInfo> _tasks = new List<TaskInfo>();
		/// <summary>
		/// Static, so every ProgressPane shares it; Initialize replaces it and GetConfigTitle reads
		/// it to build row titles.
		/// </summary>
		private static List<string> _configTypes = new List<string>();
		/// <summary>
		/// 1 while timer ticks may update the UI, 0 while disabled or while a tick's update is
		/// still running; changed only through Interlocked in timer_Tick and
		/// worker_RunWorkerCompleted.
		/// </summary>
		private int _timerEnabled;
		private ProcessState _state;
		private WebsiteInfoItem[] _sites;


		public ProgressPane()
		{
			InitializeComponent();

			this.CancelButton.Text = Resources.Strings.Cancel;
			this.CloseButton.Text = Resources.Strings.Close;

			// _state already starts at None, so this hits the None-to-None case, which stops the
			// timer, zeroes elapsed time and hides every panel.
			this.State = ProcessState.None;
		}

		/// <summary>
		/// A transition that ChangingState rejects is dropped silently and _state keeps its old
		/// value.
		/// </summary>
		internal ProcessState State
		{
			get { return _state; }
			set
			{
				if (!ChangingState(_state, value))
					return;
				_state = value;
			}
		}


		internal TimeSpan Elapsed
		{
			get { return _elapsed; }
			set
			{
				_elapsed = value;
				this.elapsedLabel.Text = GetElapsedText(_elapsed);
			}
		}

		/// <summary>
		/// The bar only moves forward through this setter: smaller values are ignored and larger
		/// ones are clamped to Maximum.
		/// </summary>
		internal int OverallProgress
		{
			get { return this.progressBar.Value; }
			set
			{
				if (value < this.progressBar.Value)
					return;
				if (value > this.progressBar.Maximum)
					value = this.progressBar.Maximum;
				this.progressBar.Value = value;
			}
		}

		/// <summary>
		/// Reads as enabled only when both the wrapping panel and the button are enabled.
		/// </summary>
		private bool CancelButtonEnabled
		{
			get
			{
				if (!this.cancelButtonPanel.Enabled)
					return false;
				return this.CancelButton.Enabled;
			}
			set
			{
				this.cancelButtonPanel.Enabled = value;
				this.CancelButton.Enabled = value;
			}
		}


		/// <summary>
		/// Must run on a pane still in None, because only None-to-Init starts the worker; on any
		/// other state the context and type list are still replaced but nothing starts.
		/// </summary>
		internal void Initialize(RestoreContext context)
		{
			_context = context;

			_sites = AuthSettingIISHelper.GetSiteInfos();

			_configTypes = _context.GetUniqConfigTypes();

			this.State = ProcessState.Init;
		}

		/// <summary>
		/// Applies the UI side effects of one allowed transition and returns true, or returns false
		/// for any other pair. Allowed pairs: None to None, None to Init, Init to InProgress or
		/// Failed, InProgress to Completed, Cancelling or Failed, and Cancelling to Cancelled.
		/// </summary>
		private bool ChangingState(ProcessState prevState, ProcessState nextState)
		{
			if (ProcessState.None == prevState && ProcessState.None == nextState)
			{
				_timerEnabled = 0;
				this.timer.Enabled = false;
				this.Elapsed = TimeSpan.Zero;

				_startedDate = DateTime.Now;
				ShowFirst(null, this.cancelButtonPanel, this.closeButtonPanel, this.progressBarPanel, this.summaryPanel, this.scrollPanel);
				return true;
			}

			if (prevState == ProcessState.None && ProcessState.Init == nextState)
			{
				this.Elapsed = TimeSpan.Zero;
				_startedDate = DateTime.Now;
				_timerEnabled = 1;
				this.timer.Enabled = true;

				ShowFirst(this.cancelButtonPanel, this.closeButtonPanel);

				this.progressBar.Style = ProgressBarStyle.Marquee;
				ShowFirst(this.progressBarPanel, this.summaryPanel);

				this.scrollPanel.SuspendLayout();
				this.scrollPanel.Visible = false;

				// Children are copied out before Clear, because disposing a child removes it from
				// its parent's collection and would change the collection during the loop.
				var forRemove = new List<Control>(this.scrollPanel.Controls.Count);
				foreach (var task in this.scrollPanel.Controls)
				{
					forRemove.Add(task as Control);
				}
				this.scrollPanel.Controls.Clear();
				foreach (var task in forRemove)
				{
					task.Dispose();
				}
				forRemove.Clear();


				// Task ids come from _tasks.Count, so each id equals the task's index in _tasks,
				// which the progress math relies on.
				foreach (var i in _context.Map.AsEnumerable())
				{
					TaskInfoPane pane = new TaskInfoPane();
					_tasks.Add(CreateTask(pane, i));

					this.scrollPanel.Controls.Add(pane);
					pane.Dock = DockStyle.Top;
					// Bringing each new Top-docked pane to the front docks it below the earlier
					// ones, so rows appear in map order while Controls index 0 holds the last one
					// added.
					pane.BringToFront();

				}

				this.scrollPanel.Visible = true;
				this.scrollPanel.ResumeLayout();

				ShowFirst(this.scrollPanel);
				
				// The worker's first report switches the state to InProgress; until then the bar
				// runs as a marquee.
				this.worker.RunWorkerAsync(_context);

				return true;
			}

			if (ProcessState.Init == prevState && ProcessState.InProgress == nextState)
			{
				this.OverallProgress = 0;

				this.progressBar.Style = ProgressBarStyle.Continuous;

				ShowFirst(this.progressBarPanel, this.summaryPanel);
				
				ShowFirst(this.scrollPanel);

				ShowFirst(this.cancelButtonPanel, this.closeButtonPanel);
				
				this.CancelButtonEnabled = true;

				return true;
			}

			if (ProcessState.InProgress == prevState && ProcessState.Completed == nextState)
			{
				this.OverallProgress = this.progressBar.Maximum;

				this.progressBar.Style = ProgressBarStyle.Continuous;

				UpdateTotalSummary();
				ShowFirst(this.summaryPanel, progressBarPanel);

				ShowFirst(this.closeButtonPanel, this.cancelButtonPanel);

				this.CloseButton.Enabled = true;

				return true;
			}

			if (ProcessState.InProgress == prevState && ProcessState.Cancelling == nextState)
			{
				ShowFirst(this.cancelButtonPanel, this.closeButtonPanel);

				this.CancelButtonEnabled = false;

				return true;
			}

			if (ProcessState.Cancelling == prevState && ProcessState.Cancelled == nextState)
			{
				ShowFirst(this.closeButtonPanel, this.cancelButtonPanel);

				this.CloseButton.Enabled = true;

				return true;
			}

			if (ProcessState.Init == prevState && ProcessState.Failed == nextState)
			{
				ShowFirst(this.closeButtonPanel, this.cancelButtonPanel);

				this.CloseButton.Enabled = true;

				return true;
			}

			if (ProcessState.InProgress == prevState && ProcessState.Failed == nextState)
			{
				ShowFirst(this.closeButtonPanel, this.cancelButtonPanel);

				this.CloseButton.Enabled = true;

				return true;
			}

			return false;
		}


		/// <summary>
		/// Creates a Pending task and fills its pane with the destination title, the source title
		/// and the destination site name.
		/// </summary>
		private TaskInfo CreateTask(ITaskInfoPane pane, ConfigurationTypeMapItem item)
		{
			TaskInfo task = new TaskInfo()
			{
				Id = _tasks.Count,
				State = TaskStates.Pending,
				WhenStarted = DateTime.MinValue,
				Error = null,
				Pane = pane,
				PayloadData = item,
			};

			pane.Text11 = GetRestoreToConfigText(item.DstId);
			pane.Text12 = GetRestoreFromConfigText(item.SrcId);
			pane.Text13 = GetRestoreToSiteText(item.DstSiteId);
			pane.Error = task.Error;
			pane.State = task.State;
			pane.ElapsedText = GetElapsedText(TimeSpan.Zero);
			
			return task;
		}

		private static string GetConfigTitle(string configType)
		{
			string text = WebInterfaceConfiguration.GetConfigurationTitle(configType, _configTypes);
			return text;
		}

		/// <summary>
		/// Falls back to the numeric id in invariant form when no known site has that id.
		/// </summary>
		private string GetSiteName(long siteId)
		{
			WebsiteInfoItem info = _sites.FirstOrDefault(s => siteId == s.Id);
			if (null == info)
				return siteId.ToString(_ic);

			return info.Text;
		}

		private static string GetRestoreToConfigText(string configType)
		{
			return string.Format(_ic, "{0}", GetConfigTitle(configType));
		}

		private static string GetRestoreFromConfigText(string configType)
		{
			return string.Format(_ic, Resources.Strings.RestoreFromTextTemplate, GetConfigTitle(configType));
		}

		private string GetRestoreToSiteText(long siteId)
		{
			return string.Format(_ic, Resources.Strings.WebSiteTextTemplate, GetSiteName(siteId));
		}

		private static string GetElapsedText(TimeSpan timeSpan)
		{
			return string.Format(_ic, Resources.Strings.ElapsedTimeTextTemplate, timeSpan.ToStringHHMMSS(':'));
		}


		/// <summary>
		/// Hides, disables, undocks and sends back every panel after the first, then shows the
		/// first panel filling its parent; a null first entry just hides the rest.
		/// </summary>
		private static void ShowFirst(params Panel[] panels)
		{
			if (panels.Length < 1)
				return;

			foreach (Panel p in panels.Skip(1))
			{
				if (null != p)
				{
					p.SuspendLayout();
					p.Enabled = false;
					p.Visible = false;
					p.Dock = DockStyle.None;

					p.SendToBack();

					p.ResumeLayout();
				}
			}

			Panel first = panels.FirstOrDefault();
			if (null == first)
				return;

			first.SuspendLayout();
			first.Enabled = true;
			first.Visible = true;
			first.Dock = DockStyle.Fill;

			first.BringToFront();

			first.ResumeLayout();
		}


		/// <summary>
		/// Runs on a pool thread and touches no controls; it changes TaskInfo objects that the UI
		/// thread also reads. The first report must carry ProcessState so the bar is sized before
		/// any task report arrives.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = (BackgroundWorker)sender;
			RestoreContext context = (RestoreContext)e.Argument;

			bw.ReportProgress(_initProgress, ProcessState.InProgress);

			AttributeFriendlyNamesStoreHelper.LoadFrom(context.BackupFolderPath);
			AttributeFriendlyNamesCache.ResetCache();

			// Where is evaluated lazily, so tasks that the UI has already marked Cancelled are
			// skipped.
			foreach (var task in _tasks.Where(t => TaskStates.Pending == t.State))
			{
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					break;
				}

				task.WhenStarted = DateTime.Now;
				task.State = TaskStates.InProgress;

				// The -1 report puts the bar at this task's segment start, then 10 moves it a
				// tenth of the way through that segment.
				bw.ReportProgress(_initProgress, task);
				bw.ReportProgress(10, task);

				var currentTask = task;
				Exception ex = RestoreProgress.RestoreConfiguration(task.PayloadData,
					context.BackupFolderPath,
					context.SampleFolderPath,
						(pc) => { bw.ReportProgress(pc, currentTask); }
					);

				if (null == ex)
				{
					task.State = TaskStates.Success;
					bw.ReportProgress(100, task);
				}
				else
				{
					task.State = TaskStates.Failed;
					task.Error = ex;

					// A failure does not stop the loop; later tasks still run and e.Result holds
					// the last exception.
					e.Result = ex;
					bw.ReportProgress(100, task);
				}
			}
			// Also marks the run as cancelled when the request arrives after the last task
			// finished.
			e.Cancel = bw.CancellationPending;
		}

		/// <summary>
		/// Runs on the UI thread. A ProcessState report changes the state and resizes the bar, and
		/// a TaskInfo report refreshes that task's pane.
		/// </summary>
		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState is ProcessState)
			{
				this.State = (ProcessState)e.UserState;
				InitProgressBar(_tasks.Count);
				return;
			}

			TaskInfo task = e.UserState as TaskInfo;
			if (null == task)
				return;

			Control taskControl = task.Pane as Control;
			if (null == taskControl)
				return;

			if (_lastTaskInView != task.Id)
			{
				_lastTaskInView = task.Id;
				this.scrollPanel.ScrollControlIntoView(taskControl);
			}

			// Reached only when a task's own state is Cancelling.
			if (task.State == TaskStates.Cancelling)
			{
				foreach (var t in _tasks.Where(t => t.State == TaskStates.Pending))
				{
					t.State = TaskStates.Cancelled;
					t.Pane.State = TaskStates.Cancelled;
				}
			}

			TimeSpan elapsed = DateTime.Now - task.WhenStarted;
			task.Pane.ElapsedText = GetElapsedText(elapsed);
			task.Pane.Error = task.Error;
			task.Pane.State = task.State;

			// Each task owns a span of 100 units, and consecutive spans are one unit apart. For
			// task 2 of 3, start is 202, end is 302 and the Maximum is 302.
			int taskStep = 100;
			int taskBase = task.Id * taskStep + task.Id;

			int startPos = taskBase;
			int endPos = startPos + taskStep;

			if (_initProgress == e.ProgressPercentage)
				this.OverallProgress = startPos;
			else
			{
				if (this.OverallProgress < startPos)
					this.OverallProgress = startPos;

				// The percentage applies to what is left of the span: at 202 a report of 10 gives
				// 212, then 50 adds (302-212)*0.5=45 to reach 257, and 100 reaches 302.
				double newProgressDiff = (endPos - this.OverallProgress) * e.ProgressPercentage / 100d;
				this.OverallProgress = (int)(this.OverallProgress + newProgressDiff);
			}
		}


		/// <summary>
		/// Maximum is count*101-1, matching the last task's end position, so 3 tasks give 302 and 0
		/// tasks give -1, clamped to 0. Setting Value directly bypasses the forward-only rule of
		/// OverallProgress.
		/// </summary>
		private void InitProgressBar(int tasksCount)
		{
			this.progressBar.Minimum = 0;
			this.progressBar.Value = 0;

			int newMax = tasksCount * 100 + tasksCount - 1;
			if (newMax < this.progressBar.Minimum)
				newMax = this.progressBar.Minimum;
			this.progressBar.Maximum = newMax;
		}

		/// <summary>
		/// Runs on the UI thread after DoWork returns or throws. A thrown exception marks every
		/// unfinished task Failed. The final state is checked in this order: error, then any failed
		/// task, then cancellation, then Completed.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.progressBar.Style = ProgressBarStyle.Continuous;

			this.timer.Enabled = false;
			Interlocked.Exchange(ref _timerEnabled, 0);

			this.progressBar.Value = this.progressBar.Maximum;

			if (null != e.Error)
			{
				foreach (var x in _tasks.Where(x => TaskStates.Pending == x.State || TaskStates.InProgress == x.State))
				{
					x.State = TaskStates.Failed;
					x.Error = e.Error;
					x.Pane.Error = x.Error;
					x.Pane.State = x.State;
				}
			}

			UpdateTotalSummary();
			ShowFirst(this.summaryPanel, this.progressBarPanel);

			if (null != e.Error)
			{
				this.State = ProcessState.Failed;
				return;
			}

			if (ProcessState.InProgress == this.State)
			{
				if (this._tasks.Any(t => TaskStates.Failed == t.State))
				{
					this.State = ProcessState.Failed;
					return;
				}
			}

			if (e.Cancelled || ProcessState.Cancelling == this.State)
			{
				this.State = ProcessState.Cancelled;
				return;
			}

			this.State = ProcessState.Completed;
		}

		/// <summary>
		/// The first CompareExchange claims the flag by swapping 1 to 0; if it was already 0, the
		/// tick is skipped. Messages are pumped until the queued update finishes, then the flag is
		/// set back to 1.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			if (0 == Interlocked.CompareExchange(ref _timerEnabled, 0, 1))
				return;

			IAsyncResult result = this.BeginInvoke(new Action(SafeUIUpdatePane));
			while (!result.IsCompleted)
			{
				Application.DoEvents();
				Thread.Sleep(1);
			}

			Interlocked.CompareExchange(ref _timerEnabled, 1, 0);
		}

		/// <summary>
		/// Counts only Success and Failed tasks; cancelled and pending tasks are not shown in the
		/// summary.
		/// </summary>
		private void UpdateTotalSummary()
		{
			int successTasks = _tasks.Count(t => t.State == TaskStates.Success);
			int failedTasks = _tasks.Count(t => t.State == TaskStates.Failed);

			summaryLabel.Text = string.Format(_ic, Resources.Strings.ProgressSummaryTextTemplate,
				successTasks,
				failedTasks
				);
		}

		/// <summary>
		/// Refreshes the overall and current-task elapsed times. While cancelling, it also marks
		/// pending rows Cancelled and running rows Cancelling.
		/// </summary>
		private void SafeUIUpdatePane()
		{
			this.Elapsed = DateTime.Now - _startedDate;

			TaskInfo current = this._tasks.FirstOrDefault(t => t.State == TaskStates.InProgress);
			if (null != current)
			{
				current.Pane.ElapsedText = GetElapsedText(DateTime.Now - current.WhenStarted);
			}

			if (this.State != ProcessState.Cancelling)
				return;

			foreach (var t in _tasks.Where(t => t.State == TaskStates.Pending))
			{
				t.State = TaskStates.Cancelled;
				t.Pane.State = TaskStates.Cancelled;
			}
			foreach (var t in _tasks.Where(t => t.State == TaskStates.InProgress))
			{
				t.State = TaskStates.Cancelling;
				t.Pane.State = TaskStates.Cancelling;
			}
		}


		/// <summary>
		/// True only in a terminal state.
		/// </summary>
		internal bool CanClose()
		{
			ProcessState[] canCloses = { ProcessState.Cancelled, ProcessState.Completed, ProcessState.Failed, };
			if (canCloses.Contains(this.State))
				return true;

			return false;
		}

		/// <summary>
		/// Asks for confirmation before cancelling.
		/// </summary>
		internal void StartCancelling()
		{
			if (this.State != ProcessState.InProgress)
				return;

			if (!this.CancelButtonEnabled)
				return;
			
			DialogResult ask = MessageBox.Show(this.ParentForm,
				Resources.Strings.QuestionCancelProcessText,
				Resources.Strings.QuestionCancelProcessCaption,
				MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2,
				MainForm.CurrentCultureMessageBoxOptions);
			if (DialogResult.Yes != ask)
				return;

			// Checked again because the worker can finish and change the state while the modal
			// message box is still pumping messages.
			if (this.State != ProcessState.InProgress)
				return;

			if (!this.CancelButtonEnabled)
				return;

			this.State = ProcessState.Cancelling;

			// With no worker running there is nothing to stop, so the state goes straight to
			// Cancelled.
			if (this.worker.IsBusy)
				this.worker.CancelAsync();
			else
				this.State = ProcessState.Cancelled;
		}

		private void copyButton_Click(object sender, EventArgs e)
		{
			string report = this.GetReport();
			
			Clipboard.SetText(report, TextDataFormat.UnicodeText);
		}

		/// <summary>
		/// Builds the text copied to the clipboard: a timestamp, the header and elapsed time, three
		/// padded rows per task plus any exception text, and the summary. Walking Controls
		/// backwards gives the rows in map order.
		/// </summary>
		private string GetReport()
		{
			string doubleNewLine = Environment.NewLine + "---" + Environment.NewLine;
			string rowFormat = "{0,-50}\t{1}" + Environment.NewLine;

			DateTime now = DateTime.Now;
			string report = now.ToLongDateString() + " " + now.ToLongTimeString() + Environment.NewLine;
			report = report + this.progressReportLabel.Text + " - " + this.elapsedLabel.Text + doubleNewLine;

			for (int i = this.scrollPanel.Controls.Count - 1; i >= 0; i--)
			{
				Control ctl = this.scrollPanel.Controls[i];
				TaskInfoPane ti = ctl as TaskInfoPane;
				if (null != ti)
				{
					report = report + string.Format(_ic, rowFormat, ti.Text11, ti.StateText);
					report = report + string.Format(_ic, rowFormat, ti.Text12, ti.ElapsedText);
					report = report + string.Format(_ic, rowFormat, ti.Text13, "");
					if (null != ti.Error)
						report = report + ti.Error.ToString();
					report = report + doubleNewLine;
				}
			}

			report = report + this.summaryLabel.Text + Environment.NewLine;

			return report;
		}


		private IContainer components;
		private Panel panel1;
		private Panel bottomPanel;
		private Label elapsedLabel;
		private Label progressReportLabel;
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
		/// Disposes the designer container, which holds the timer and image list.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The worker is set up to report progress and accept cancellation, which
		/// ReportProgress and CancelAsync require, and its three events are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressPane));
			this.panel1 = new Panel();
			this.progressReportLabel = new Label();
			this.elapsedLabel = new Label();
			this.bottomPanel = new Panel();
			this.summaryPanel = new Panel();
			this.copyButton = new Button();
			this.imageList = new ImageList(this.components);
			this.summaryLabel = new Label();
			this.progressBarPanel = new Panel();
			this.progressBar = new ProgressBar();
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
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.progressReportLabel);
			this.panel1.Controls.Add(this.elapsedLabel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// progressReportLabel
			// 
			resources.ApplyResources(this.progressReportLabel, "progressReportLabel");
			this.progressReportLabel.Name = "progressReportLabel";
			// 
			// elapsedLabel
			// 
			resources.ApplyResources(this.elapsedLabel, "elapsedLabel");
			this.elapsedLabel.Name = "elapsedLabel";
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(this.summaryPanel);
			this.bottomPanel.Controls.Add(this.progressBarPanel);
			resources.ApplyResources(this.bottomPanel, "bottomPanel");
			this.bottomPanel.Name = "bottomPanel";
			// 
			// summaryPanel
			// 
			this.summaryPanel.Controls.Add(this.copyButton);
			this.summaryPanel.Controls.Add(this.summaryLabel);
			resources.ApplyResources(this.summaryPanel, "summaryPanel");
			this.summaryPanel.Name = "summaryPanel";
			// 
			// copyButton
			// 
			resources.ApplyResources(this.copyButton, "copyButton");
			this.copyButton.ImageList = this.imageList;
			this.copyButton.Name = "copyButton";
			this.copyButton.UseVisualStyleBackColor = true;
			this.copyButton.Click += new EventHandler(this.copyButton_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
			this.imageList.TransparentColor = Color.Black;
			this.imageList.Images.SetKeyName(0, "Edit.Copy.bmp");
			// 
			// summaryLabel
			// 
			resources.ApplyResources(this.summaryLabel, "summaryLabel");
			this.summaryLabel.CausesValidation = false;
			this.summaryLabel.Name = "summaryLabel";
			this.summaryLabel.UseMnemonic = false;
			// 
			// progressBarPanel
			// 
			this.progressBarPanel.Controls.Add(this.progressBar);
			resources.ApplyResources(this.progressBarPanel, "progressBarPanel");
			this.progressBarPanel.Name = "progressBarPanel";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.MarqueeAnimationSpeed = 7;
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			this.progressBar.Style = ProgressBarStyle.Marquee;
			this.progressBar.Value = 77;
			// 
			// midPanel
			// 
			this.midPanel.Controls.Add(this.scrollPanel);
			resources.ApplyResources(this.midPanel, "midPanel");
			this.midPanel.Name = "midPanel";
			// 
			// scrollPanel
			// 
			resources.ApplyResources(this.scrollPanel, "scrollPanel");
			this.scrollPanel.BackColor = SystemColors.Window;
			this.scrollPanel.BorderStyle = BorderStyle.Fixed3D;
			this.scrollPanel.Name = "scrollPanel";
			this.scrollPanel.TabStop = true;
			// 
			// worker
			// 
			this.worker.WorkerReportsProgress = true;
			this.worker.WorkerSupportsCancellation = true;
			this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
			this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
			this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
			// 
			// buttonsPanel
			// 
			this.buttonsPanel.Controls.Add(this.cancelButtonPanel);
			this.buttonsPanel.Controls.Add(this.closeButtonPanel);
			resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
			this.buttonsPanel.Name = "buttonsPanel";
			// 
			// cancelButtonPanel
			// 
			this.cancelButtonPanel.Controls.Add(this.CancelButton);
			resources.ApplyResources(this.cancelButtonPanel, "cancelButtonPanel");
			this.cancelButtonPanel.Name = "cancelButtonPanel";
			// 
			// CancelButton
			// 
			resources.ApplyResources(this.CancelButton, "CancelButton");
			this.CancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.UseVisualStyleBackColor = true;
			// 
			// closeButtonPanel
			// 
			this.closeButtonPanel.Controls.Add(this.CloseButton);
			resources.ApplyResources(this.closeButtonPanel, "closeButtonPanel");
			this.closeButtonPanel.Name = "closeButtonPanel";
			// 
			// CloseButton
			// 
			resources.ApplyResources(this.CloseButton, "CloseButton");
			this.CloseButton.DialogResult = DialogResult.OK;
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.UseVisualStyleBackColor = true;
			// 
			// timer
			// 
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// 
			// ProgressPane
			// 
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
