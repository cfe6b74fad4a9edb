/*
 * Key names for session statistics; ActiveCaos is its only key.
 */
namespace Daldalio.Adaxes.Management;

internal static class SessionStatisticsId
{
	public const string ActiveCaos = "ActiveCaos";
}
