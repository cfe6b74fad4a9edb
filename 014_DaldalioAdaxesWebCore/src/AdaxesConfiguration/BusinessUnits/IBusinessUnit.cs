/*
 * A business unit configuration object that also supplies column definitions.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits
{
	public interface IBusinessUnit : IAdaxesConfigurationObject
	{
		ColumnsDto GetColumns();
	}
}
