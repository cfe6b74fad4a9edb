namespace Daldalio.Adaxes.Web.Home
{
    using System;
    using System.Text;

    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.Configuration.Exchange;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.ManageDirectory;

    /// <summary>
    /// Represents an operation for creating users' Exchange mailboxes available in Adaxes web interface.
    /// </summary>
    public class CreateExchangeMailboxHomeAction : TargetObjectHomeAction
    {
        #region variables

        private CreateMailboxParametersElement configurationParameters;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateExchangeMailboxHomeAction"/> class using the specified action element.
        /// </summary>
        /// <param name="actionElement">The action element.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ConfigurationErrorsException">Some action settings are invalid.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to use some of the configured Adaxes schema objects because of insufficient access rights.</exception>
        public CreateExchangeMailboxHomeAction(CreateExchangeMailboxHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        {
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            // A null Parameters element or one marked UseDefault falls back to the Create Exchange
            // Mailbox additional operation settings.
            if (actionElement.Parameters != null && !actionElement.Parameters.UseDefault)
            {
                // Create mailbox action specific parameters are specified.
                this.configurationParameters = actionElement.Parameters;
            }
            else
            {
                // Create mailbox action specific parameters are not specified.
                // Get default parameters from the Create Exchange Mailbox additional operation.
                this.configurationParameters = GetDefaultConfigurationParameters(context);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateExchangeMailboxHomeAction"/> class with the specified 
        /// id, name and target selection info without applying any custom settings.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        internal CreateExchangeMailboxHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
            : base(id, name, targetObjectSelectionInfo)
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the confirmation message when clicking this action's link.
        /// </summary>
        public override string HomePageLinkConfirmation
        {
            get
            {
                // Skips the link confirmation unless the user is auto-selected and every mailbox
                // UI element is hidden, so the mailbox would be created with no further input; a
                // null parameters element never confirms here.
                if (this.TargetObjectSelectionInfo.IsObjectAutoSelected
                    && this.configurationParameters != null && this.configurationParameters.IsAllUIElementsAreHidden)
                {
                    return this.Confirmation;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the path to this action's UI control ascx file.
        /// </summary>
        public override string ControlPath
        {
            get
            {
                return "~/Home/UserControls/CreateExchangeMailboxHomeActionControl.ascx";
            }
        }

        /// <summary>
        /// Gets the title of the mailbox templates selection control.
        /// </summary>
        public override string SelectTargetObjectControlTitle
        {
            get
            {
                if (this.AllowMultipleSelection)
                {
                    return Strings.SelectUsersToCreateMailbox;
                }
                else
                {
                    return Strings.SelectUserToCreateMailbox;
                }
            }
        }

        /// <summary>
        /// Gets the parameters element with the details of how to create the mailboxes.
        /// </summary>
        public CreateMailboxParametersElement ConfigurationParameters
        {
            get { return this.configurationParameters; }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets this action's LDAP filter for searching objects while selecting the target objects.
        /// </summary>
        /// <returns>A string containing an LDAP filter.</returns>
        protected override string GetActionSpecificSearchObjectFilter()
        {
            // Builds (&(user account type)(not disabled)(objectCategory=user)(no mailNickname)):
            // only enabled user accounts that do not yet have a mail alias are offered.
            StringBuilder filter = new StringBuilder();

            filter.Append("(&");
            filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Daldalio.Adaxes.Interop.SAM_OBJECTS.SAM_USER_OBJECT));
            filter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", (int)Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)));
            filter.Append(FilterBuilder.Create("objectCategory", "user"));
            // Objects with any mailNickname value already have Exchange attributes and are
            // excluded.
            filter.Append(FilterBuilder.CreateNegation("(mailNickname=*)"));
            filter.Append(")");

            return filter.ToString();
        }

        /// <summary>
        /// Gets the Create Exchange Mailbox additional operation's configuration parameters element.
        /// </summary>
        /// <param name="context">The current HTTP context.</param>
        /// <returns>If an element has been retrieved successfully, returns the element; otherwise returns <see langword="null"/>.</returns>
        private static CreateMailboxParametersElement GetDefaultConfigurationParameters(IHttpContext context)
        {
            DirectoryObjectOperationManager directoryObjectOperationManager = DirectoryObjectOperationManager.GetInstance(context);
            // Looks up the "exchangeTasks" additional operation registered for the "user" object
            // type.
            DirectoryObjectAdditionalOperationInfo operation = directoryObjectOperationManager.GetAdditionalOperation("exchangeTasks", "user");
            if (operation == null)
            {
                return null;
            }

            // Get the "exchangeTasks" additional operation.
            //      Get the parameters.
            ExchangeTaskOperationParametersElement exchangeTaskOperationParameters =
                (ExchangeTaskOperationParametersElement)operation.ConfigurationParameters;

            if (exchangeTaskOperationParameters == null)
            {
                return null;
            }

            // Get the "Create Mailbox" parameters element.
            return exchangeTaskOperationParameters.CreateMailboxProperties;
        }
        #endregion
    }
}
