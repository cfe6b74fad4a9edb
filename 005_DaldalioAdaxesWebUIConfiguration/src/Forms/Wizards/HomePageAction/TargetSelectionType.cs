/*
 * Two possible targets: the current user, or selected objects.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	enum TargetSelectionType
	{
		CurrentUser,
		SelectedObjects
	}
}
