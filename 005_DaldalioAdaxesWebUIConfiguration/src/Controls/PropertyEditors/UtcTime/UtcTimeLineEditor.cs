/*
 * Line editor for date-time properties. It shows stored UTC values as local display text in
 * read-only mode, or raw text when the value holds value references or cannot be parsed. SetData
 * normalizes parseable values to the serialized round-trip form, so data always holds what is
 * saved. The action button or a double-click opens a UtcTimePanelEditor in a dialog, and its
 * result becomes the new data. The value-reference button inserts a property reference and
 * switches to editable mode. GetDataFromControls returns data in read-only mode. In editable mode
 * it converts parseable text and returns any other text unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UtcTime
{
	internal class UtcTimeLineEditor : BaseValrefActionLineEditor
	{
		private string configType;
		private string objectType;
		private string propertyName;
		/// <summary>
		/// Stored value in serialized form; returned as it is while the box is read-only.
		/// </summary>
		private string data;
		private IAdmServiceSchema serviceSchema;
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;

		public UtcTimeLineEditor()
		{
			this.InitializeComponent();
			this.InitControls();
		}

		internal override void SetData(string configTypeArg, string objectTypeArg,
			string propertyNameArg, string dataArg)
		{
			configType = configTypeArg;
			objectType = objectTypeArg;
			propertyName = propertyNameArg;
			data = dataArg;

			// Empty values show an empty read-only box. This path returns before the schema
			// lookup, so serviceSchema is not set by it.
			if (string.IsNullOrEmpty(data))
			{
				ValueTextbox.ReadOnly = true;
				ValueTextbox.Text = data;
				return;
			}

			serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configType);

			// Value references are checked before parsing, so text containing them is always kept
			// literal and editable.
			if (TextBoxWithValueRef.ContainsValueReferences(data))
			{
				ValueTextbox.ReadOnly = false;
				ValueTextbox.Text = data;
				return;
			}

			DateTime dateValue;
			// Reserializing normalizes data. For example, a value parsed as 10:00 local at +02:00
			// is stored as a round-trip string for 08:00 UTC.
			if (Helper.TryConvertAsUtc(data, out dateValue))
			{
				ValueTextbox.ReadOnly = true;
				data = Helper.GetSerializedValue(serviceSchema, propertyName, dateValue);
				ValueTextbox.Text = ConvertValueToDisplayString(data);
				return;
			}

			// Text that neither parses nor holds references stays editable, so GetErrors can
			// report it.
			ValueTextbox.ReadOnly = false;
			ValueTextbox.Text = data;
		}

		internal override string GetDataFromControls()
		{
			if (ValueTextbox.ReadOnly)
			{
				return data;
			}

			// Read control
			string text = ValueTextbox.Text;

			DateTime utcDateTime;
			// Text that does not parse, including text with value references, is returned as
			// typed. Empty editable text parses as the current UTC time and is serialized.
			if (!Helper.TryConvertAsUtc(text, out utcDateTime))
			{
				return text;
			}

			string result = Helper.GetSerializedValue(serviceSchema, propertyName, utcDateTime);
			return result;
		}

		internal override IEnumerable<IErrorInfo> GetErrors()
		{
			if (!ValueTextbox.ReadOnly)
			{
				string text = ValueTextbox.Text;
				// Empty editable text produces no errors.
				if (!string.IsNullOrEmpty(text))
				{
					int pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(text);
					if (pos > -1)
					{
						var error = TextboxErrorInfo.CreateError(
							string.Empty,
							Strings.InvalidValueRefTitle,
							Strings.InvalidValueRefText,
							pos);
						yield return error;
					}

					// Plain text that is not a valid date yields a general error with no position;
					// one text can yield both this and the reference error above.
					if (!TextBoxWithValueRef.ContainsValueReferences(text) &&
						!Helper.CanConvert(text))
					{
						var error = ErrorInfo.CreateError(string.Empty,
							Strings.InvalidValue,
							Resources.Strings.DateTimeInvalidValueText);
						yield return error;
					}
				}
			}
		}

		internal override void ShowError(IErrorInfo error)
		{
			if (null == error)
			{
				return;
			}

			var textboxError = error as TextboxErrorInfo;
			if (null == textboxError)
			{
				BalloonHelper.Show(toolTip, ValueTextbox, error.ErrorLevel, error.Title, error.Text);
			}
			else
			{
				BalloonHelper.Show(toolTip, ValueTextbox, textboxError.ErrorLevel,
					textboxError.Title, textboxError.Text, textboxError.ErrorStartPos);
			}
		}

		internal override Control GetControlToFocus()
		{
			if (ValueTextbox.ReadOnly)
			{
				return ActionButton;
			}
			return ValueTextbox;
		}

		internal override string ConvertValueToDisplayString(string dataArg)
		{
			string data = Helper.ConvertValueToDisplayString(dataArg);

			return data;
		}

		private void InitControls()
		{
			ValueTextbox.ReadOnly = true;

			// Bug: first focus does not hide caret.
			ValueTextbox.HideCaret();
			// The caret is hidden again on each focus while read-only, because hiding it once at
			// start-up does not last.
			ValueTextbox.GotFocus += (s, a) =>
			{
				if (ValueTextbox.ReadOnly)
				{
					ValueTextbox.HideCaret();
				}
			};

			ValueTextbox.DoubleClick += OnValueTextboxDoubleClick;
			ActionButton.Click += (s, a) => InvokeActionDialog();
			ValrefButton.Click += (s, a) => InvokeValrefDialog();
		}

		private void OnValueTextboxDoubleClick(object sender, EventArgs e)
		{
			if (!ValueTextbox.ReadOnly)
			{
				return;
			}
			InvokeActionDialog();
		}

		private void InvokeActionDialog()
		{
			// invoke window
			var configManager = WebInterfaceConfigurationManager.Instance;
			var admService = configManager.GetService(configType, e =>
			{
					// do nothing - non critical error
			});

			var schema = admService.GetSchemaOrDefault();
			string propertyBinding =
				WebInterfaceSchemaHelper.GetPropertyDisplayName(propertyName, schema);

			using (var dialog = new BaseControls.HostControlDialog())
			using (var timeEditor = new UtcTimePanelEditor())
			{
				string newData = data;
				// In editable mode the typed text is passed, so the panel opens on it when it
				// parses; otherwise the panel falls back to the current time.
				if (!ValueTextbox.ReadOnly)
				{
					newData = ValueTextbox.Text;
				}

				timeEditor.SetData(configType, objectType,
					propertyName, newData);

				dialog.Text = propertyBinding;
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.Host(timeEditor);
				var dialogResult = dialog.ShowDialog(this.ParentForm);
				// Cancelling leaves data, the text and the mode unchanged.
				if (dialogResult != DialogResult.OK)
				{
					return;
				}

				// Apply dialog results:
				data = timeEditor.GetDataFromControls();
				// An accepted result is already serialized and is shown read-only through the
				// display conversion.
				ValueTextbox.ReadOnly = true;
				ValueTextbox.Text = ConvertValueToDisplayString(data);
			}
		}

		private void InvokeValrefDialog()
		{
			// Invoke 'Add property' dialog.
			using (var dialog = new Forms.AddPropertyDialog(serviceSchema))
			{
				Configure(dialog);

				var dialogResult = dialog.ShowDialog(this);
				if (dialogResult != DialogResult.OK)
				{
					return;
				}

				string propertyReference = dialog.PropertyName;
				// Text without references is cleared so the reference replaces it; existing
				// references are kept.
				if (!TextBoxWithValueRef.ContainsValueReferences(ValueTextbox.Text))
				{
					ValueTextbox.Text = string.Empty;
				}
				TextBoxWithValueRef.InsertValueReference(ValueTextbox, propertyReference);
				// Keeps data matching the box, since GetDataFromControls reads the text once
				// editing is enabled.
				data = ValueTextbox.Text;

				ValueTextbox.ReadOnly = false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Disposing components also disposes the toolTip it owns.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// Control
			this.Name = "UtcTimeLineEditor";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
