/*
 * Generic base form for dialogs over an IData type. It holds a delegate that checks the data when
 * it is accepted and returns any errors, and a helper that turns a tooltip severity into a
 * message-box icon.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base
{
	internal class GenericExecutorForm<TData> : Form, IOnAcceptDelegate<TData>
		where TData : IData
	{
		public GenericExecutorForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Takes the data being accepted and returns the errors found in it, if any.
		/// </summary>
		public Func<TData, System.Collections.Generic.IEnumerable<IErrorInfo>> AcceptDelegate
		{
			get;
			set;
		}

		/// <summary>
		/// Info maps to Asterisk, Warning and Error to their namesakes, and any other value,
		/// including None, to no icon.
		/// </summary>
		protected static MessageBoxIcon GetIcon(ToolTipIcon errorLevel)
		{
			switch (errorLevel)
			{
				case ToolTipIcon.Info:
					{
						return MessageBoxIcon.Asterisk;
					}
				case ToolTipIcon.Warning:
					{
						return MessageBoxIcon.Warning;
					}
				case ToolTipIcon.Error:
					{
						return MessageBoxIcon.Error;
					}
				default:
					{
						return MessageBoxIcon.None;
					}
			}
		}

		#region Windows Form Designer generated code

		private IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GenericExecutorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Name = "GenericExecutorForm";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
