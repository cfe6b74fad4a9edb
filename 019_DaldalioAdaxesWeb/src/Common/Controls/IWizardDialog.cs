/*
 * Dialog built from step pages held as tab pages, with text for the back, next, finish and cancel
 * buttons.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IWizardDialog

	public interface IWizardDialog : IDialogBase
	{
		IList<ITabPage> StepPages { get; }

		string BackButtonText { get; set; }
		string NextButtonText { get; set; }
		string FinishButtonText { get; set; }
		string CancelButtonText { get; set; }
	}

	#endregion
}
