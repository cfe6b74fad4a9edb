using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using CmnStr = Resources.CommonStrings;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents operation on grid view for Moving objects.
	/// </summary>
	public class MoveObjectGridViewOperation : GridViewSelectedRowOperation
	{
		#region GridViewSelectedRowOperation overrides

		/// <summary>
		/// Adjusts ui.
		/// </summary>
		/// <param name="context">The context.</param>
		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
			base.AdjustUI(context);

			// When nothing in the selection can be moved, the operation hides before any domain
			// lookup.
			if (!context.CanAnyObjectBeMoved())
			{
				this.Visible = false;
				return;
			}

			// containerSelector is null until CreateControl has run.
			if (this.containerSelector == null)
			{
				// Selector is not embeded so nothing to adjust.
				return;
			}

			// Moving needs the grid's search scope; a grid without that scope hides the operation.
			ISearchDirectoryInfo searchInfo = this.ParentGridView as ISearchDirectoryInfo;
			if (searchInfo == null)
			{
				this.Visible = false;
				return;
			}

			// Set DomainName of described object in presence of search provider for specific domain.
			if (!searchInfo.SearchInAllDomains)
			{
				// With no base path, the selector's domain is left as it was.
				if (String.IsNullOrEmpty(searchInfo.BaseObjectPath)) return;

				try
				{
					AdsPath basePath = new AdsPath(searchInfo.BaseObjectPath);

					// Only DN paths carry a domain; other path types leave the selector
					// unchanged.
					if (basePath.PathType != AdsPathType.DN) return;
					string objectDomain = AdsiHelper.GetObjectDomain(basePath);
					// A null domain is stored as an empty string, so the selector never gets null.
					if (String.IsNullOrEmpty(objectDomain))
					{
						this.containerSelector.MovingObjectsDomain = String.Empty;
					}
					else
					{
						this.containerSelector.MovingObjectsDomain = objectDomain;
					}
				}
				catch (FormatException)
				{
					// We can't check bindings there.
				}
			}
		}

		/// <summary>
		/// Gets the name of the script type.
		/// </summary>
		/// <value>The name of the script type.</value>
		protected override string ScriptTypeName
		{
			get
			{
				return "Daldalio.Adaxes.MoveObjectOperation";
			}
		}

		/// <summary>
		/// Creates the executor.
		/// </summary>
		/// <returns>
		/// 
		/// </returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			// The path is set only by ContainerSelected, so an executor cannot be built before the
			// user picks a target.
			if (String.IsNullOrEmpty(this.newDestinationPath)) throw new InvalidOperationException(CmnStr.ErrorParentContainerIsNotSelected);
			return new MoveObjectOperationExecutor(newDestinationPath);
		}

		/// <summary>
		/// Creates the control for visualization.
		/// </summary>
		/// <returns>
		/// Operation control.
		/// </returns>
		protected override System.Web.UI.Control CreateControl()
		{
			this.ControlParentPanel.CssClass = HtmlUtils.AddCssClass(this.ControlParentPanel.CssClass, "itemWithRollupButton");

			this.containerSelector = new MoveObjectTargetContainerSelector();
			this.containerSelector.ID = "CSelector";
			this.containerSelector.ContainerSelected += this.ContainerSelector_ContainerSelected;
			this.containerSelector.CaptionCssClass = "grid-operation-link";

			return this.containerSelector;
		}
		#endregion

		#region Events handlers

		/// <summary>
		/// Handles the ContainerSelected event of the containerSelector control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Daldalio.Adaxes.Web.ManageDirectory.Controls.DirectoryContainerSelectedEventArgs"/> instance containing the event data.</param>
		private void ContainerSelector_ContainerSelected(object sender, DirectoryContainerSelectedEventArgs e)
		{
			this.MustBeExecuted = true;
			this.newDestinationPath = e.ContainerPath;

			this.OnSelectedForExecution(EventArgs.Empty);
		}
		#endregion

		#region Fields
		/// <summary>
		/// Path of the container to move objects to.
		/// </summary>
		private string newDestinationPath;

		private MoveObjectTargetContainerSelector containerSelector;

		#endregion
	}
}
