using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	/// <summary>
	/// Loads time zone information captured on the client side.
	/// </summary>
	public interface ITimeZoneInfoProvider
	{
		/// <summary>
		/// Tries to find the TimeZoneInfo object that corresponds to client settings.
		/// </summary>
		/// <param name="clientInfo">an info object, whose defined properties should be used to look up</param>
		/// <returns>known TimeZoneInfo object or <c>null</c></returns>
		/// <remarks>
		/// Probably a few separate TimeZoneInfo can match the given information:
		/// a single clientInfo object is not enough to identify the time zone among those.
		/// For example, both Israel Standard Time and GTB Standard Time use time zone offset UTC+02:00
		/// and do not observe daylight saving time; it is simply impossible to distinguish them
		/// using the provided information.
		/// </remarks>
		TimeZoneInfo GetTimeZoneInfo(ClientTimeZoneInfo clientInfo);
	}
}
