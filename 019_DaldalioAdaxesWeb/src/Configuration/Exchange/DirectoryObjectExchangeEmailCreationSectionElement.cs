/*
 * A directory object section element whose only change is that it is read under the element name
 * exchangeEmailCreationSection.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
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
