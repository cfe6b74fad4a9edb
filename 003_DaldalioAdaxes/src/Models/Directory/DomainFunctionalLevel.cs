/*
 * Domain functional levels, numbered consecutively from Level2000Mixed at 0 to Level2025 at 9.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum DomainFunctionalLevel // ADM_DOMAINFUNCTIONALLEVEL_ENUM
	{
		Level2000Mixed = 0,
		Level2000Native,
		Level2003Interim,
		Level2003,
		Level2008,
		Level2008R2,
		Level2012,
		Level2012R2,
		Level2016,
		Level2025
	}
}
