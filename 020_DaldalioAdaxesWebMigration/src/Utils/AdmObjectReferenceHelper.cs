/*
 * Turns a configured string into an AdmObjectReference: it is kept as a template when it holds
 * value references, and otherwise stored as an unescaped DN.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
	internal static class AdmObjectReferenceHelper
	{
		public static AdmObjectReference ConvertToObjectReference(string str)
		{
			AdmObjectReference res = new AdmObjectReference();
            if (ValueReferenceHelper.ContainsValueReferences(str))
				res.Template = str;
			else
				res.ObjectDN = ValueReferenceHelper.Unescape(str);
			
			return res;
		}
	}
}
