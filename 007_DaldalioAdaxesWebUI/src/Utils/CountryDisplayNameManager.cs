/*
 * Returns a country's display name by using the given name as the key into the Countries resource
 * set.
 */
using System.Text;
using System.Web;

using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Utils
{
	public class CountryDisplayNameManager : CountryDisplayNameRetriever
	{
		public override string GetDisplayName(string name)
		{
			return global::Resources.Countries.ResourceManager.GetString(name);
		}
	}
}
