/*
 * Turns a stored value string into the grid data of a LogonHoursControl and back again. SetData
 * converts the string to bytes through Helper, wraps them with Helper.CreateControlData and loads
 * the control. GetDataFromControls reads the control's UtcHoursBytes and converts them back to a
 * string through Helper.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
	internal class LogonHoursPanelEditor : BasePanelEditor
	{
		public LogonHoursPanelEditor()
		{
			InitializeComponent();
		}

		internal override void SetData( string configType,
			string objectType,
			string propertyName,
			string data )
		{
			// Only data is used; the configuration, object and property arguments are ignored.
			byte[] byteData;
			if ( Helper.CanConvert( data ) )
			{
				byteData =
					Helper.Convert( data );
			}
			else
			{
				// When the string cannot be converted, 21 zero bytes are used: 168 clear bits,
				// which matches 24 hours times 7 days.
				byteData =
					new byte[21];
			}

			var controlData =
				Helper.CreateControlData( byteData );

			logonHoursControl.SetData( controlData );
		}

		internal override string GetDataFromControls()
		{
			var controlData = logonHoursControl.GetData();

			var resultContainer = Helper.Convert( controlData.UtcHoursBytes );
			return resultContainer;
		}

		internal override IEnumerable<IErrorInfo> GetErrors()
		{
			yield break;
		}

		internal override void ShowError( IErrorInfo error )
		{
		}

		internal override Control GetControlToFocus()
		{
			return logonHoursControl;
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
					typeof( LogonHoursPanelEditor ) );

			this.containerPanel = new System.Windows.Forms.Panel();
			this.logonHoursControl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours.LogonHoursControl();
			this.containerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// containerPanel
			// 
			this.containerPanel.Controls.Add( this.logonHoursControl );
			resources.ApplyResources( this.containerPanel,
				"containerPanel" );
			this.containerPanel.Name =
				"containerPanel";
			// 
			// logonHoursControl
			// 
			resources.ApplyResources( this.logonHoursControl,
				"logonHoursControl" );
			this.logonHoursControl.Name =
				"logonHoursControl";
			// 
			// LogonHoursPanelEditor
			// 
			resources.ApplyResources( this,
				"$this" );
			this.AutoScaleMode =
				System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.containerPanel );
			this.DoubleBuffered =
				false;
			this.Name =
				"LogonHoursPanelEditor";
			this.containerPanel.ResumeLayout( false );
			this.ResumeLayout( false );
		}

		#endregion


		#region Fields (2)

		private System.ComponentModel.IContainer components;

		#endregion Fields

		private LogonHoursControl logonHoursControl;
		private System.Windows.Forms.Panel containerPanel;
	}
}
