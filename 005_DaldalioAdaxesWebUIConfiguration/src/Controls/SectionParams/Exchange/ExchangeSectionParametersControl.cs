/*
 * Edits an Exchange section's settings. SetData copies the section's show-edit-button flag into
 * the checkbox. It also fills the shared controlData with the section's Exchange property bag and
 * the property subset for the object type, and hands that to the properties tree.
 * GetDataFromControl goes the other way: it writes the checkbox back and lets the tree write into
 * the section's bag. ShowError raises an error balloon over the tree.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Exchange
{
	internal partial class ExchangeSectionParametersControl : UserControl
	{
		#region Fields

		/// <summary>
		/// Reused across calls. Subset is assigned only in SetData, so GetDataFromControl works
		/// with the subset from the most recent SetData.
		/// </summary>
		private ControlData controlData = new ControlData();

		#endregion

		#region Constructors

		public ExchangeSectionParametersControl()
		{
			InitializeComponent();
		}

		#endregion Constructors

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				toolTip.Active = false;
				toolTip.RemoveAll();
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Methods - Internal

		internal void SetData(string objectType, WebInterfaceExchangeSectionSettings section)
		{
			showEditButtonCBox.Checked = section.ShowEditButton;

			controlData.Bag = section.ExchangeProperties.Bag;
			controlData.Subset = ControlDataBuilder.GetSubset(objectType);
			propertiesTreeCtl.SetData(controlData);
		}

		internal void GetDataFromControl(WebInterfaceExchangeSectionSettings section)
		{
			section.ShowEditButton = showEditButtonCBox.Checked;

			// Re-pointing Bag at the given section makes the tree write into that section's bag.
			controlData.Bag = section.ExchangeProperties.Bag;
			propertiesTreeCtl.GetData(controlData);
		}

		internal void ShowError(string title, string text)
		{
			BalloonHelper.Show(toolTip, propertiesTreeCtl,
				ToolTipIcon.Error, title, text);
		}

		#endregion
	}
}
