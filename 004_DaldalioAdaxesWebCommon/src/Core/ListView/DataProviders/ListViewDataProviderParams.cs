/*
 * Base for provider parameters; each subclass reports which ListViewDataProviderType it
 * configures.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    public abstract class ListViewDataProviderParams
    {
        protected ListViewDataProviderParams()
        {
        }

        public abstract ListViewDataProviderType ProviderType
        {
            get;
        }
    }
}
