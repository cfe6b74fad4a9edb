/*
 * Delegate that wraps an IAdmTop in an IAdmTopWrapper using a context.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public delegate IAdmTopWrapper AdmTopWrapperCreator(IAdmTop admTop, AdmTopWrapperContext context);
}
