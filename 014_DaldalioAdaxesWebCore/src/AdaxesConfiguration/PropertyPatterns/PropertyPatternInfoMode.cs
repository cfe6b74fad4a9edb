/*
 * Three modes for showing property pattern information. Values follow declaration order:
 * PatternInfo is 0 and None is 2.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
	public enum PropertyPatternInfoMode
	{
		PatternInfo, Help, None
	}
}
