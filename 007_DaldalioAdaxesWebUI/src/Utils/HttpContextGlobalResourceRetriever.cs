/*
 * Resolves a key of the form "Class, Key" to a global resource string for the current UI culture.
 */
using System;
using System.Globalization;
using System.Web;

using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Utils
{
	public class HttpContextGlobalResourceRetriever : GlobalResourceRetriever
	{
		public override string GetResource(string resourceKey)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, "resourceKey");

			// Exactly one comma is required. For example, " Strings , Title " becomes class
			// "Strings" and key "Title" after trimming, while "a,b,c" throws FormatException.
			string[] splittedResourceKey = resourceKey.Split(',');
			if (splittedResourceKey.Length != 2)
			{
				throw new FormatException(Strings.InvalidResourceId);
			}

			splittedResourceKey[0] = splittedResourceKey[0].Trim();
			splittedResourceKey[1] = splittedResourceKey[1].Trim();

			return (string)HttpContext.GetGlobalResourceObject(
				splittedResourceKey[0], splittedResourceKey[1], CultureInfo.CurrentUICulture);
		}
	}
}
