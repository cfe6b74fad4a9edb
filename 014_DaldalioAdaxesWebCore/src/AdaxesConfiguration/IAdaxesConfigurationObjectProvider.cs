using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// Binds configuration objects of the service (business units and their queries).
	/// </summary>
	public interface IAdaxesConfigurationObjectProvider
	{
		IBusinessUnitQueries GetBusinessUnitQueries();

		IBusinessUnit GetBusinessUnit(DirectoryObjectKey key);

		Task<IBusinessUnit> GetBusinessUnitAsync(DirectoryObjectKey key);
	}
}
