/*
 * Sets a custom localization context and returns an IDisposable handle for it.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	public interface ILocalizationContextInitializer
	{
		IDisposable SetCustomContext();
	}
}
