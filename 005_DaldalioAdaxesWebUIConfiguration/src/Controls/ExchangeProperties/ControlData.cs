/*
 * Pairs an Exchange properties bag with the BNode subset from which ControlView builds its tree.
 */
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    class ControlData
    {
        public ExchangePropertiesElement Bag { get; set; }

        public BNode Subset { get; set; }
    }
}
