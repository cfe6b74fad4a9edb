namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	/// <summary>
	/// Adds no behavior of its own; everything comes from the generic base page.
	/// </summary>
	internal class ViewObjectsActionNamePage : HPAWizardBasePage<ViewObjectsActionNamePagePane>
	{
		#region [Constructors]
		/// <summary>
		/// Initializes a new instance of ViewObjectsActionNamePage.
		/// </summary>
		public ViewObjectsActionNamePage(IHomePageActionWizard wizard)
			: base(wizard)
		{
		}
		#endregion
	}
}
