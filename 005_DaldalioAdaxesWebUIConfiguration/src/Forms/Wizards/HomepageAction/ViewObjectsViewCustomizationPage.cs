namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	/// <summary>
	/// Adds no behavior of its own; all page behavior comes from the generic base page.
	/// </summary>
	internal class ViewObjectsViewCustomizationPage : HPAWizardBasePage<ViewObjectsViewCustomizationPagePane>
	{
		#region [Constructors]
		/// <summary>
		/// Initializes a new instance of ViewObjectsViewCustomizationPage.
		/// </summary>
		public ViewObjectsViewCustomizationPage(IHomePageActionWizard wizard)
			: base(wizard)
		{
		}
		#endregion
	}
}
