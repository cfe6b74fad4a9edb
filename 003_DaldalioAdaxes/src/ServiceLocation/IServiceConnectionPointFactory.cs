using System.Threading.Tasks;

namespace Daldalio.Adaxes.ServiceLocation {
	
    /// <summary>
    /// Provides creation of the ServiceConnection points.
    /// </summary>
    public interface IServiceConnectionPointFactory {

        /// <summary>
        /// Returns the created ServiceConnectionPoint instance.
        /// </summary>
        ServiceConnectionPoint GetConnectionPoint();

        /// <summary>
        /// Returns the created ServiceConnectionPoint instance.
        /// </summary>
        Task<ServiceConnectionPoint> GetConnectionPointAsync();
    }//interface
}//ns
