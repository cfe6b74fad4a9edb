/*
 * Builds the three-cell table row that OperationInfoViewer shows for each operation: an icon cell,
 * an information cell, and a result cell with status text and elapsed time. The abstract base
 * fixes this layout and the mapping from result type to text, and leaves the icon and object
 * description to subclasses. Each status text can be overridden on its own. The directory-object
 * subclass fills the icon and name from a DirectoryObjectInfo target.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	#region Base operation info visualizer

	public abstract class OperationInfoVisualizer
	{
		#region Constants

		private const string TargetObjectIconCellCssClass = "icon";
		private const string TargetObjectInfoCellCssClass = "info";
		private const string OperationResultCellCssClass = "result";

		private const string SuccessCssClass = "success";
		private const string ErrorCssClass = "error";
		private const string PendingCssClass = "pending";
		private const string WarningCssClass = "warning";
		private const string StatusLabelCssClass = "status";

		#endregion Constants



		#region Methods

		protected abstract Image CreateTargetObjectIcon(OperationInfo operationInfo);

		protected abstract Panel CreateTargetObjectInfoPanel(OperationInfo operationInfo);


		/// <summary>
		/// There is no null check here: a null operationInfo reaches the subclass hooks first, and
		/// the directory subclass rejects it with ArgumentNullException.
		/// </summary>
		public TableRow CreateOpearationRow(OperationInfo operationInfo)
		{
			TableRow row = new TableRow();
			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = TargetObjectIconCellCssClass;
			Image img = CreateTargetObjectIcon(operationInfo);
			// A non-breaking space stands in when the subclass returns no icon, so the icon cell
			// still renders with content.
			if (img != null)
				cell.Controls.Add(img);
			else
				cell.Controls.Add(new LiteralControl("&nbsp;"));

			cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = TargetObjectInfoCellCssClass;
			Panel objectInfoPanel = CreateTargetObjectInfoPanel(operationInfo);
			// The subclass's panel is added as is; an error or suspended note is then appended
			// under it in the same cell.
			cell.Controls.Add(objectInfoPanel);

			if (operationInfo.Result != null)
			{
				// Errors show the result message through the error template and pending results
				// show the suspended text; success and warning add nothing here.
				if (operationInfo.Result.ResultType == OperationResultType.Error)
				{
					Panel errorInfo = new Panel();
					errorInfo.Controls.Add(new LiteralControl(String.Format(
						CultureInfo.CurrentCulture, global::Resources.CommonStrings.ErrorTemplate, operationInfo.Result.ResultMessage)));
					cell.Controls.Add(errorInfo);
				}
				else if (operationInfo.Result.ResultType == OperationResultType.Pending)
				{
					Panel pendingOpInfo = new Panel();
					pendingOpInfo.Controls.Add(new LiteralControl(global::Resources.Strings.OperationSuspended));
					cell.Controls.Add(pendingOpInfo);
				}
			}

			cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = OperationResultCellCssClass;

			Panel operationStatusPanel = new Panel();
			cell.Controls.Add(operationStatusPanel);

			// For example, an Error result gets the failed text and the error class on the panel;
			// a null result gets the cancelled text and no class; a type outside the four cases
			// gets null label text and no class.
			string operationStatus;
			string cssClass = null;
			if (operationInfo.Result != null)
			{
				switch (operationInfo.Result.ResultType)
				{
					case OperationResultType.Success:
						operationStatus = GetSuccessOperationStatusDisplayString();
						cssClass = SuccessCssClass;
						break;
					case OperationResultType.Error:
						operationStatus = GetErrorOperationStatusDisplayString();
						cssClass = ErrorCssClass;
						break;
					case OperationResultType.Pending:
						operationStatus = GetSuspendedOperationStatusDisplayString();
						cssClass = PendingCssClass;
						break;
					case OperationResultType.Warning:
						operationStatus = GetWarningOperationStatusDisplayString();
						cssClass = WarningCssClass;
						break;
					default:
						operationStatus = null;
						break;
				}
			}
			else
				operationStatus = global::Resources.CommonStrings.OperationStatusCancelled;

			if (!String.IsNullOrEmpty(cssClass))
				operationStatusPanel.CssClass = cssClass;

			Label label = new Label();
			operationStatusPanel.Controls.Add(label);
			label.Text = operationStatus;
			label.CssClass = StatusLabelCssClass;

			label = new Label();
			operationStatusPanel.Controls.Add(label);
			label.Text = String.Format(
				CultureInfo.CurrentCulture, global::Resources.Strings.ElapsedTimeTemplate, TimeSpanFormatter.ConvertToString(operationInfo.ElapsedTime));

			return row;
		}

		protected virtual string GetSuccessOperationStatusDisplayString()
		{
			return global::Resources.CommonStrings.OperationStatusCompleted;
		}

		protected virtual string GetErrorOperationStatusDisplayString()
		{
			return global::Resources.CommonStrings.OperationStatusFailed;
		}

		protected virtual string GetSuspendedOperationStatusDisplayString()
		{
			return global::Resources.CommonStrings.OperationStatusSuspended;
		}

		/// <summary>
		/// Defaults to the success text, so warnings read as completed unless a subclass overrides
		/// this; they still get the warning class.
		/// </summary>
		protected virtual string GetWarningOperationStatusDisplayString()
		{
			return GetSuccessOperationStatusDisplayString();
		}

		#endregion Methods
	}

	#endregion Base operation info visualizer

	#region Default operation info ditectory object visualizer

	public class OperationInfoDirectoryObjectVisualizer : OperationInfoVisualizer
	{
		#region Constants

		private const string objectNameLabelCssClass = "name";

		#endregion Constants

		#region Overriden methods

		protected override Image CreateTargetObjectIcon(OperationInfo operationInfo)
		{
			if (operationInfo == null)
				throw new ArgumentNullException("operationInfo");

			// Non-directory targets get no icon, which leads to the placeholder in the base row.
			DirectoryObjectInfo doInfo = operationInfo.TargetObject as DirectoryObjectInfo;
			if (doInfo != null)
				return new Image()
				{
					ImageUrl = CommonImages.BuildObjectTypeIconUrl(doInfo.Icons.Small),
					Width = new Unit(16, UnitType.Pixel),
					Height = new Unit(16, UnitType.Pixel)
				};
			else
				return null;
		}

		protected override Panel CreateTargetObjectInfoPanel(OperationInfo operationInfo)
		{
			if (operationInfo == null)
				throw new ArgumentNullException("operationInfo");

			// This is a direct cast, so unlike the icon method it requires the target to be a
			// DirectoryObjectInfo and throws InvalidCastException otherwise. The label shows the
			// full name derived from its path.
			DirectoryObjectInfo doInfo = (DirectoryObjectInfo)operationInfo.TargetObject;
			Panel objectPanel = new Panel();
			Label label = new Label();
			objectPanel.Controls.Add(label);
			label.CssClass = objectNameLabelCssClass;
			label.Text = AdsiHelper.GetObjectFullName(doInfo.Path);

			return objectPanel;
		}

		#endregion Overriden methods
	}

	#endregion Default operation info ditectory object visualizer
}
