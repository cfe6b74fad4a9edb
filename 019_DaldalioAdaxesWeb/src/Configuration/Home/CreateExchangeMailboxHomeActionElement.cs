using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures the home action for creating an Exchange mailbox.
    /// </summary>
    public class CreateExchangeMailboxHomeActionElement
        : TargetObjectHomeActionElement
    {
        /// <summary>
        /// One name shared by the attribute and the indexer.
        /// </summary>
        private const string parametersElementName = "parameters";

        /// <summary>
        /// Overrides ElementName to return a specific name for this home action.
        /// </summary>
        /// <returns>Command's name.</returns>
        public override string ElementName
        {
            // Must match the XML element name of this action.
            get { return "createExchangeMailbox"; }
        }

        /// <summary>
        /// <see cref="CreateExchangeMailboxHomeActionParametersElement"/> that
        /// configures the parameters of Exchange Mailbox creation.
        /// </summary>
        [ConfigurationProperty(parametersElementName, IsRequired = false)]
        public CreateExchangeMailboxHomeActionParametersElement Parameters
        {
            get
            {
                // Not required. The as cast returns null instead of throwing if the stored value
                // has another type.
                return this[parametersElementName]
                    as CreateExchangeMailboxHomeActionParametersElement;
            }
            set
            {
                this[parametersElementName] = value;
            }
        }

        /// <summary>
        /// Builds the home page action this element describes, for the given request.
        /// </summary>
        public override HomeAction CreateAction(IHttpContext context)
        {
            return new CreateExchangeMailboxHomeAction(this, context);
        }
    }
}
