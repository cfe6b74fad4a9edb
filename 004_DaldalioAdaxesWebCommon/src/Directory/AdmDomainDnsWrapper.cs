/*
 * Adds a way to read the forest functional level through the wrapped domain's forest
 * cross-reference container. COM failures are reported as false instead of an exception.
 */
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

using ADM_FOREST_FUNCTIONAL_LEVEL_ENUM =
	Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_FOREST_FUNCTIONAL_LEVEL_ENUM;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class AdmDomainDnsWrapper : AdmTopWrapper, IAdmDomainDnsWrapper
	{
		public AdmDomainDnsWrapper(IAdmTop admTop, AdmTopWrapperContext context)
			: base(admTop, context)
		{
		}

		public bool TryGetForestMode(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode)
		{
			// The cast sits outside the try, so only COM errors are turned into a false result.
			var thisTyped = (IAdmDomain) AdmTop;

			try
			{
				forestMode = thisTyped.ForestCrossRefContainer.ForestFunctionalLevel;

				return true;
			}
			catch (COMException)
			{
				// Zero only fills the out parameter, so callers must check the return value first.
				forestMode = 0;
				return false;
			}
		}
	}
}
