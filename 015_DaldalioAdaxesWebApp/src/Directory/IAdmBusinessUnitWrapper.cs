/*
 * Business-unit directory object wrapper that also exposes the unit's column settings.
 */
using Daldalio.Adaxes.Web.Common.Directory;



namespace Daldalio.Adaxes.Web.App.Directory
{
    public interface IAdmBusinessUnitWrapper : IAdmTopWrapper
    {
        BusinessUnitColumns GetColumns();
    }
}
