using System;
using System.Text;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Rollup button that lists further operations: each operation panel added to
	/// <see cref="OperationPanels"/> is shown in the button's content panel.
	/// </summary>
	public class OtherOperationsRollupButton : RollupButton, IOtherOperationsRollupButton
	{
		private const string cssClass = "otherOpsRpBtn";

		private Panel operationsPanel;
		private OperationPanelCollection operationPanels;

		protected override string DefaultCaption
		{
			get { return Strings.Other; }
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void PopulateContentPanel()
		{
			base.PopulateContentPanel();

			this.operationsPanel = new Panel();
			this.ContentPanel.Controls.Add(this.operationsPanel);
			this.operationsPanel.CssClass = ContentPanelContentCssClass;
			this.operationPanels = new OperationPanelCollection(this.operationsPanel);
		}

		/// <summary>
		/// The operation panels shown in the content panel.
		/// </summary>
		public OperationPanelCollection OperationPanels
		{
			get
			{
				EnsureChildControls();

				return this.operationPanels;
			}
		}

		IOperationPanelCollection IOtherOperationsRollupButton.OperationPanels
		{
			get { return OperationPanels; }
		}
	}
}
