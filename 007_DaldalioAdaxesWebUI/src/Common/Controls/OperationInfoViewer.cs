/*
 * Shows the outcome of a batch of operations. Data binding walks the supplied OperationInfo list,
 * asks the Visualizer for one table row per item, and fills labels with the total elapsed time, a
 * finished or cancelled status, success/error/pending counts and an optional selected-object
 * count. When any result carries inner messages, the collected results are kept in a field and
 * handed to the hosting page at pre-render. An OK button below the results raises OkClick.
 * DataSource and Visualizer are plain fields, not view state, so they must be set before each
 * binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class OperationInfoViewer : WebControl, INamingContainer
	{
		#region Constants

		private const string TotalElapsedTimePanelCssClass = "totalElapsed";
		private const string OperationResultsPanelCssClass = "results";
		private const string SummaryPanelCssClass = "summary";
		private const string ButtonsPanelCssClass = "buttons";

		#endregion Constants

		#region Overriden protected methods

		/// <summary>
		/// Builds the fixed layout: a pane holding the elapsed-time, results, summary and
		/// selected-object panels, then the buttons panel as a sibling of the pane rather than
		/// inside it.
		/// </summary>
		protected override void CreateChildControls()
		{
			Panel panel = new Panel();
			this.Controls.Add(panel);
			panel.CssClass = "pane defaultPane";

			Panel timePanel = new Panel();
			panel.Controls.Add(timePanel);
			timePanel.CssClass = TotalElapsedTimePanelCssClass;
			this.totalElapsedTimeLabel = new Label();
			timePanel.Controls.Add(this.totalElapsedTimeLabel);

			this.operationResultsPanel = new Panel();
			panel.Controls.Add(this.operationResultsPanel);
			this.operationResultsPanel.CssClass = OperationResultsPanelCssClass;

			Panel summaryPanel = new Panel();
			panel.Controls.Add(summaryPanel);
			summaryPanel.CssClass = SummaryPanelCssClass;
			this.taskStatusLabel = new Label();
			summaryPanel.Controls.Add(this.taskStatusLabel);
			this.summaryLabel = new Label();
			summaryPanel.Controls.Add(this.summaryLabel);

			this.selectedObjectPanel = new Panel();
			panel.Controls.Add(this.selectedObjectPanel);

			this.buttonsPanel = new Panel();
			this.Controls.Add(this.buttonsPanel);
			this.buttonsPanel.CssClass = ButtonsPanelCssClass;

			Button okButton = new Button();
			this.buttonsPanel.Controls.Add(okButton);
			okButton.CssClass = "button defaultButton";
			okButton.Text = global::Resources.Strings.Ok;
			okButton.Click += OkButton_Click;
		}

		protected override void DataBindChildren()
		{
			// Children are bound and controls ensured first, so the labels and panels created in
			// CreateChildControls exist before they are filled.
			base.DataBindChildren();

			EnsureChildControls();

			// With no data source the control is hidden and the labels keep whatever they held.
			if (this.dataSource == null)
			{
				this.Visible = false;
				return;
			}

			TimeSpan totalElapsedTime = TimeSpan.Zero;
			int successOperationCount = 0, errorOperationCount = 0, pendingOperationCount = 0;
			bool finished = true;
			bool innerMessagesPresent = false;
			List<OperationResult> operationResults = new List<OperationResult>();

			// Clearing first keeps a rebind from stacking a second results table under the first.
			this.operationResultsPanel.Controls.Clear();
			Table operationResultsTable = new Table();
			this.operationResultsPanel.Controls.Add(operationResultsTable);
			for (int i = 0; i < this.dataSource.Count; i++)
			{
				OperationInfo operationInfo = dataSource[i];
				// Only items with a result add to the elapsed total and the counters; an item
				// without one marks the run as not finished but still gets a row. For example,
				// Success in 2s, Warning in 1s, Error in 3s and one null result give a 6s total,
				// counts of 2 success, 1 error and 0 pending, and the cancelled status.
				if (operationInfo.Result != null)
				{
					totalElapsedTime += operationInfo.ElapsedTime;
					switch (operationInfo.Result.ResultType)
					{
						case OperationResultType.Success:
						// Warnings are counted with successes; result types other than these four
						// change no counter.
						case OperationResultType.Warning:
							successOperationCount++;
							break;
						case OperationResultType.Error:
							errorOperationCount++;
							break;
						case OperationResultType.Pending:
							pendingOperationCount++;
							break;
					}

					operationResults.Add(operationInfo.Result);
					if (operationInfo.Result.InnerMessages.Count != 0)
						innerMessagesPresent = true;
				}
				else
					finished = false;

				TableRow row = CreateOperationRow(operationInfo);
				operationResultsTable.Rows.Add(row);
			}

			this.totalElapsedTimeLabel.Text = String.Format(
				CultureInfo.CurrentCulture, global::Resources.Strings.ElapsedTimeTemplate, TimeSpanFormatter.ConvertToString(totalElapsedTime));

			if (finished)
				this.taskStatusLabel.Text = global::Resources.CommonStrings.TaskFinished;
			else
				this.taskStatusLabel.Text = global::Resources.CommonStrings.TaskCancelled;

			this.summaryLabel.Text = String.Format(CultureInfo.CurrentCulture,
				global::Resources.CommonStrings.OperationSummaryTemplate, successOperationCount, errorOperationCount, pendingOperationCount);

			this.selectedObjectPanel.Controls.Clear();
			// The selected-object line is skipped for a single item or when no template is set;
			// otherwise placeholder {0} of the template receives the item count, for example 5.
			if ((this.dataSource.Count == 1) || String.IsNullOrEmpty(this.SelectedObjectCountTemplate))
			{
				this.selectedObjectPanel.Visible = false;
			}
			else
			{
				string selectedObjectCount = String.Format(CultureInfo.CurrentCulture, this.SelectedObjectCountTemplate, dataSource.Count);
				this.selectedObjectPanel.Controls.Add(new LiteralControl(selectedObjectCount));
			}

			// The field is assigned only here, so when no result has inner messages it is left as
			// it was.
			if (innerMessagesPresent)
				operationResultsToDispaly = operationResults;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// One result is passed to the page as is; several are wrapped in a
			// BatchOperationResult. A page that does not implement IPage receives nothing.
			if (operationResultsToDispaly != null && operationResultsToDispaly.Count > 0)
			{
				IPage page = this.Page as IPage;
				if (page != null)
				{
					if (operationResultsToDispaly.Count == 1)
					{
						page.DisplayResult(operationResultsToDispaly[0]);
					}
					else
					{
						page.DisplayResult(new BatchOperationResult(operationResultsToDispaly));
					}
				}
			}
		}

		#endregion Overriden protected methods

		#region Overriden protected properties

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		#endregion Overriden protected properties

		#region Public events

		public event EventHandler OkClick
		{
			// Handlers are stored in the control's Events list under a static key rather than in a
			// delegate field.
			add { this.Events.AddHandler(okClickEventKey, value); }
			remove { this.Events.RemoveHandler(okClickEventKey, value); }
		}

		#endregion Public events

		#region Public properties

		[Localizable(true)]
		public string SelectedObjectCountTemplate
		{
			get
			{
				return (string)this.ViewState["SelectedObjectCountTemplate"];
			}
			set
			{
				this.ViewState["SelectedObjectCountTemplate"] = value;
			}
		}

		public IList<OperationInfo> DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				this.dataSource = value;
			}
		}

		public OperationInfoVisualizer Visualizer
		{
			get
			{
				return visualizer;
			}
			set
			{
				this.visualizer = value;
			}
		}

		#endregion Public properties

		#region Protected methods

		protected virtual void OnOkClick(EventArgs args)
		{
			EventHandler handler = (EventHandler)this.Events[okClickEventKey];
			if (handler != null)
				handler(this, args);
		}

		private TableRow CreateOperationRow(OperationInfo operationInfo)
		{
			// Checked per row, so binding an empty list succeeds without a visualizer, while the
			// first item of a non-empty list throws.
			if (this.Visualizer == null)
			{
				string errorMessage = String.Format(
					CultureInfo.CurrentCulture,
					global::Resources.Strings.ErrorRequiredPropertyEmptyTemplate,
					"TargetObjectVisualizer",
					this.GetType().FullName);
				throw new InvalidOperationException(errorMessage);
			}

			return this.Visualizer.CreateOpearationRow(operationInfo);
		}

		#endregion Protected methods



		#region Event handlers

		private void OkButton_Click(object sender, EventArgs e)
		{
			OnOkClick(EventArgs.Empty);
		}

		#endregion Event handlers



		#region Attributes

		private static readonly object okClickEventKey = new object();

		private Label totalElapsedTimeLabel;
		private Panel operationResultsPanel;
		private Label taskStatusLabel;
		private Label summaryLabel;
		private Panel selectedObjectPanel;

		private Panel buttonsPanel;


		private IList<OperationInfo> dataSource;
		private OperationInfoVisualizer visualizer;

		private List<OperationResult> operationResultsToDispaly;

		#endregion Attributes
	}
}
