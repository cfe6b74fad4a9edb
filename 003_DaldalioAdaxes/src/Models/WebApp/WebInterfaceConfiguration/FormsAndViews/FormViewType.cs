/*
 * Form purposes with explicit values: View 0, Create 1, Modify 2, Rename 3.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public enum FormViewType
	{
		View = 0,
		Create = 1,
		Modify = 2,
		Rename = 3
	}
}
