/*
 * Empty abstract base from which data provider parameter types derive; it holds no state.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public abstract class ListViewDataProviderParams
	{
		protected ListViewDataProviderParams()
		{
			// nothing to do
		}
	}
}
