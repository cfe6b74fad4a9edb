using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Provides configuration elements for Grid Operations.
    /// </summary>
    public abstract class OperationConfigurationElementProvider : ConfigurationElementProvider
    {
        private object providerData;
        private IHttpContext context;
        
        /// <summary>
        /// Gets operation name for the corresponding provider
        /// </summary>
        protected abstract string OperationName { get; }
        
        /// <summary>
        /// Gets configuration element which contains info for the registered <see cref="DirectoryObjectAdditionalOperationInfo"/>.
        /// </summary>
        /// <remarks>
        /// Used by GetElementForDirectoryObjectOperation(string objectType) method, 
        /// which retrieves DirectoryObjectAdditionalOperationInfo and uses it there().
        /// </remarks>
        /// <param name="operationInfo">The DirectoryObjectAdditionalOperationInfo.</param>
        /// <returns>The configuration element which contains corresponding info.</returns>
        protected abstract ConfigurationElement GetElementForDirectoryObjectOperation(DirectoryObjectAdditionalOperationInfo operationInfo);

        /// <summary>
        /// Gets configuration element which contains info for the corresponding <see cref="DirectoryGridViewOperationElement"/>.
        /// </summary>
        /// <remarks>
        /// Used by GetElementForGridViewOperation() method, 
        /// which retrieves DirectoryGridViewOperationElement and uses it there().
        /// </remarks>
        /// <param name="operationElement">The DirectoryGridViewOperationElement.</param>
        /// <returns>The configuration element which contains corresponding info.</returns>
        protected abstract ConfigurationElement GetElementForGridViewOperation(DirectoryGridViewOperationElement operationElement);

        /// <summary>
        /// Gets configuration element which contains info for the corresponding <see cref="HomeAction"/>.
        /// </summary>
        /// <remarks>
        /// Used by GetElementForHomeAction() method, 
        /// which retrieves HomeAction and uses it there();
        /// </remarks>
        /// <param name="homeAction">The HomeAction.</param>
        /// <returns>The configuration element which contains corresponding info.</returns>
        protected abstract ConfigurationElement GetElementForHomeAction(HomeAction homeAction);
        
        /// <summary>
        /// Initializes a new instance of the OperationConfigurationElementProvider class.
        /// </summary>
        /// <param name="providerData">Operation provider data.</param>
        /// <param name="context">HTTP context.</param>
        protected OperationConfigurationElementProvider(string providerData, IHttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Parse providerData, which is comming from clientside.
            // if providerData contains Guid it means that it is HomeAction
            // otherwise the providerData is ObjectClasss, which must be parsed here.
            // This logic is used in the methods: CreateProviderDataForDirectoryObjectOperation(objectType) and CreateProviderDataForHomeAction(actionId)
            //  in the GetElement() method
            if (!string.IsNullOrEmpty(providerData))
            {
                // Text that parses as a Guid identifies a home action; any other non-empty text is
                // kept as an object type.
                try
                {
                    this.providerData = new Guid(providerData);
                }
                catch (FormatException)
                {
                    this.providerData = providerData;
                }
            }

            // A null or empty providerData leaves the field null, which GetElement treats as a
            // grid view operation.
            this.context = context;
        }

        /// <summary>
        /// Gets a string representing the data supplied with the element provider.
        /// </summary>
        /// <remarks>
        /// Always returns <see langword="null" />.
        /// </remarks>
        public override string ProviderData
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a configuration element for OperationConfigurationProviderElement depending on the providerData
        ///  <c>null</c> if no element is found.
        /// </summary>
        /// <returns>The <see cref="System.Configuration.ConfigurationElement"/> object.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Intentionally.")]
        public override ConfigurationElement GetElement()
        {
            if (providerData != null)
            {
                Guid actionId;
                string objectType;

                // The cast fails for a stored string, and that failure is what selects the object
                // type branch.
                try
                {
                    // return element for the corresponding homeAction
                    actionId = (Guid)providerData;
                    return GetElementForHomeAction(actionId);
                }
                catch (InvalidCastException)
                {
                    // ok, this is not a homeAction. Lets try to see that providerData is ObjectType
                    objectType = this.providerData as string;
                    // A lookup that finds nothing returns null here; it does not fall through to
                    // the grid view operation.
                    if (!string.IsNullOrEmpty(objectType))
                    {
                        return GetElementForDirectoryObjectOperation(objectType);
                    }
                }
            }

            // if providerData has not beed handled before, it means that it is providerData,
            // which is used for the gridView operations.
            return GetElementForGridViewOperation();
        }

        /// <summary>
        /// Creates a provider data string used to get this provider.
        /// </summary>
        /// <remarks>
        /// This method is used to create providerData for <see cref="DirectoryGridViewOperationElement" /> provider.
        /// </remarks>
        /// <returns>
        /// The provider data string to be used for <see cref="GetElementForGridViewOperation()" />
        /// </returns>
        public static string CreateProviderDataForGridViewOperation() 
        {
            // An empty string parses as neither form, so it leads the constructor to the grid view
            // path.
            return string.Empty;
        }

        /// <summary>
        /// Creates a provider data string used to get this provider.
        /// </summary>
        /// <remarks>
        /// This method is used to create providerData for <see cref="DirectoryObjectOperationElement" /> provider.
        /// </remarks>
        /// <param name="objectType">Directory object type for which operation is performed.</param>
        /// <returns>
        /// The provider data string to be used for <see cref="GetElementForDirectoryObjectOperation(string)"/>
        /// </returns>
        public static string CreateProviderDataForDirectoryObjectOperation(string objectType)
        {
            return objectType;
        }

        /// <summary>
        /// Creates a provider data string used to get this provider.
        /// </summary>
        /// <remarks>
        /// This method is used to create providerData for <see cref="HomeActionElement" /> provider.
        /// </remarks>
        /// <param name="actionGuid">HomeAction which is associated with the provider.</param>
        /// <returns>
        /// The provider data string to be used for <see cref="GetElementForHomeAction(Guid)" />
        /// </returns>
        public static string CreateProviderDataForHomeAction(Guid actionGuid)
        {
            // The Guid is written in the default format so the constructor can parse it back into
            // the same Guid.
            return actionGuid.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);
        }

        #region Private methods

        /// <summary>
        /// Gets the ConfigurationElement for the given <paramref name="objectType"/> and the operation name.
        /// </summary>
        /// <remarks>
        /// This method is used to retreive <see cref="System.Configuration.ConfigurationElement"/> for <see cref="DirectoryObjectOperationElement" />.
        /// </remarks>
        /// <param name="objectType">The object type to get appropriate operation from.</param>
        /// <returns>
        /// <c>null</c> if appropriate additional operation is not found;
        /// appropriate <see cref="System.Configuration.ConfigurationElement" /> otherwise.
        /// </returns>
        protected ConfigurationElement GetElementForDirectoryObjectOperation(string objectType)
        {
            DirectoryObjectOperationManager operationManager = DirectoryObjectOperationManager.GetInstance(context);

            DirectoryObjectAdditionalOperationInfo operationInfo =
                operationManager.GetAdditionalOperation(OperationName, objectType);

            // An object type with no registered additional operation for this operation name gives
            // a null element.
            if (operationInfo == null)
            {
                return null;
            }

            return GetElementForDirectoryObjectOperation(operationInfo);
        }

        /// <summary>
        /// Gets the ConfigurationElement for the <see cref="DirectoryGridViewOperationElement" />.
        /// </summary>
        /// <remarks>
        /// This method is used to retreive <see cref="System.Configuration.ConfigurationElement"/> for <see cref="DirectoryGridViewOperationElement" />.
        /// </remarks>
        /// <returns>
        /// <c>null</c> if appropriate <see cref="DirectoryGridViewOperationElement"/> is not found;
        /// appropriate <see cref="System.Configuration.ConfigurationElement" /> otherwise.
        /// </returns>
        private ConfigurationElement GetElementForGridViewOperation()
        {
            DirectoryGridViewOperationElement operation =
                WebInterfaceSection.ReadOnlyInstance.DirectoryGridView.Operations.GetElement(OperationName);

            if (operation == null)
            {
                return null;
            }

            return GetElementForGridViewOperation(operation);
        }

        /// <summary>
        /// Gets the ConfigurationElement for the given <paramref name="actionId"/>.
        /// </summary>
        /// <remarks>
        /// This method is used to retreive <see cref="System.Configuration.ConfigurationElement"/> for <see cref="HomeActionElement" />.
        /// </remarks>
        /// <param name="actionId">The home action id.</param>
        /// <returns>
        /// The <see cref="System.Configuration.ConfigurationElement" /> for the home action.
        /// </returns>
        private ConfigurationElement GetElementForHomeAction(Guid actionId)
        {
            HomeActionManager homeActionManager = HomeActionManager.GetInstance(context);

            // The action returned here is handed on unchanged, even if the lookup finds no action
            // for this id.
            HomeAction action = homeActionManager.GetAction(actionId);

            return GetElementForHomeAction(action);
        }

        #endregion
    }
}
