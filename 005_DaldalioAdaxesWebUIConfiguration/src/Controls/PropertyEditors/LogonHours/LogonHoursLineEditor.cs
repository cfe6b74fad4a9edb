/*
 * Shows a property value as read-only text and edits it in a modal dialog. SetData stores the
 * context and the raw value string. A double-click on the text or a click on the button calls
 * InvokeDialog, which hosts a LogonHoursPanelEditor loaded with that value; only on OK does it
 * replace the stored string and redraw the text. GetDataFromControls returns whatever string is
 * stored at that moment.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
	internal class LogonHoursLineEditor : BaseActionLineEditor
	{
		public LogonHoursLineEditor()
		{
			InitializeComponent();
			InitControls();
		}

		internal override void SetData( string configTypeArg,
			string objectTypeArg,
			string propertyNameArg,
			string dataArg )
		{
			this.configType = configTypeArg;
			this.objectType = objectTypeArg;
			this.propertyName = propertyNameArg;
			this.data = dataArg;

			// The context fields must be stored first, because InvokeDialog later passes them to
			// the service lookup and to the panel editor.
			ValueTextbox.Text = ConvertValueToDisplayString( this.data );
		}

		internal override string GetDataFromControls()
		{
			// Until a dialog is accepted, this is exactly the string SetData received.
			return this.data;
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
			// Focus goes to the button because the text box cannot be typed into.
			return ActionButton;
		}

		internal override string ConvertValueToDisplayString( string dataArg )
		{
			return Helper.ConvertValueToDisplayString( dataArg );
		}

		private void InitControls()
		{
			ValueTextbox.ReadOnly = true;
			ValueTextbox.HideCaret();
			ValueTextbox.GotFocus += ( s,
				a ) =>
			{
				if ( ValueTextbox.ReadOnly )
				{
					ValueTextbox.HideCaret();
				}
			};
			ValueTextbox.DoubleClick += ( sender,
				args ) =>
			{
				InvokeDialog();
			};
			ActionButton.Click += ( sender,
				args ) =>
			{
				InvokeDialog();
			};
		}

		private void InvokeDialog()
		{
			WebInterfaceConfigurationManager configManager =
				WebInterfaceConfigurationManager.Instance;
			// The service for configType is needed only for its schema, which supplies the dialog
			// title; the callback passed in does nothing.
			Interop.Adsi.PersistentObjects.IAdmService service =
				configManager.GetService( configType,
					( _ ) => { } );
			Interop.Adsi.Schema.IAdmServiceSchema service_Schema = service.GetSchemaOrDefault();

			string propertyDisplayName =
				WebInterfaceSchemaHelper.GetPropertyDisplayName( propertyName,
					service_Schema );

			using ( HostControlDialog dialog =
				new HostControlDialog() )
			{
				using ( LogonHoursPanelEditor editorPanel =
					new LogonHoursPanelEditor() )
				{
					editorPanel.SetData( configType,
						objectType,
						propertyName,
						data );

					dialog.Text = propertyDisplayName;
					dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
					dialog.Host( editorPanel );

					DialogResult result =
						dialog.ShowDialog( ParentForm );
					// On cancel, the using blocks still dispose the dialog and the panel, and both
					// data and the text keep their old values.
					if ( result != DialogResult.OK )
					{
						return;
					}

					// The value is read here, before the panel is disposed at the end of its using
					// block.
					this.data =
						editorPanel.GetDataFromControls();
				}
			}

			ValueTextbox.Text =
				ConvertValueToDisplayString( this.data );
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
			this.components = new System.ComponentModel.Container();
		}

		#endregion


		#region Fields (4)

		private string configType;
		private string objectType;
		private string propertyName;

		private string data;

		private System.ComponentModel.IContainer components;

		#endregion Fields
	}
}
