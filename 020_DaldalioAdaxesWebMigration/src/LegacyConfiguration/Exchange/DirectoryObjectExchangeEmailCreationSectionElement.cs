/*
 * Declares a directory-object section that adds no settings of its own and only fixes its element
 * name to a constant string.
 */
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    public class DirectoryObjectExchangeEmailCreationSectionElement : DirectoryObjectSectionElement
    {
        public override string ElementName
        {
            get
            {
                return "exchangeEmailCreationSection";
            }
        }
    }
}
