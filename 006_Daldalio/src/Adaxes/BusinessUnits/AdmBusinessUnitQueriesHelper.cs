/*
 * Binds a business unit by path in the configuration using the caller's client context. It throws
 * DirectoryObjectNotFoundException when the bind yields null or an object that is not a business
 * unit.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.BusinessUnits;

internal static class AdmBusinessUnitQueriesHelper
{
    public static IAdmBusinessUnit GetBusinessUnit(IAdmObject queriesObj, string businessUnitPathArg)
    {
        IAdmBusinessUnit businessUnit = AdmObjectBinder.
            BindToConfigurationObject(new AdsPath(businessUnitPathArg), queriesObj.ObjectInfo.ClientContext, false, null)
                as IAdmBusinessUnit;
        if (businessUnit == null)
        {
            throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException();
        }

        return businessUnit;
    }
}
