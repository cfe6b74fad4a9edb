/*
 * Header image alignment: Left 0, Center 1, Right 2, numbered implicitly.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.DocumentSettings
{
	public enum DocumentHeaderImageAlignment
	{
		Left = 0,
		Center,
		Right,
	}
}
