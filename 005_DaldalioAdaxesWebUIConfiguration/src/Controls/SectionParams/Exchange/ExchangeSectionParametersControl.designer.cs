using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Exchange
{
	partial class ExchangeSectionParametersControl : UserControl
	{
		private IContainer components;
		private GroupBox sectionParametersGBox;
		private Label displayLabel;
		private CheckBox showEditButtonCBox;
		private ControlView propertiesTreeCtl;
		private ToolTip toolTip;

		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(ExchangeSectionParametersControl));
			toolTip = new ToolTip(components);
			sectionParametersGBox = new GroupBox();
			propertiesTreeCtl = new ControlView();
			showEditButtonCBox = new CheckBox();
			displayLabel = new Label();
			sectionParametersGBox.SuspendLayout();
			SuspendLayout();
			// 
			// sectionParametersGBox
			// 
			resources.ApplyResources(sectionParametersGBox, "sectionParametersGBox");
			sectionParametersGBox.BackColor = Color.Transparent;
			sectionParametersGBox.Controls.Add(propertiesTreeCtl);
			sectionParametersGBox.Controls.Add(showEditButtonCBox);
			sectionParametersGBox.Controls.Add(displayLabel);
			sectionParametersGBox.Name = "sectionParametersGBox";
			sectionParametersGBox.TabStop = false;
			toolTip.SetToolTip(sectionParametersGBox, resources.GetString("sectionParametersGBox.ToolTip"));
			// 
			// propertiesTreeCtl
			// 
			resources.ApplyResources(propertiesTreeCtl, "propertiesTreeCtl");
			propertiesTreeCtl.Name = "propertiesTreeCtl";
			toolTip.SetToolTip(propertiesTreeCtl, resources.GetString("propertiesTreeCtl.ToolTip"));
			// 
			// showEditButtonCBox
			// 
			resources.ApplyResources(showEditButtonCBox, "showEditButtonCBox");
			showEditButtonCBox.Name = "showEditButtonCBox";
			toolTip.SetToolTip(showEditButtonCBox, resources.GetString("showEditButtonCBox.ToolTip"));
			showEditButtonCBox.UseVisualStyleBackColor = true;
			// 
			// displayLabel
			// 
			resources.ApplyResources(displayLabel, "displayLabel");
			displayLabel.Name = "displayLabel";
			toolTip.SetToolTip(displayLabel, resources.GetString("displayLabel.ToolTip"));
			// 
			// ExchangeSectionParametersControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(sectionParametersGBox);
			Name = "ExchangeSectionParametersControl";
			toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			sectionParametersGBox.ResumeLayout(false);
			sectionParametersGBox.PerformLayout();
			ResumeLayout(false);
		}
	}
}
