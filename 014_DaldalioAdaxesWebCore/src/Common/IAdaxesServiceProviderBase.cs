using System;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IAdaxesServiceProviderBase
	{
		/// <summary>
		/// Gets a service identified with <paramref name="serviceId"/>. 
		/// </summary>
		IAdaxesService GetService(Guid serviceId);
	}
}
