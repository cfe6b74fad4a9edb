using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// The dialog the Archiving row of the mailbox features editor opens to collect the
	/// parameters required to create the archive: whether to place it in a chosen archive
	/// database, and that database.
	/// </summary>
	public class EnableArchivingFeatureDialog : Dialog
	{
		private const string DefaultCssClass = "enableArchivingFeatureDlg";
		private const string EditorPanelCssClass = "enableArchivingFeatureDlg-editorPanel";

		private CheckBox selectArchiveDatabaseCheckBox;
		private MailboxStorageDatabaseTextBox archiveDatabaseEditor;

		/// <summary>
		/// Gets or sets the path of the recipient, for which the archive databases are listed.
		/// </summary>
		public AdsPath RecipientPath
		{
			get
			{
				EnsureChildControls();
				return archiveDatabaseEditor.RecipientPath;
			}
			set
			{
				EnsureChildControls();
				archiveDatabaseEditor.RecipientPath = value;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			OkButtonText = global::Resources.Strings.Ok;
			CancelButtonText = global::Resources.Strings.Cancel;

			Panel editorPanel = new Panel();
			ContentPanel.Controls.Add(editorPanel);
			editorPanel.CssClass = EditorPanelCssClass;

			// Unchecked, the archive database is selected automatically.
			selectArchiveDatabaseCheckBox = new CheckBox();
			selectArchiveDatabaseCheckBox.ID = "SelDbCB";
			editorPanel.Controls.Add(selectArchiveDatabaseCheckBox);
			selectArchiveDatabaseCheckBox.Text = global::Resources.ManageDirectoryStrings.ArchiveDatabase;

			archiveDatabaseEditor = new MailboxStorageDatabaseTextBox();
			archiveDatabaseEditor.ID = "DbEdit";
			editorPanel.Controls.Add(archiveDatabaseEditor);
			archiveDatabaseEditor.DialogTitle = global::Resources.ManageDirectoryStrings.ArchiveDatabase;
			archiveDatabaseEditor.AllowEmpty = true;
		}

		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}
	}
}
