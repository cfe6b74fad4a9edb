/*
 * Flags for object class names; None is 0 and DefiniteArticle is 1.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	[Flags]
	public enum GetObjectClassNameOptions
	{
		None            = 0,
		DefiniteArticle = 1
	}
}
