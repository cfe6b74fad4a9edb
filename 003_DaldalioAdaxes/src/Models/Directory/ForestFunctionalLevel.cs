/*
 * Forest functional levels numbered from 0, so Level2016 is 7.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum ForestFunctionalLevel // ADM_FORESTFUNCTIONALLEVEL_ENUM
	{ 
		Level2000 = 0,
		Level2003Interim,
		Level2003,
		Level2008,
		Level2008R2,
		Level2012,
		Level2012R2,
		Level2016,
		/// <summary>
		/// Set explicitly to 10, so 8 and 9 have no member.
		/// </summary>
		Level2025 = 10
	}
}
