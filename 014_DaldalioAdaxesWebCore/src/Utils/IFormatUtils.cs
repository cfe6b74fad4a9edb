/*
 * Formats a directory object, given by DN or key, as display text, optionally with its parent
 * path.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IFormatUtils
	{
		string ToDisplayString(DN objectDN, bool includeParentPath);
		string ToDisplayString(DirectoryObjectKey objectKey, bool includeParentPath);
	}
}
