/*
 * COM-visible dual interface for object selection settings. It holds a base object, a search scope
 * and a multiple-selection switch, and its criteria are set and read through a pair of methods.
 */
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("28E74713-6675-4F72-BCC5-FE009676F49A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSelectObjectParameters
	{
		IAdmObjectReference BaseObject { get; set; }
		ADS_SCOPEENUM Scope { get; set; }
		bool AllowMultipleSelection { get; set; }

		IAdmCriteria GetCriteria();
		void SetCriteria(IAdmCriteria criteriaArg);
	}
}
