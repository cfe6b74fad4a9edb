/*
 * Declares creation of a directory object wrapper from an IAdmTop and a context, with a separate
 * path for fast-bound objects.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmTopWrapperFactory
    {
        IAdmTopWrapper CreateWrapper(IAdmTop admObject, AdmTopWrapperContext context);
        IAdmTopWrapper CreateWrapperForFastBound(IAdmTop admObject, AdmTopWrapperContext context);
    }
}
