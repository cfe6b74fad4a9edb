using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents operation on grid view for exporting objects.
	/// </summary>
	public class ExportObjectGridViewOperation : GridViewSelectedRowOperation
	{
		#region ScriptControl members

		/// <summary>
		/// Gets the name of the type of JavaScript class for adjusting UI.
		/// </summary>
		/// <value>The name of the type of JavaScript class for adjusting UI.</value>
		protected override string ScriptTypeName
		{
			get
			{
				return "Daldalio.Adaxes.ExportRollupButtonOperation";
			}
		}

		/// <summary>
		/// Adds the script descriptor parameters.
		/// </summary>
		/// <param name="descriptor">Descriptor</param>
		/// <exception cref="T:ArgumentNullException">descriptor</exception>
		protected override void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
		{
			if (descriptor == null) throw new ArgumentNullException("descriptor");
			base.AddScriptDescriptorParameters(descriptor);

			// ExecutionResult holds the app-relative URL of the exported file after the export has
			// run; the client script is given the resolved URL and redirects to it.
			if (ExecutionResult != null)
			{
				string url = this.ParentGridView.ResolveClientUrl((string)ExecutionResult);
				descriptor.InitParams.Add("exportRedirectUrl", url);
			}
		}

		#endregion

		#region Operation members

		/// <summary>
		/// Creates the control for visualization.
		/// </summary>
		/// <returns>
		/// Operation control.
		/// </returns>
		protected override System.Web.UI.Control CreateControl()
		{
			// Root control in grid is wrapped with link so set special css class for showing cursor as pointer.
			this.ControlParentPanel.CssClass = HtmlUtils.AddCssClass(this.ControlParentPanel.CssClass, "itemWithRollupButton");

			ExportRollupButton exportButton = new ExportRollupButton();
			exportButton.ID = "ExportBtn";
			exportButton.CaptionLabelCssClass = "grid-operation-link";
			exportButton.DisabledHoverBehavior = true;

			// Register event to capture event from nested control.
			exportButton.Export += this.ExportRollupButton_Export;

			return exportButton;
		}

		/// <summary>
		/// Creates executor of operation when is called by user interaction.
		/// </summary>
		/// <returns>Operation executor.</returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			// The executor gets the provider picked in the Export handler and the handler path
			// that serves the produced file.
			return new ExportObjectOperationExecutor(this.selectedExportProvider, "~/SendFile.ashx");
		}
		#endregion

		#region Events handlers

		/// <summary>
		/// Handles the Export event of the exportButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Daldalio.Adaxes.Web.Export.ExportEventArgs"/> instance containing the event data.</param>
		private void ExportRollupButton_Export(object sender, ExportEventArgs e)
		{
			this.MustBeExecuted = true;
			// The provider chosen by the user decides the export format that CreateExecutor passes
			// on.
			this.selectedExportProvider = e.Provider;
			this.OnSelectedForExecution(EventArgs.Empty);
		}
		#endregion

		#region Fields.

		/// <summary>
		/// Selected export action.
		/// </summary>
		private IExportProvider selectedExportProvider = null;

		#endregion
	}
}
