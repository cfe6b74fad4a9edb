/*
 * Looks up the create-mailbox settings element for an operation from one of three sources: a
 * directory object operation, a grid view operation or a home page action. The attribute registers
 * the class under Key, which ProviderKey also returns. OperationName matches the one used by the
 * edit and move Exchange providers in this document. The first two sources read
 * ExchangeTaskOperationParametersElement and yield null when their parameters are of another type,
 * whereas the home action source is cast directly.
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
    public class CreateMailboxConfigurationElementProvider : OperationConfigurationElementProvider
    {
        public const string Key = "CreateMailboxOperationProvider";

        public CreateMailboxConfigurationElementProvider(string providerData, IHttpContext context)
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

            // The as cast turns parameters of any other type into null, so this method returns
            // null instead of throwing.
            var parameters = operationInfo.ConfigurationParameters as ExchangeTaskOperationParametersElement;

            return parameters == null ? null : parameters.CreateMailboxProperties;
        }

        protected override ConfigurationElement GetElementForGridViewOperation(DirectoryGridViewOperationElement operationElement)
        {
            if (operationElement == null)
            {
                throw new ArgumentNullException("operationElement");
            }

            var parameters = operationElement.Parameters as ExchangeTaskOperationParametersElement;
            return parameters == null ? null : parameters.CreateMailboxProperties;
        }

        protected override ConfigurationElement GetElementForHomeAction(HomeAction homeAction)
        {
            if (homeAction == null)
            {
                throw new ArgumentNullException("homeAction");
            }

            // This is a direct cast, so any HomeAction that is not a
            // CreateExchangeMailboxHomeAction throws InvalidCastException here.
            var createMailboxAction = (CreateExchangeMailboxHomeAction)homeAction;
            return createMailboxAction.ConfigurationParameters;
        }
    }
}
