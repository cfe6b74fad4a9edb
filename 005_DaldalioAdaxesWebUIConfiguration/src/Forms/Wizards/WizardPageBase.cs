using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards
{
	/// <summary>
	/// Base class of wizard page
	/// </summary>
	internal abstract class WizardPageBase : TabPage, IWizardPage
	{
		#region IWizardPage Members

		/// <summary>
		/// Gets the title of wizard page
		/// </summary>
		/// <value></value>
		public abstract string Title { get; }

		/// <summary>
		/// Gets the subtitle of wizard page
		/// </summary>
		/// <value></value>
		public abstract string Subtitle { get; }

		/// <summary>
		/// Updates data
		/// </summary>
		/// <param name="save">if set to <c>true</c> [save].</param>
		public abstract void UpdateData(bool save);

		/// <summary>
		/// Validates data
		/// </summary>
		/// <returns></returns>
		public abstract bool ValidateData();

		#endregion
	}
}
