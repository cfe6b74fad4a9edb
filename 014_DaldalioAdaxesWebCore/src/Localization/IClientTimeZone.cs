/*
 * Returns the client's TimeZoneInfo.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	public interface IClientTimeZone
	{
		TimeZoneInfo Get();
	}
}
