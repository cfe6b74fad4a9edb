namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	/// <summary>
	/// Adds no behavior of its own; everything comes from the generic base page.
	/// </summary>
	internal class ObjectSelectionPage : HPAWizardBasePage<ObjectSelectionPagePane>
	{
		#region [Constructors]
		/// <summary>
		/// Initializes a new instance of ObjectSelectionPage.
		/// </summary>
		public ObjectSelectionPage(IHomePageActionWizard wizard)
			: base(wizard)
		{
		}
		#endregion
	}
}
