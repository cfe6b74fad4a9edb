using System;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn {

	/// <summary> Represents dialog with search dn controls. </summary>
	internal partial class SearchDnForm : Form {
		#region Constructor

		/// <summary> Initializes a new instance of the SearchDnForm class. </summary>
		public SearchDnForm() {
			InitializeComponent();
			// Must follow InitializeComponent, which creates the view whose buttons are wired
			// here.
			InitControls();
		}


		void InitControls() {
			//Accept button - can accept data.
			AcceptButton = view.OkButton;
			// Escape triggers the view's cancel button.
			CancelButton = view.CancelButton;
		}

		#endregion

		#region Public methods

		/// <summary> Sets data to controls. </summary>
		/// <param name="data"> Pass data to view. </param>
		public void SetData(DialogData data) {
			// Rejects null before the title or view are touched.
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			this.Text = data.DialogTitleText;
			this.view.SetData(data.GetCopy());
		}

		/// <summary> Gets selected DN. </summary>
		/// <returns> Returns selected DN value from the view. </returns>
		public string GetData() {
			var selectedDn = view.GetData();
			return selectedDn;
		}

		#endregion
	}
}
