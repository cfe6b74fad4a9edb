/*
 * Creates an adapter of the requested type over a raw IAdmTop object.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	public interface IAdmTopAdapterCreator
	{
		T Create<T>(IAdmTop adsObject, AdmTopAdapterContext context);
	}
}
