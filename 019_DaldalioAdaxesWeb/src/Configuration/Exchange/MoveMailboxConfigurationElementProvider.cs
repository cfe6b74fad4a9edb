/*
 * Looks up the move-mailbox settings element for an operation that comes from a directory object
 * operation, a grid view operation or a home page action. It is registered under Key through the
 * attribute, returns the same Key from ProviderKey, and reports exchangeTasks as its operation
 * name. Directory and grid sources read MoveMailboxProperties from
 * ExchangeTaskOperationParametersElement. The home action source reads the configuration
 * parameters of a MoveExchangeMailboxHomeAction.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    [ConfigurationElementProvider(Key)]
    public class MoveMailboxConfigurationElementProvider : OperationConfigurationElementProvider
    {
        public const string Key = "MoveMailboxOperationProvider";

        public MoveMailboxConfigurationElementProvider(string providerData, IHttpContext context)
            : base(providerData, context)
        {
        }

        public override string ProviderKey
        {
            get { return Key; }
        }

        protected override string OperationName
        {
            get { return "exchangeTasks"; }
        }

        protected override ConfigurationElement GetElementForDirectoryObjectOperation(DirectoryObjectAdditionalOperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                throw new ArgumentNullException("operationInfo");
            }

            // Parameters of another type become null through the as cast, and the method then
            // returns null.
            var parameters = operationInfo.ConfigurationParameters as ExchangeTaskOperationParametersElement;
            return parameters == null ? null : parameters.MoveMailboxProperties;
        }

        protected override ConfigurationElement GetElementForGridViewOperation(DirectoryGridViewOperationElement operationElement)
        {
            if (operationElement == null)
            {
                throw new ArgumentNullException("operationElement");
            }

            var parameters = operationElement.Parameters as ExchangeTaskOperationParametersElement;
            
            return parameters == null ? null : parameters.MoveMailboxProperties;
        }

        protected override ConfigurationElement GetElementForHomeAction(HomeAction homeAction)
        {
            if (homeAction == null)
            {
                throw new ArgumentNullException("homeAction");
            }

            // Unlike the two methods above, a mismatched action type throws InvalidCastException
            // rather than giving null.
            var moveMailboxAction = (MoveExchangeMailboxHomeAction)homeAction;
            return moveMailboxAction.ConfigurationParameters;
        }
    }
}
